/*
 * A single clickable disaster button: it hands pointer clicks to onClick subscribers, passing
 * itself as sender so they can read its type, and exposes its images and VFX object for an owner
 * to drive. Its segment-bar animators are tagged on Start and flashed one at a time by OnFlashBar.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using Assets.Script.Skill;
using Assets.Script.Utilities;
using Assets.Script.Manager;
using DG;
using DG.Tweening;

namespace Assets.Script.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class UIDisasterCreatorIcon : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// Assigned in code by the owning creator, not in the Inspector; click handlers read it
        /// from the sender.
        /// </summary>
        [HideInInspector]
        public EDisasterType type;

        [SerializeField]
        private Image _imgSelected;
        [SerializeField]
        private GameObject _vfxFull;
        [SerializeField]
        private Image _imgBg;
        [SerializeField]
        private Image _imgProgress;
        [SerializeField]
        private Image _imgIcon;
        /// <summary>
        /// One animator per progress segment, indexed from 0 by OnFlashBar.
        /// </summary>
        [SerializeField]
        private List<Animator> _barFlashList;

        public event Callback<object, PointerEventData> onClick;

        private RectTransform _rectTransform;

        /// <summary>
        /// Last bar id passed to OnFlashBar; starting at -1 means a first request for -1 does
        /// nothing.
        /// </summary>
        private float _currentFlashBarId = -1;
        public RectTransform rectTransform
        {
            // Looks up the RectTransform on first use and caches it; RequireComponent makes sure
            // the object has one.
            get
            {
                if (_rectTransform == null)
                {
                    _rectTransform = base.gameObject.GetComponent<RectTransform>();
                }
                return _rectTransform;
            }
        }
        public Image imgSelected
        {
            get
            {
                return _imgSelected;
            }
        }
        public GameObject vfxFull
        {
            get
            {
                return _vfxFull;
            }
        }
        public Image imgBg
        {
            get
            {
                return _imgBg;
            }
        }

        public Image imgProgress
        {
            get
            {
                return _imgProgress;
            }
        }

        public Image imgIcon
        {
            get
            {
                return _imgIcon;
            }
        }

        void Start()
        {
            _Initialize();
        }

        private void _Initialize()
        {
            // Each segment animator's object gets the tag held by WorldManager.
            for (var i = 0; i < _barFlashList.Count; i++)
            {
                _barFlashList[i].gameObject.tag = WorldManager.Instance.tag_animator;
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Clicks are dropped entirely in SCENARIO5, so no subscriber sees them.
            if (Manager.General.ScenarioManager.Instance.CurrentScenarioType == Manager.General.EScenarioType.SCENARIO5)
            {
                return;
            }
            if (onClick != null)
            {
                onClick(this, eventData);
            }

        }

        /// <summary>
        /// Triggers flashSegmentBar on the animator at barId, but only when the id differs from the
        /// previous call. The id is stored before the range check, so with 4 animators a call with
        /// 4 or -1 records the id and flashes nothing.
        /// </summary>
        public void OnFlashBar(int barId)
        {
            if (_currentFlashBarId == barId)
            {
                return;
            }
            _currentFlashBarId = barId;
            if (barId >= 0 && _barFlashList.Count > barId)
            {
                _barFlashList[barId].SetTrigger("flashSegmentBar");
            }
        }
    }
}
