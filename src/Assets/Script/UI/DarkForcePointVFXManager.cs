/*
 * Subscribes in Initialize to dark force point gains, waits flyTime seconds per gain in a
 * coroutine, then dispatches the arrival event; Reset cancels the pending waits.
 */
using System.Collections;
using Assets.Script.Manager;
using UnityEngine;

namespace Assets.Script.UI
{
    /// <summary>Flies gained dark force points to the HUD counter and reports their arrival.</summary>
    public class DarkForcePointVFXManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; the last instance to wake replaces earlier ones.
        /// </summary>
        public static DarkForcePointVFXManager Instance;

        public float flyTime = 1f;

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        void Awake()
        {
            Instance = this;
        }

        public void Initialize()
        {
            // Each call adds another handler, so calling it twice sends two arrival events per
            // gain.
            EventManager.Instance.OnDarkForcePointIncreased += OnPointIncreased;
        }

        public void Reset()
        {
            StopAllCoroutines();
        }

        void OnDestroy()
        {
            if (EventManager.Instance != null)
            {
                EventManager.Instance.OnDarkForcePointIncreased -= OnPointIncreased;
            }
        }

        private void OnPointIncreased(object sender, DarkForcePointIncreasedEventArgs args)
        {
            // An inactive object can't run coroutines, so a gain that arrives while inactive
            // produces no arrival event.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(Fly());
            }
        }

        private IEnumerator Fly()
        {
            // Only a delay; nothing is moved here.
            yield return new WaitForSeconds(flyTime);
            EventManager.Instance.DispatchEvent(new DarkForcePointVFXArriveDestEventArgs());
        }
    }
}
