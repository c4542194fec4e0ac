/*
 * Exposes one HUD effects canvas through a static instance and ties its visibility to the
 * DarkForcePointVFXManager's GameObject.
 */
using Assets.Script.UI;
using UnityEngine;

namespace Assets.Script.Manager
{
    public class HudVFXCanvas : MonoBehaviour
    {
        [SerializeField]
        private Canvas _canvas;

        private static HudVFXCanvas _instance = null;
        public static HudVFXCanvas Instance
        {
            get
            {
                return _instance;
            }
        }
          
        private void Awake()
        {
            // Each Awake overwrites the instance, so the most recently awakened canvas is the one
            // returned.
            _instance = this;
        }

        public bool visible
        {
            get{ return _canvas.enabled;}
            // Also activates or deactivates the effect manager's GameObject, so both follow the
            // same flag.
            set {
                _canvas.enabled = value;
                DarkForcePointVFXManager.Instance.gameObject.SetActive(value);
            }
        }

        public void Initialize()
        {
        }

        /// <summary>
        /// Restores visibility, which also reactivates the effect manager's object.
        /// </summary>
        public void Reset()
        {
            this.visible = true;
        }
    }
}
