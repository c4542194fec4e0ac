/*
 * Runs the same flow as the dark force effect, for disaster points: Initialize subscribes to point
 * gains, each gain starts a flyTime wait that ends with an arrival event, and Reset stops every
 * pending wait. Serialize and Deserialize let it take part in saving without keeping any state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Script.Manager;
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;
using UnityEngine;

namespace Assets.Script.UI
{
    /// <summary>Flies gained disaster points to the HUD gauge and reports their arrival.</summary>
    public class DisasterPointVFXManager : MonoBehaviour
    {
        public float flyTime = 1f;

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public void Initialize()
        {
            // Must run only once; each further call adds a duplicate handler.
            EventManager.Instance.OnDisasterPointIncreased += OnPointIncreased;
        }

        public void Reset()
        {
            StopAllCoroutines();
        }

        void OnDestroy()
        {
            if (EventManager.Instance != null)
            {
                EventManager.Instance.OnDisasterPointIncreased -= OnPointIncreased;
            }
        }

        private void OnPointIncreased(object sender, DisasterPointIncreasedEventArgs args)
        {
            // Skipped while inactive, since a coroutine can't start there, and no arrival event
            // follows.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(Fly());
            }
        }

        private IEnumerator Fly()
        {
            yield return new WaitForSeconds(flyTime);
            EventManager.Instance.DispatchEvent(new DisasterPointVFXArriveDestEventArgs());
        }

        /// <summary>Points in flight are already counted by DisasterPointManager, so nothing is kept.</summary>
        public Dictionary<string, object> Serialize(SerializationContext context)
        {
            return new Dictionary<string, object>();
        }

        public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            // Loaded data is ignored; stopping pending waits keeps flights from before the load
            // from dispatching arrivals.
            Reset();
        }
    }
}
