/*
 * Keeps a single shared GHG point total, the four cloud templates that sources clone, and the list
 * of sources to refresh. Changing the total does not update any visuals. A caller has to invoke
 * OnUpdateGHGVisualEffect afterwards, which hands the current total to each Test_GHGSource in
 * m_GHGSourceList.
 */
using System.Collections.Generic;
using Assets.Script.Utilities;
using UnityEngine;

namespace Assets.Script.TestScripts
{
    public class Test_GHGSourceVisualEffect : MonoBehaviour
    {
        private static Test_GHGSourceVisualEffect _instance;

        public static Test_GHGSourceVisualEffect Instance
        {
            get
            {
                return _instance;
            }
        }

        private int _currentGHGPoints;
        /// <summary>
        /// Every entry is dereferenced in OnUpdateGHGVisualEffect, so the list must be assigned and
        /// hold no null entries.
        /// </summary>
        public List<Test_GHGSource> m_GHGSourceList;
        public ParticleSystem cloudBlack;
        public ParticleSystem cloudOrange;
        public ParticleSystem cloudBlackMesh1;
        public ParticleSystem cloudOrangeMesh1;
        /// <summary>
        /// This is the upper clamp used by AddCurrentGHGPoints, and Test_GHGSource stops rescaling
        /// its clouds above it.
        /// </summary>
        public int m_maxGHGLimit = 60;

        public int CurrentGHGPoints
        {
            get
            {
                return _currentGHGPoints;
            }
            set
            {
                _currentGHGPoints = value;
            }
        }

        /// <summary>
        /// The total is clamped to the range 0 to m_maxGHGLimit. For example, 55 plus a step of 10
        /// gives 65, which is stored as 60; 3 plus a step of -5 gives -2, which is stored as 0. The
        /// CurrentGHGPoints setter itself applies no clamp.
        /// </summary>
        public void AddCurrentGHGPoints(int step)
        {
            this.CurrentGHGPoints += step;
            if(this.CurrentGHGPoints > m_maxGHGLimit)
            {
                this.CurrentGHGPoints = m_maxGHGLimit;
            }
            else if(this.CurrentGHGPoints < 0)
            {
                this.CurrentGHGPoints = 0;
            }
        }

        private void Awake()
        {
            // A second instance removes only this component, leaving its GameObject in the scene.
            if (_instance)
            {
                Destroy(this);
                return;
            }

            // When given a component, DontDestroyOnLoad keeps that component's whole GameObject
            // across scene loads.
            DontDestroyOnLoad(this);
            _instance = this;
        }
        
        
        private void Start()
        {

        }

        private void Update()
        {

        }

        public void OnUpdateGHGVisualEffect()
        {
            foreach (Test_GHGSource source in m_GHGSourceList)
            {
                source.OnUpdateCloudParticle(this.CurrentGHGPoints);
            }
        }
    }
}
