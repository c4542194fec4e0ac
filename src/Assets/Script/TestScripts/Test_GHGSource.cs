/*
 * Shows a black and an orange particle cloud over one greenhouse-gas source when the shared GHG
 * point total rises above this source's own threshold, and enlarges those clouds as the excess
 * grows. Control arrives from Test_GHGSourceVisualEffect.OnUpdateGHGVisualEffect, which passes the
 * current total to OnUpdateCloudParticle on each listed source. The clouds are cloned from
 * particle-system templates held by that singleton. The templates' starting size, emission rate
 * and lifetime are recorded when a clone is made, so every later rescale is computed from those
 * baselines rather than compounding on the previous frame's values.
 */
using Assets.Script.Utilities;
using UnityEngine;

namespace Assets.Script.TestScripts
{
    public class Test_GHGSource : MonoBehaviour
    {
        /// <summary>
        /// A value of 2 makes _CreateCloudParticle clone the singleton's mesh-based cloud
        /// templates; every other value, including the default -1, uses the plain templates.
        /// </summary>
        public int m_sourceId = -1;
        /// <summary>
        /// Clouds exist only while the GHG total is strictly greater than this value, and all
        /// scaling is measured from it.
        /// </summary>
        public int m_triggerGHGLimit;

        private bool _isPolluted;
        private GameObject cloudBlackObject;
        private GameObject cloudOrangeObject;
        private ParticleSystem cloudBlackParticle;
        private ParticleSystem cloudOrangeParticle;
        private float cloudBlackParticle_StartSize;
        private float cloudOrangeParticle_StartSize;
        private float cloudBlackParticle_StartEmitRate;
        private float cloudOrangeParticle_StartEmitRate;
        private float cloudBlackParticle_StartLifetime;
        private float cloudOrangeParticle_StartLifetime;

        public bool IsPolluted
        {
            get
            {
                return _isPolluted;
            }
            set
            {
                _isPolluted = value;
            }
        }

        private void Start()
        {
        }

        private void Update()
        {
        }

        /// <summary>
        /// Totals above m_maxGHGLimit still create the clouds but skip rescaling, so the last
        /// applied size and rate stay in place. A total at or below the threshold removes both
        /// clouds.
        /// </summary>
        public void OnUpdateCloudParticle(int currentGHGPoints)
        {
            if (currentGHGPoints > m_triggerGHGLimit)
            {
                this._CreateCloudParticle();
                if (currentGHGPoints <= Test_GHGSourceVisualEffect.Instance.m_maxGHGLimit)
                {  
                    this._UpdateCloudParticle(currentGHGPoints);  
                }
                
            }
            else
            {
                this._DestryCloudParticle();
            }
        }

        /// <summary>
        /// Each cloud is created only when its field compares equal to null. Unity's overloaded
        /// equality also reports destroyed objects as null, so clouds removed by
        /// _DestryCloudParticle are recreated on the next call that is over the threshold.
        /// </summary>
        private void _CreateCloudParticle()
        {
            if(this.cloudBlackObject == null)
            {
                if(this.m_sourceId == 2)
                {
                    cloudBlackObject = Instantiate(Test_GHGSourceVisualEffect.Instance.cloudBlackMesh1.gameObject);
                }
                else
                {
                    cloudBlackObject = Instantiate(Test_GHGSourceVisualEffect.Instance.cloudBlack.gameObject);
                }

                // Passing false keeps the template's local position, rotation and scale, so the
                // cloud sits relative to this source rather than at the template's world position.
                cloudBlackObject.transform.SetParent(this.transform, false);
                cloudBlackParticle = cloudBlackObject.GetComponent<ParticleSystem>();
                // The baselines are captured from each fresh clone, so a recreated cloud starts
                // again from the template values.
                cloudBlackParticle_StartSize = cloudBlackParticle.startSize;
                cloudBlackParticle_StartEmitRate = cloudBlackParticle.emissionRate;
                cloudBlackParticle_StartLifetime = cloudBlackParticle.startLifetime;
            }

            if(this.cloudOrangeObject == null)
            {
                if(this.m_sourceId == 2)
                {
                    cloudOrangeObject = Instantiate(Test_GHGSourceVisualEffect.Instance.cloudOrangeMesh1.gameObject);
                }
                else
                {
                    cloudOrangeObject = Instantiate(Test_GHGSourceVisualEffect.Instance.cloudOrange.gameObject);
                }

                cloudOrangeObject.transform.SetParent(this.transform, false);
                cloudOrangeParticle = cloudOrangeObject.GetComponent<ParticleSystem>();
                cloudOrangeParticle_StartSize = cloudOrangeParticle.startSize;
                cloudOrangeParticle_StartEmitRate = cloudOrangeParticle.emissionRate;
                cloudOrangeParticle_StartLifetime = cloudOrangeParticle.startLifetime;
            }
        }

        /// <summary>
        /// Unity's Destroy is deferred to the end of the frame, and the fields keep their
        /// references until then.
        /// </summary>
        private void _DestryCloudParticle()
        {
            Destroy(this.cloudBlackObject);
            Destroy(this.cloudOrangeObject);
        }

        /// <summary>
        /// For example, with a threshold of 10 and a total of 40, the excess is 30. Emission rate
        /// becomes 1 + 30/30 = 2 times the baseline, while size and lifetime become 1 + 30/20 = 2.5
        /// times the baseline. Because the method is only reached with a total above the threshold,
        /// every factor is greater than 1.
        /// </summary>
        private void _UpdateCloudParticle(int currentGHGPoints)
        {
            cloudBlackParticle.emissionRate = cloudBlackParticle_StartEmitRate  * (1.0f + ((float)currentGHGPoints-(float)m_triggerGHGLimit)/30.0f);
            cloudOrangeParticle.emissionRate = cloudOrangeParticle_StartEmitRate * (1.0f + ((float)currentGHGPoints - (float)m_triggerGHGLimit)/30.0f);
            cloudBlackParticle.startSize = cloudBlackParticle_StartSize * (1.0f + ((float)currentGHGPoints-(float)m_triggerGHGLimit)/20.0f);
            cloudOrangeParticle.startSize = cloudOrangeParticle_StartSize * (1.0f  + ((float)currentGHGPoints - (float)m_triggerGHGLimit)/20.0f);
            cloudBlackParticle.startLifetime = cloudBlackParticle_StartLifetime * (1.0f + ((float)currentGHGPoints - (float)m_triggerGHGLimit) / 20.0f);
            cloudOrangeParticle.startLifetime = cloudOrangeParticle_StartLifetime * (1.0f + ((float)currentGHGPoints - (float)m_triggerGHGLimit) / 20.0f);
        }
    }
}
