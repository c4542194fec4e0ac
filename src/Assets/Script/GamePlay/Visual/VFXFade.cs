using UnityEngine;
using Assets.Script.Manager;

namespace Assets.Script.GamePlay.Visual
{
    /// <summary>
    /// Fades a disaster out near the end of its life: alpha runs from 1 to 0 over fadeTime game seconds.
    /// </summary>
    public class VFXFade : MonoBehaviour
    {
        public float fadeTime = 1f;
        public float alpha = 1f;
        public bool isFading;

        public void Initialize()
        {
            alpha = 1f;
            isFading = false;
        }

        public void StartFadeOut()
        {
            isFading = true;
        }

        void Update()
        {
            if (isFading && alpha > 0f)
            {
                alpha = Mathf.Max(0f, alpha - TimeManager.Instance.deltaTime / fadeTime);
            }
        }
    }
}
