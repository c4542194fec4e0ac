using UnityEngine;
using Assets.Script.UI;

namespace Assets.Script.GamePlay.Visual
{
    /// <summary>
    /// City destruction blast: the city icon fades out while it plays and fades back in once it is over.
    /// </summary>
    public class VFXCityDestroy : MonoBehaviour
    {
        public float duration = 3f;
        private SourceIcon _icon;
        private float _time;

        public void Initialize(SourceIcon icon)
        {
            _icon = icon;
            _time = 0f;
            if (_icon != null)
            {
                _icon.OnFadeForDestroyVFX(true);
            }
        }

        void Update()
        {
            if (_icon == null)
            {
                return;
            }
            _time += Time.deltaTime;
            if (_time >= duration)
            {
                _icon.OnFadeForDestroyVFX(false);
                _icon = null;
            }
        }
    }
}
