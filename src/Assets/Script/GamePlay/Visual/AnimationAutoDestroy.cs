/*
 * Destroys its GameObject once the current animation finishes plus an extra delay, and reports its
 * id to listeners when destroyed.
 */
using UnityEngine;

namespace Assets.Script.GamePlay.Visual {
    
    public class AnimationAutoDestroy : MonoBehaviour {        
        public float delay;

        [HideInInspector]
        public int id;

        /// <summary>
        /// Notifies listeners with the object's id when the related object is destroyed.
        /// </summary>
        public event onAutoDestroy OnAutoDestroy;


        void Start() {
            // The lifetime is the length of the current state on layer 0 of the first Animator
            // found on this object or its children, plus the extra delay, so an Animator must
            // exist when Start runs.
            Destroy(gameObject, GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).length + delay);
        }

        void OnDestroy() {
            if (OnAutoDestroy != null) {
                OnAutoDestroy(id);
            }
        }

        /// <summary>
        /// The event parameter list.
        /// </summary>
        public delegate void onAutoDestroy(int id);
    }
}
