using System.Collections.Generic;
using UnityEngine;

namespace Assets.Script.Manager
{
    /// <summary>
    /// Coins flying into the dark force counter of the HUD: each gain starts a flight of flyTime seconds.
    /// </summary>
    public class DarkForcePointVFXManager : MonoBehaviour
    {
        public static DarkForcePointVFXManager Instance { get; private set; }

        public float flyTime = 1f;
        public List<float> flights = new List<float>();

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public virtual void Initialize()
        {
            Instance = this;
            EventManager.Instance.OnDarkForcePointIncreased += (sender, args) => flights.Add(0f);
            Reset();
        }

        public void Reset()
        {
            flights.Clear();
        }

        void Update()
        {
            for (int i = flights.Count - 1; i >= 0; i--)
            {
                flights[i] += Time.deltaTime;
                if (flights[i] >= flyTime)
                {
                    flights.RemoveAt(i);
                }
            }
        }
    }
}
