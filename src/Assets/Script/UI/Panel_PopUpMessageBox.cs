/*
 * Builds a configurable popup message box. Callers set the title, message, type, style and modal
 * options through properties, and the style flags decide which of the five buttons are visible and
 * where OK and Cancel sit. Awake wires each button to its handler. Each handler first reports the
 * pressed button through onButtonClick, then calls Close to hide the panel through
 * UIGeneralManager when autoClose is true. OnHidePanel runs onClose and then has UIGeneralManager
 * destroy the panel.
 */
using UnityEngine;
using Assets.Script.Localization;
using UnityEngine.UI;
using Assets.Script.Manager;

namespace Assets.Script.UI
{
    public class Panel_PopUpMessageBox : UIPanelBase
    {
		/// <summary>
		/// Invoked from OnHidePanel before the request to destroy the panel.
		/// </summary>
		public delegate void DelegateOnClose(Panel_PopUpMessageBox mb);
		public DelegateOnClose onClose;
        /// <summary>
        /// Invoked by each button handler with the flag of the pressed button, before the optional
        /// auto-close. A callback that sets autoClose to false keeps the box open.
        /// </summary>
        public delegate void DelegateOnButtonClick(Panel_PopUpMessageBox mb, EMBButton buttonId);
        public DelegateOnButtonClick onButtonClick;


		[SerializeField]
		private Image _imgModal;

		[SerializeField]
		private Text _txtTitle;

		[SerializeField]
		private Text _txtMessage;

		[SerializeField]
		private Button _btnOk;

		[SerializeField]
		private Button _btnCancel;
		
		[SerializeField]
		private Button _btnClose;

        [SerializeField]
        private Button _btnNow;

        [SerializeField]
        private Button _btnNotNow;

        private EMBButton _style = EMBButton.DEFAULT;
		/// <summary>
		/// The value is treated as bit flags, and each button is shown only when its flag is set.
		/// With OK and Cancel both set, OK goes to x=120 and Cancel to x=-120 at y=50. With just
		/// one of them, it is centred at x=0. With neither, positions are left alone, and Now and
		/// Not Now are never moved.
		/// </summary>
		public EMBButton style
		{
			get
			{
				return _style;
			}
			set
			{
				_style = value;

				bool isOk     = (_style & EMBButton.OK) == EMBButton.OK;
				bool isCancel = (_style & EMBButton.CANCEL) == EMBButton.CANCEL;
				bool isClose = (_style & EMBButton.CLOSE) == EMBButton.CLOSE;
				bool isNotNow = (_style & EMBButton.NOTNOW) == EMBButton.NOTNOW;
				bool isNow    = (_style & EMBButton.NOW) == EMBButton.NOW;


                _btnNow.gameObject.SetActive(isNow);
                _btnNotNow.gameObject.SetActive(isNotNow);


                _btnOk.gameObject.SetActive(isOk);
				_btnCancel.gameObject.SetActive(isCancel);

				_btnClose.gameObject.SetActive(isClose);

				RectTransform rectTransform = null;
				if (isOk == true && isCancel == true)
                {
                    rectTransform = _btnOk.GetComponent<RectTransform>();
                    rectTransform.anchoredPosition = new Vector2(120.0f, 50);
                    rectTransform = _btnCancel.GetComponent<RectTransform>();
                    rectTransform.anchoredPosition = new Vector2(-120.0f, 50); ;
                }
                else if (isOk == true && isCancel == false)
                {
                    rectTransform = _btnOk.GetComponent<RectTransform>();
                    rectTransform.anchoredPosition = new Vector2(0.0f, 50); ;
                }
                else if (isOk == false && isCancel == true)
                {
                    rectTransform = _btnCancel.GetComponent<RectTransform>();
                    rectTransform.anchoredPosition = new Vector2(0.0f, 50); ;
                }
            }
		}

        private EMBType _type = EMBType.MESSAGE;
		/// <summary>
		/// Only WARNING and ERROR write a localized title, and other types leave the title as is. A
		/// title set before assigning WARNING or ERROR is overwritten, while one set afterwards
		/// stays.
		/// </summary>
		public EMBType type
		{
			get
			{
				return _type;
			}
			set
			{
				_type = value;

				switch (value)
				{
					case EMBType.NONE:
						break;
					case EMBType.MESSAGE:
						break;
					case EMBType.WARNING:
						title = LocalizationManager.Instance.GetText("LOC_Message_Box_General_Warning");
						break;
					case EMBType.ERROR:
						title = LocalizationManager.Instance.GetText("LOC_Message_Box_General_Error");
						break;
					default:
						break;
				}
			}
		}

        /// <summary>
        /// When true, every button handler closes the box after reporting the click.
        /// </summary>
        private bool _autoClose = true;
		public bool autoClose
		{
			get
			{
				return _autoClose;
			}
			set
			{
				_autoClose = value;
			}
		}

		public string title
		{
			get
			{
				return _txtTitle.text;
			}
			set
			{
				_txtTitle.text = value;
			}
		}

		public string message
		{
			get
			{
				return _txtMessage.text;
			}
			set
			{
				_txtMessage.text = value;
			}
		}

		/// <summary>
		/// Toggles the backdrop image behind the box.
		/// </summary>
		public bool modal
		{
			get
			{
				return _imgModal.enabled;
			}
			set
			{
				_imgModal.enabled = value;
			}
		}

		public float modalAlpha
		{
			get
			{
				return _imgModal.color.a;
			}
			set
			{
				// Color is a struct, so the alpha is changed on a copy and written back. Assigning
				// color.a in place would not compile.
				Color c = _imgModal.color;
				c.a = value;
				_imgModal.color = c;
			}
		}

		public Button btnOk
		{
			get
			{
				return _btnOk;
			}
		}
       
		public Button btnCancel
		{
			get
			{
				return _btnCancel;
			}
		}
		
		public Button btnClose
		{
			get
			{
				return _btnClose;
			}
		}

		private void Awake()
		{
			Initialize();
		}

        private void UpdateLayout()
        {

        }


		/// <summary>
		/// Adds one listener per button. Each extra call adds another, so a click would then run
		/// its handler more than once.
		/// </summary>
		public void Initialize()
		{
			_btnOk.onClick.AddListener(OnClickOk);
			_btnCancel.onClick.AddListener(OnClickCancel);
			_btnClose.onClick.AddListener(OnClickClose);

            _btnNow.onClick.AddListener(OnClickNow);
            _btnNotNow.onClick.AddListener(OnClickNotNow);

        }

        /// <summary>
        /// 重载此方法返回UI编号
        /// </summary>
        /// <returns></returns>
        public override UIPanelType GetPanelType()
        {
            return UIPanelType.PopUp_MessageBox;
        }
        /// <summary>
        /// 重载此方法，返回时间状态
        /// </summary>
        /// <returns></returns>
        public override UITimeType GetTimeType()
        {
            return UITimeType.Keep;
        }
        /// <summary>
        /// 页面生成时要做的播放动画等事务请写在这里
        /// </summary>
        public override void OnShowPanel()
        {
            // GetTimeType returns Keep, so none of these cases apply and the game state is
            // untouched.
            switch (GetTimeType())
            {
                case UITimeType.StopGame:
                    TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_PAUSE);
                    break;
                case UITimeType.StartGame:
                    TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_START);
                    break;
                case UITimeType.EndGame:
                    TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_END);
                    break;
            }

        }

        /// <summary>
        /// 页面销毁前做的动画等事务请写在这里
        /// </summary>
        public override void OnHidePanel()
        {
            // onClose runs before the destroy request is made.
            if (onClose != null)
            {
                onClose(this);
            }

            if (GetTimeType() == UITimeType.StopGame)
            {
                TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
            }

            UIGeneralManager.Instance.DestroyPanel(GetPanelType());
        }


        private void OnClickClose()
		{
			if (onButtonClick != null)
			{
                onButtonClick(this, EMBButton.CLOSE);
			}

            if (autoClose == true)
            {
                Close();
            }
		}

		private void OnClickOk()
		{
			if (onButtonClick != null)
			{
				onButtonClick(this, EMBButton.OK);
			}

			if (autoClose == true)
			{
				Close();
			}
		}

		private void OnClickCancel()
		{
			if (onButtonClick != null)
			{
				onButtonClick(this, EMBButton.CANCEL);
			}

			if (autoClose == true)
			{
				Close();
			}
		}
        
        /// <summary>
        /// Asks UIGeneralManager to hide the message-box panel type. Button handlers reach here
        /// when autoClose is true, and callers can call it directly when autoClose is false.
        /// </summary>
        public void Close()
        {
            UIGeneralManager.Instance.ShowPanel(this.GetPanelType(), false, false);
        }

        /// <summary>
        /// Now and Not Now follow the same report-then-close pattern as the other buttons.
        /// </summary>
        private void OnClickNow()
        {
            if (onButtonClick != null)
            {
                onButtonClick(this, EMBButton.NOW);
            }

            if (autoClose == true)
            {
                Close();
            }
        }

        private void OnClickNotNow()
        {
            if (onButtonClick != null)
            {
                onButtonClick(this, EMBButton.NOTNOW);
            }

            if (autoClose == true)
            {
                Close();
            }
        }
    }

}
