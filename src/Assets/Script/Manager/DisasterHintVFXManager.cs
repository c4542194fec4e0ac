using UnityEngine;

namespace Assets.Script.Manager
{
    /// <summary>HUD hint that a disaster token is ready: shown when the gauge fills, cleared on reset.</summary>
    public class DisasterHintVFXManager : MonoBehaviour
    {
        public bool isHintShowing;

        public void Initialize()
        {
            EventManager.Instance.OnDisasterButtonFull += (sender, args) => isHintShowing = true;
            Reset();
        }

        public void Reset()
        {
            isHintShowing = false;
        }
    }
}
