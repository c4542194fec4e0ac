using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;

namespace Assets.Script.Manager
{
    /// <summary>
    /// Points flying into the disaster gauge: each gauge increase starts a flight of flyTime seconds.
    /// </summary>
    public class DisasterPointVFXManager : MonoBehaviour
    {
        public float flyTime = 1f;
        public List<float> flights = new List<float>();

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public void Initialize()
        {
            EventManager.Instance.OnDisasterPointIncreased += _OnPointIncreased;
            Reset();
        }

        public void Reset()
        {
            flights.Clear();
        }

        private void _OnPointIncreased(object sender, DisasterPointIncreasedEventArgs args)
        {
            flights.Add(0f);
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

        public Dictionary<string, object> Serialize(SerializationContext context)
        {
            return new Dictionary<string, object>() { { "0", flights.Count } };
        }

        /// <summary>Flights still in the air when saved start again from the beginning.</summary>
        public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            Reset();
            int count = Convert.ToInt32(data["0"]);
            for (int i = 0; i < count; i++)
            {
                flights.Add(0f);
            }
        }
    }
}
