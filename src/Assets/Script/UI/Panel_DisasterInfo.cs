/*
 * Shows details for one selected disaster and, in First mode, offers to enhance it. SetInfo picks
 * the mode, toggles the matching widgets, pauses the game in First mode and subscribes to
 * disaster-end events. Update then refreshes name, remaining time, cost and affordability every
 * frame from the static disaster table. Background clicks, enhance clicks, world clicks and the
 * shown disaster ending all close the panel through UIManager. Only the background and enhance
 * paths restore the saved game state, and only in First mode.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Assets.Script.Manager;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Skill;
using Assets.Script.Plugin.Models;
using Assets.Script.Utilities;
using Assets.Script.Localization;

namespace Assets.Script.UI
{
    public class Panel_DisasterInfo : UIPanelBase
    {
        /// <summary>
        /// First shows the enhance button, cost, life change and click-away background and pauses
        /// the game; Normal shows only the normal tip.
        /// </summary>
        public enum EMode
        {
            First, // enhance
            Normal // no enhance
        }

        private EMode mode { get; set; }
        
        [SerializeField]
        private Image _imgBg;
        [SerializeField]
        private Image _imgInfo;
        [SerializeField]
        private Text _txtName;
        [SerializeField]
        private Text _txtLeftTime;
        [SerializeField]
        private Text _txtFirstTip;
        [SerializeField]
        private Text _txtNormalTip;
        [SerializeField]
        private Text _txtCostTitle;
        [SerializeField]
        private Text _txtCostValue;
        [SerializeField]
        private Text _txtLifeChange;
        [SerializeField]
        private Button _btnEnhance;

        private DisasterBase _disaster;

        /// <summary>
        /// Game state captured when a First-mode panel opens, so closing it can restore that state
        /// rather than forcing GAME_ON.
        /// </summary>
        private TimeManager.EGameState previous = TimeManager.EGameState.GAME_ON;

        void Awake()
        {
            Initialize();
        }

        void Update()
        {
            UpdateInfo();
        }

        /// <summary>
        /// Finds the static row whose DisasterId and DisasterStage match the disaster's type and
        /// creation stage, and uses the first match, so at least one matching row must exist.
        /// </summary>
        private void UpdateInfo()
        {
            if (_disaster == null)
                return;

            var type = _disaster.type;
            var stage = (GamePhase)_disaster.createStage;
            var list = Singleton<StaticDataManager>.Instance.Filter<DisasterTableStatic>(
                table => table.DisasterId == (int)type && table.DisasterStage == (int)stage);

            DisasterTableStatic table = list[0];

            // show name
            _txtName.text = LocalizationManager.Instance.GetText(table.LocName);

            // show left time
            _txtLeftTime.text = string.Format(LocalizationManager.Instance.GetText("LOC_DisasterPage_RemainingTime_Value"),
                   _disaster.lifeTime);

            // show cost value
            int cost = DisasterManager.Instance.GetDisasterInteractionCost(_disaster.type, (GamePhase)_disaster.createStage);
            _txtCostValue.text = cost.ToString();

            // show life change 
            if (mode == EMode.First)
            {
                // With lifeTime 10 and LifeTimeIncrease 5, the localized format receives 10 and 15
                // as its before and after values.
                _txtLifeChange.text = string.Format(LocalizationManager.Instance.GetText("LOC_DisasterPage_Enhance_TimeChange"),
                    _disaster.lifeTime, _disaster.lifeTime + table.LifeTimeIncrease);
            }

            // Text colour and button state share one threshold: with 30 points and cost 30 the
            // cost is green and the button is enabled; with 29 it is red and disabled.
            _txtCostValue.color = DarkForceManager.Instance.DarkForcePoints < cost ? Color.red : Color.green;
            _btnEnhance.interactable = DarkForceManager.Instance.DarkForcePoints >= cost;
        }

        /// <summary>
        /// The mode is stored before anything else so the UpdateInfo call at the end already uses
        /// it. A null disaster hides the info image and returns without refreshing or subscribing.
        /// </summary>
        public void SetInfo(EMode mode, DisasterBase disaster)
        {
            this.mode = mode;

            if (mode == EMode.First)
            {
                _txtFirstTip.gameObject.SetActive(true);
                _btnEnhance.gameObject.SetActive(true);
                _txtCostTitle.gameObject.SetActive(true);
                _txtCostValue.gameObject.SetActive(true);
                _txtLifeChange.gameObject.SetActive(true);
                _imgBg.gameObject.SetActive(true);
                _txtNormalTip.gameObject.SetActive(false);

                // The current state is saved before pausing; saving it afterwards would record
                // GAME_PAUSE and leave the game paused on close.
                previous = TimeManager.Instance.GetGameState();
                TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_PAUSE);
            }
            else if (mode == EMode.Normal)
            {
                _txtFirstTip.gameObject.SetActive(false);
                _btnEnhance.gameObject.SetActive(false);
                _txtCostTitle.gameObject.SetActive(false);
                _txtCostValue.gameObject.SetActive(false);
                _txtLifeChange.gameObject.SetActive(false);
                _imgBg.gameObject.SetActive(false);
                _txtNormalTip.gameObject.SetActive(true);
            }

            _disaster = disaster;

            if (_disaster == null)
            {
                _imgInfo.gameObject.SetActive(false);
                return;
            }
            else
            {
                // Removing before adding keeps exactly one subscription when SetInfo is called
                // repeatedly on the same panel instance.
                EventManager.Instance.OnDisasterEnd -= OnDisasterDistoryed;
                EventManager.Instance.OnDisasterEnd += OnDisasterDistoryed;
                _imgInfo.gameObject.SetActive(true);
            }

            // Refreshing here fills the texts at once instead of leaving the previous disaster's
            // values until the next Update.
            UpdateInfo();
        }

        /// <summary>
        /// Called once from Awake; every handler is attached here, so calling it again would add
        /// duplicate listeners.
        /// </summary>
        public void Initialize()
        {
            var listener = InputListener.Get(_imgBg.gameObject);
            listener.onPointerClick += OnClickBg;

            _btnEnhance.onClick.AddListener(OnClickEnhance);
            EventManager.Instance.OnClickWorld += OnClick3DMap;
        }

        private void OnClickBg(PointerEventData data)
        {
            Debug.Log("OnClickBg");
            UIManager.Instance.ShowPanel(UIPanelType.InGame_DisasterInfo, false, false);
            // Normal mode never paused the game, so its state is left as it is.
            if(mode == EMode.First)
                TimeManager.Instance.SetGameState(previous);
        }

        private void OnClickEnhance()
        {
            Debug.Log("OnClickEnhance");
            // The enhancement is requested before the panel hides, while _disaster still refers to
            // the shown disaster.
            DisasterManager.Instance.EnhanceSelectedDisaster(_disaster);
            UIManager.Instance.ShowPanel(UIPanelType.InGame_DisasterInfo, false, false);
            if(mode == EMode.First)
                TimeManager.Instance.SetGameState(previous);
        }

        /// <summary>
        /// Closes the panel on any world click without restoring the saved game state.
        /// </summary>
        private void OnClick3DMap(object sender, ClickOnWorldEventArgs args)
        {
            Debug.Log("OnClickMap");
            UIManager.Instance.ShowPanel(UIPanelType.InGame_DisasterInfo, false, false);
        }

        /// <summary>
        /// Closes only when the ended disaster is the one currently shown; events with a null
        /// disaster are ignored.
        /// </summary>
        private void OnDisasterDistoryed(object sender, DisasterEndEventArgs args)
        {
            if (args.disaster != null && _disaster == args.disaster)
            {
                UIManager.Instance.ShowPanel(UIPanelType.InGame_DisasterInfo, false, false);
            }
        }

        public override UIPanelType GetPanelType()
        {
            return UIPanelType.InGame_DisasterInfo;
        }

        public override UITimeType GetTimeType()
        {
            return UITimeType.StopGame;
        }

        public override void OnShowPanel()
        {

        }

        public override void OnHidePanel()
        {

        }
    }
}
