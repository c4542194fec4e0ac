using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Assets.Script.GamePlay.Visual;

namespace Assets.Script.UI.VFX
{
    /// <summary>
    /// The CO2 bubble over a city or harbor icon: an idle bubble, a cloud that can be collected and
    /// the collect button. A tap on the bubble (OnClickVFX) collects the cloud through onClickCO2Vfx;
    /// the explosion shows for explosionTime seconds.
    /// </summary>
    public class SourceCO2VFX : MonoBehaviour, IPointerClickHandler
    {
        public event Action onClickCO2Vfx;

        public Animator bubbleIdleAnimator;
        public Animator bubbleCloudAnimator;
        public CanvasGroup canvasGroup;
        public CanvasGroup cloudCanvasGroup;
        public GameObject co2Button;
        public GameObject explosionVFX;
        public float explosionTime = 1f;
        private float _explosionLeft;

        public bool IsBubbleIdleOn { get; set; }
        public bool IsBubbleCloudOn { get; set; }
        /// <summary>Game turn from which the cloud can be collected; -1 while no cloud waits.</summary>
        public int StartCanCollectGameTime { get; set; }

        private GameObject _owner;
        private CO2EffectBehaviour.EIconType _iconType;
        private int _iconId;

        public void Initialize(GameObject owner, CO2EffectBehaviour co2Effect, CO2EffectBehaviour.EIconType iconType, int iconId)
        {
            _owner = owner;
            _iconType = iconType;
            _iconId = iconId;
            IsBubbleIdleOn = false;
            IsBubbleCloudOn = false;
            StartCanCollectGameTime = -1;
            TrunOnOffCO2Button(false);
            UpdateCloudVFXAlpha(0f);
        }

        public void TrunOnOffCO2Button(bool isOn)
        {
            co2Button.SetActive(isOn);
        }

        public void UpdateCloudVFXAlpha(float alpha)
        {
            cloudCanvasGroup.alpha = alpha;
        }

        /// <summary>Alpha of the icon the bubble sits on; harbor icons are always opaque.</summary>
        public float GetBelongIconAlpha()
        {
            if (_iconType == CO2EffectBehaviour.EIconType.CITY_ICON)
            {
                Panel_SourceBillboard billboard = UIManager.Instance.GetPanel(UIPanelType.InGame_SourceBillboard) as Panel_SourceBillboard;
                SourceIcon icon = billboard != null ? billboard.GetSourceIcon(_iconId) : null;
                if (icon != null)
                {
                    return icon.IconAlpha;
                }
            }
            return 1f;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            OnClickVFX();
        }

        /// <summary>Collects the cloud, when there is one.</summary>
        public void OnClickVFX()
        {
            if (!IsBubbleCloudOn)
            {
                return;
            }
            StartCanCollectGameTime = -1;
            if (onClickCO2Vfx != null)
            {
                onClickCO2Vfx();
            }
        }

        public void PlayBubbleExplosionVFX(bool isPlay)
        {
            explosionVFX.SetActive(isPlay);
            _explosionLeft = isPlay ? explosionTime : 0f;
        }

        void Update()
        {
            if (_explosionLeft > 0f && (_explosionLeft -= Time.deltaTime) <= 0f)
            {
                explosionVFX.SetActive(false);
            }
        }
    }
}
