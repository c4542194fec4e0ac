/*
 * Creates an empty child object named from the disaster's UniqueId when a disaster begins, and
 * destroys it by name when that disaster ends. Initialize must run to subscribe, and Reset clears
 * all children.
 */
using Assets.Script.Manager;
using UnityEngine;

namespace Assets.Script.UI
{
    /// <summary>Keeps one hint marker per running disaster ("Hint-uid"), at the disaster.</summary>
    public class DisasterHintVFXManager : MonoBehaviour
    {
        public void Initialize()
        {
            EventManager.Instance.OnDisasterBegin += OnDisasterBegin;
            EventManager.Instance.OnDisasterEnd += OnDisasterEnd;
        }

        public void Reset()
        {
            // Destroy takes effect at the end of the frame, so the children can still be found
            // during this one.
            foreach (Transform child in transform)
            {
                Destroy(child.gameObject);
            }
        }

        void OnDestroy()
        {
            if (EventManager.Instance != null)
            {
                EventManager.Instance.OnDisasterBegin -= OnDisasterBegin;
                EventManager.Instance.OnDisasterEnd -= OnDisasterEnd;
            }
        }

        private void OnDisasterBegin(object sender, DisasterBeginEventArgs args)
        {
            // The name is the only link to the disaster; two disasters sharing a UniqueId would
            // make the end handler remove whichever match it finds first.
            GameObject go = new GameObject("Hint-" + args.disaster.UniqueId);
            go.transform.SetParent(transform, false);
            // Set after parenting, so the marker sits at the disaster's world position.
            go.transform.position = args.disaster.transform.position;
        }

        private void OnDisasterEnd(object sender, DisasterEndEventArgs args)
        {
            Transform hint = transform.Find("Hint-" + args.disaster.UniqueId);
            if (hint != null)
            {
                Destroy(hint.gameObject);
            }
        }
    }
}
