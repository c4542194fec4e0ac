/*
 * Shows, over one city icon, a follower badge and a click-to-open popup for the follower type that
 * the scenario-4 world manager records for that city. UpdateLeoIcon drives each refresh. It first
 * resolves the follower state, then places and scales the badge, then applies good or corrupted
 * styling, and then rewrites the popup text when the popup is open. Initialize must run first,
 * because it caches the panel background image and subscribes to the screen and earth click
 * events. OnDestroyIcon removes those subscriptions again. OnClickBride turns a plain follower
 * into its corrupted form, charges dark force points and makes the next bribe cost more.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using Assets.Script.Utilities;
using Assets.Script.UI;
using Assets.Script.Cameras;
using Assets.Script.Manager;
using Assets.Script.Localization;
using Assets.Script.Data;
using Assets.Script.GamePlay.Visual;

namespace Assets.Script.UI
{
	/// <summary>
	/// Holds its own follower type, popup flag and destroy effect, and reads its other state from
	/// the world, character, ability and dark force managers on every refresh.
	/// </summary>
	public class LeoFollowerIcon : MonoBehaviour 
	{
		#region public variable
		/// <summary>
		/// Corrupted-follower colour for the popup title, applied by _RealizeBackImage.
		/// </summary>
		[SerializeField]
		public UnityEngine.Color badTitleColor;
		[SerializeField]
		public UnityEngine.Color goodTitleColor;
		/// <summary>
		/// Corrupted-follower colour for the popup description text.
		/// </summary>
		[SerializeField]
		public UnityEngine.Color badDesColor;
		[SerializeField]
		public UnityEngine.Color goodDesColor;

		/// <summary>
		/// Popup body whose Image swaps between badBgSprite and goodBgSprite, and whose height
		/// SetLayout recomputes.
		/// </summary>
		public GameObject panelContent;
		public Text panelText;
		public Text titleText;
		public Sprite badBgSprite;
		public Sprite goodBgSprite;

		public GameObject panelContainer;
		public GameObject iconContainer;
		/// <summary>
		/// Overlay objects shown only while the follower is corrupted.
		/// </summary>
		public List<GameObject> badImages;

		/// <summary>
		/// Progress fill images tinted pink for corrupted followers and goodTitleColor otherwise.
		/// </summary>
		public List<Image> FillImages;
		public GameObject CarbonFollower;
		public GameObject AwarenessFollower;
		public GameObject CCSFollower;
		public GameObject SpecialFollower;
		/// <summary>
		/// Progress bars filled from the manager's stored value for this city divided by the
		/// matching wait field.
		/// </summary>
		public Image AwarenessProgress;
		public Image CcsProgress;
		public Image CarbonProgress;
		public Image SpecialProgress;

		/// <summary>
		/// Bribe button, shown only for plain followers when Leo is not at this city.
		/// </summary>
		public Button BrideButton;
		public Text BrideText;
		public Text CostText;
		public CanvasGroup CostObj;
		#endregion

		#region hide variable
		/// <summary>
		/// City icon this badge tracks for visibility, fade alpha and position, and which parents
		/// the destroy effect.
		/// </summary>
		[HideInInspector]
		public SourceIcon cityIcon;
		[HideInInspector]
		public SourceNode cityObj;
		/// <summary>
		/// Wait totals used as the denominators of the progress fills, so a zero value would divide
		/// by zero.
		/// </summary>
		[HideInInspector]
		public float specialFollowerWait;
		[HideInInspector]
		public float awarenessFollowerWait;
		[HideInInspector]
		public float ccsFollowerWait;
		[HideInInspector]
		public float carbonFollowerWait;
		/// <summary>
		/// Base bribe prices, raised by brideAddOnMoney for each bribe already made.
		/// </summary>
		[HideInInspector]
		public int CarbonFollowerPrice;
		[HideInInspector]
		public int AwarenessFollowerPrice;
		[HideInInspector]
		public int CCSFollowerPrice;
		[HideInInspector]
		public int SpecialFollowerPrice;
		#endregion

		#region private variable

		/// <summary>
		/// Pooled destroy effect, spawned at most once because later spawns are skipped while this
		/// stays set.
		/// </summary>
		protected GameObject destroyVfx = null;
		protected bool _IsPopupShowing;
		/// <summary>
		/// Cached follower type, kept from the first lookup until the city leaves the record list.
		/// </summary>
		protected Leo_Follower_Type _FollowerType = Leo_Follower_Type.NONE;
		/// <summary>
		/// True while Leo stays at this city, which halves the shown value and hides the bribe
		/// button.
		/// </summary>
		protected bool _IsMeetLeo = false;

		protected Image panelBgImage;
		public GameObject panelTitle;
		public GameObject panelImage;
		public GameObject panelButton;

		/// <summary>
		/// Popup offsets picked by ShowPopup, so the popup opens toward the screen centre from the
		/// icon.
		/// </summary>
		public float downY = -50;
		public float upY = 143;
		public float leftX = -243;
		public float rightX = 243;

		/// <summary>
		/// Used both as extra padding in SetLayout and as the lowest vertical offset above the city
		/// icon.
		/// </summary>
		private const float panelHeightBuff = 60f;
		private const float localHeightBuff = 10f;
		public float ZOffset = 0.1f;
		#endregion

		#region property

		/// <summary>
		/// Counts as visible only if this object is active and either the badge or the popup is
		/// active.
		/// </summary>
		public bool isVisible {
			get { return gameObject.activeSelf && (panelContainer.activeSelf || iconContainer.activeSelf); }
		}

		#endregion property

		#region public method

		/// <summary>
		/// Per-frame entry point, run from outside after Initialize has set panelBgImage.
		/// </summary>
		public void UpdateLeoIcon()
		{
			UpdateIcon ();
		}

		public virtual void Initialize()
		{
			// Starts with both the badge and the popup hidden, and the first UpdateLeoIcon shows
			// them as needed.
			_IsPopupShowing = false;
			panelContainer.SetActive (false);
			iconContainer.SetActive (false);
			panelBgImage = panelContent.GetComponent<Image>();

			EventManager.Instance.OnClickEarth += OnClickEarth;
			EventManager.Instance.OnClickScreen += OnClickScreen;
		}

		/// <summary>
		/// Closes the popup on any click outside this icon's hierarchy, which includes clicks that
		/// hit no object.
		/// </summary>
		void OnClickScreen(object sender, ScreenClickEventArgs args)
		{
			if (args.onClickGameObj != null)
			{
				// Clicks on this icon's own children, such as the bribe button, or on an object
				// tagged TimeBoard keep the popup open.
				if (args.onClickGameObj.transform.IsChildOf (this.transform)
				    || args.onClickGameObj.tag == "TimeBoard")
				{
					return;
				}
			}

			HidePopup ();
		}

		void OnClickEarth(object obj, EarthClickEventArgs args)
		{
			HidePopup ();
		}

		/// <summary>
		/// Order matters: the state check can hide everything and return early, so positioning,
		/// styling and popup text only run for a city with a follower.
		/// </summary>
		private	void UpdateIcon()
		{
			if (!_CheckFollowerState())
				return;
			
			bool continueUpdate = _RealizeIconPosition ();

			this._RealizeBackImage ();
			if (this._IsPopupShowing)
				this._UpdatePopupPanel ();
		}

		/// <summary>
		/// Returns whether this city currently has a follower and, as side effects, toggles the
		/// badge, updates progress and sub-icons, or plays the destroy effect when the follower is
		/// gone.
		/// </summary>
		protected virtual bool _CheckFollowerState()
		{
			bool result = false;
			WorldManager_Scenario4 manager = (WorldManager_Scenario4)WorldManager.Instance;
			// Looks the type up only while none is cached, and takes the first of enum values 0 to
			// 8 whose dictionary holds this city's id.
			if (_FollowerType == Leo_Follower_Type.NONE 
			    && manager.PM_LeoFollower_RecordList.Contains(cityObj.m_sourceId)) 
			{
				for (int i = 0; i < 9; i++) 
				{
					Leo_Follower_Type type = (Leo_Follower_Type)(i);
					if (manager.PM_LeoFollower_List [type].ContainsKey (cityObj.m_sourceId)) 
					{
						_FollowerType = type;
						break;
					}
				}
			}

			// When the city drops out of the record list, the cache is cleared, and the else
			// branch below then hides the badge.
			if (!manager.PM_LeoFollower_RecordList.Contains(cityObj.m_sourceId))
				this._FollowerType = Leo_Follower_Type.NONE;
			
			if (_FollowerType != Leo_Follower_Type.NONE) {
				result = true;
			}

			if (result) {
				//has source
				if (CharacterManager.Instance.Leo.StaySourceId == cityObj.m_sourceId)
				{
					_IsMeetLeo = true;
				}
				else
				{
					_IsMeetLeo = false;
				}

				if (!this.iconContainer.activeSelf) {
					this.iconContainer.SetActive (true);
				}

				// Special followers show a stalled bar while an active government action or region
				// requirement targets this city's region.
				if (this._FollowerType == Leo_Follower_Type.SPECIAL_FOLLOWER || this._FollowerType == Leo_Follower_Type.SPECIAL_FOLLOWER_CORRUPTED) {
					bool isStopped = false;
					for (int i = 0; i < WorldManager.Instance.activeReactionList.Count; i++) {
						switch (WorldManager.Instance.activeReactionList [i].type) {
						case WorldReactionType.GOVERNMENT_ACTION:
						case WorldReactionType.REGION_REQUIREMENT:
							if (WorldManager.Instance.activeReactionList [i].affectRegionId == cityObj.GetBelongRegionId ())
							{
								isStopped = true;
							}
							break;
						}
					}

					if (isStopped)
					{
						SpecialProgress.fillAmount = 0;
					}
					else
					{
						if (manager.PM_LeoFollower_List.ContainsKey(_FollowerType) && manager.PM_LeoFollower_List [_FollowerType].ContainsKey (cityObj.m_sourceId)) {
							// Fill is one minus the stored value over the wait, so a value of 4
							// with a wait of 10 gives 0.6, and 0 gives a full bar.
							this.SpecialProgress.fillAmount = 1 - manager.PM_LeoFollower_List [_FollowerType] [cityObj.m_sourceId] / this.specialFollowerWait;
						}
					}
				} else {
					switch (_FollowerType) {
					case Leo_Follower_Type.AWARENESS_FOLLOWER:
					case Leo_Follower_Type.AWARENESS_FOLLOWER_CORRUPTED:
						if (manager.PM_LeoFollower_List.ContainsKey(_FollowerType) && manager.PM_LeoFollower_List [_FollowerType].ContainsKey (cityObj.m_sourceId)) {
							this.AwarenessProgress.fillAmount = 1 - manager.PM_LeoFollower_List [_FollowerType] [cityObj.m_sourceId] / this.awarenessFollowerWait;
						}
						break;
					case Leo_Follower_Type.CARBON_FOLLOWER:
					case Leo_Follower_Type.CARBON_FOLLOWER_CORRUPTED:
						if (manager.PM_LeoFollower_List.ContainsKey(_FollowerType) && manager.PM_LeoFollower_List [_FollowerType].ContainsKey (cityObj.m_sourceId)) {
							this.CarbonProgress.fillAmount = 1 - manager.PM_LeoFollower_List [_FollowerType] [cityObj.m_sourceId] / this.carbonFollowerWait;
						}
						break;
					case Leo_Follower_Type.CCS_FOLLOWER:
					case Leo_Follower_Type.CCS_FOLLOWER_CORRUPTED:
						if (manager.PM_LeoFollower_List.ContainsKey(_FollowerType) && manager.PM_LeoFollower_List [_FollowerType].ContainsKey (cityObj.m_sourceId)) {
							this.CcsProgress.fillAmount = 1 - manager.PM_LeoFollower_List [_FollowerType] [cityObj.m_sourceId] / this.ccsFollowerWait;
						}
						break;
					}
				}

				// Exactly one of the four sub-icons stays active, chosen by type family; plain and
				// corrupted variants share an icon.
				switch (_FollowerType) {
				case Leo_Follower_Type.AWARENESS_FOLLOWER:
				case Leo_Follower_Type.AWARENESS_FOLLOWER_CORRUPTED:
					this.CCSFollower.SetActive (false);
					this.SpecialFollower.SetActive (false);
					this.AwarenessFollower.SetActive (true);
					this.CarbonFollower.SetActive (false);
					break;
				case Leo_Follower_Type.CARBON_FOLLOWER:
				case Leo_Follower_Type.CARBON_FOLLOWER_CORRUPTED:
					this.CCSFollower.SetActive (false);
					this.SpecialFollower.SetActive (false);
					this.AwarenessFollower.SetActive (false);
					this.CarbonFollower.SetActive (true);
					break;
				case Leo_Follower_Type.CCS_FOLLOWER:
				case Leo_Follower_Type.CCS_FOLLOWER_CORRUPTED:
					this.CCSFollower.SetActive (true);
					this.SpecialFollower.SetActive (false);
					this.AwarenessFollower.SetActive (false);
					this.CarbonFollower.SetActive (false);
					break;
				case Leo_Follower_Type.SPECIAL_FOLLOWER:
				case Leo_Follower_Type.SPECIAL_FOLLOWER_CORRUPTED:
					this.CCSFollower.SetActive (false);
					this.SpecialFollower.SetActive (true);
					this.AwarenessFollower.SetActive (false);
					this.CarbonFollower.SetActive (false);
					break;
				}

			} else {
				//not has source
				if (this.iconContainer.activeSelf) {
					this.iconContainer.SetActive (false);
					if(destroyVfx == null)
					{
						destroyVfx = SimpleObjectPool.Instance.SpawnObject(EPoolObjectType.VFX_CITY_DESTROY);
						destroyVfx.transform.SetParent(cityIcon.source.transform);
						destroyVfx.transform.localPosition = Vector3.zero;
						destroyVfx.transform.localScale = Vector3.one; 
						// Points the effect's forward axis at the earth centre, so the roll below
						// turns it around the surface normal.
						destroyVfx.transform.LookAt(GameConstConfig.earthcenter);
						
						Vector3 norm1 = cityIcon.source.transform.position - GameConstConfig.earthcenter;
						Vector3 norm2 = Vector3.up;
						// The axis is perpendicular to both world up and the radial direction, and
						// the effect's up is rolled onto it. The sign of the dot product picks the
						// rotation direction, because Vector3.Angle is unsigned.
						Vector3 axis = Vector3.Cross(norm2, norm1);
						Vector3 oriTransformUp = destroyVfx.transform.up;
						float angle = Vector3.Angle(axis, oriTransformUp);
						float direct = Vector3.Dot(Vector3.Cross(oriTransformUp, axis), norm1) < 0 ? 1 : -1;
						
						destroyVfx.transform.Rotate(Vector3.forward, angle * direct, Space.Self);
						
						destroyVfx.SetActive(true);
						
						VFXCityDestroy vfxCityDestroy = destroyVfx.GetComponent<VFXCityDestroy>();
						if(vfxCityDestroy != null)
						{
							vfxCityDestroy.Initialize(cityIcon);
						}
						
						WorldManager.Instance.InitializeObjectPlaySpeed(destroyVfx);
					}
				}

				HidePopup ();
			}

			return result;
		}

		/// <summary>
		/// Writes sprite and colours only when they differ, so repeated per-frame calls leave
		/// unchanged values alone.
		/// </summary>
		protected virtual void _RealizeBackImage()
		{
			switch (_FollowerType) {
			case Leo_Follower_Type.CARBON_FOLLOWER_CORRUPTED:
			case Leo_Follower_Type.AWARENESS_FOLLOWER_CORRUPTED:
			case Leo_Follower_Type.CCS_FOLLOWER_CORRUPTED:
			case Leo_Follower_Type.SPECIAL_FOLLOWER_CORRUPTED:
				for (int i = 0; i < this.badImages.Count; i++) {
					if (!this.badImages[i].activeSelf) {
						this.badImages [i].SetActive (true);
					}
				}
				for (int i = 0; i < this.FillImages.Count; i++) {
					// A light pink tint, from RGB 255,195,195 divided by 255, marks corrupted
					// progress fills.
					this.FillImages [i].color = new Color (255f / 255f, 195f / 255f, 195f / 255f, 255f / 255f);
				}

				if (this.panelBgImage.sprite != this.badBgSprite) {
					this.panelBgImage.sprite = this.badBgSprite;
				}

				if (this.titleText.color != badTitleColor) {
					this.titleText.color = badTitleColor;
				}

				if (this.panelText.color != badDesColor) {
					this.panelText.color = badDesColor;
				}
				break;
			default:
				for (int i = 0; i < this.badImages.Count; i++) {
					this.badImages [i].SetActive (false);
				}
				for (int i = 0; i < this.FillImages.Count; i++) {
					this.FillImages [i].color = goodTitleColor;
				}

				if (this.panelBgImage.sprite != this.goodBgSprite) {
					this.panelBgImage.sprite = this.goodBgSprite;
				}

				if (this.titleText.color != goodTitleColor) {
					this.titleText.color = goodTitleColor;
				}

				if (this.panelText.color != goodDesColor) {
					this.panelText.color = goodDesColor;
				}
				break;
			}
		}

		/// <summary>
		/// Returns false and hides both containers when the city icon is hidden; otherwise it
		/// copies the city icon's fade and places the badge above it.
		/// </summary>
		protected virtual bool _RealizeIconPosition()
		{
			if (!cityIcon.needToShow) 
			{
				if (this.iconContainer.activeSelf) 
				{
					this.iconContainer.SetActive (false);
				}

				if (this.panelContainer.activeSelf) 
				{
					this.panelContainer.SetActive (false);
				}

				return false;
			}

			// Alpha below 1 mirrors the city icon's fade, and anything else is clamped to full
			// opacity.
			float alpha = this.cityIcon.IconcontainerCanvasGroup.alpha;
			if (alpha < 1) {
				if (!this.iconContainer.activeSelf) {
					this.iconContainer.SetActive (true);
				}
					
				if (this._IsPopupShowing) {
					if (!this.panelContainer.activeSelf) {
						this.panelContainer.SetActive (true);
					}

					this.panelContainer.GetComponent<CanvasGroup> ().alpha = alpha;
				}

				this.iconContainer.GetComponent<CanvasGroup> ().alpha = alpha;
			} else {
				if (!this.iconContainer.activeSelf) {
					this.iconContainer.SetActive (true);
				}

				if (this._IsPopupShowing) {
					if (!this.panelContainer.activeSelf) {
						this.panelContainer.SetActive (true);
					}

					this.panelContainer.GetComponent<CanvasGroup> ().alpha = 1;
				}

				this.iconContainer.GetComponent<CanvasGroup> ().alpha = 1;
			}

			// Maps field of view to a scale from 1 at MinSize down to 0.5 at MaxSize. For example,
			// min 20, max 60 and fov 40 give 1 − 0.5/2 = 0.75.
			float scale = - (CameraControl.Instance.targetCamera.fieldOfView - CameraControl.Instance.MinSize) /
				(CameraControl.Instance.MaxSize - CameraControl.Instance.MinSize) / 2 + 1;

			if (this._IsPopupShowing) {
				// The inverse scale cancels the parent's scale, so the open popup keeps a constant
				// on-screen size while zooming.
				this.panelContainer.transform.localScale = new Vector3 (1 / scale, 1 / scale, 1);
			}

			this.transform.localScale = new Vector3 (scale, scale , 1);

			Vector3 localPosition = this.cityIcon.transform.localPosition;

			float offset = 0;
			// The vertical offset grows with the city's initial health band: 60 up to CityState1,
			// 69 up to CityState2, and 82 above. The second button container pushes it to 156.
			if (cityObj.CityInitHealthPoint <= WorldManager.Instance.CityState1) 
			{
				offset = panelHeightBuff;
			} 
			else if (cityObj.CityInitHealthPoint <= WorldManager.Instance.CityState2) 
			{
				offset = 69;
			} 
			else 
			{
				offset = 82;
			}

			if (cityIcon.buttonContainer2.activeSelf)
			{
				offset = 156;
			}

			// The offset is scaled like the badge, so an 82 offset at scale 0.75 lifts it 61.5
			// units.
			localPosition.y += offset * scale;

			if (this.transform.localPosition != localPosition) {
				this.transform.localPosition = localPosition;
			}

			return true;
		}

		/// <summary>
		/// Closes the shared description popup and the HUD description panel before opening, so
		/// only one description shows at a time.
		/// </summary>
		private void ShowPopup()
		{
			UIManager.Instance.ShowPanel(UIPanelType.PopUp_Description,false,false);
			Panel_InGameHUD s = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
			if (s!=null)
			{
				s.DeactiveDescriptionPanel();
			}

			Vector3 localPos = this.panelContent.transform.localPosition;
			// An icon above local y 20 opens its panel below itself, and an icon right of centre
			// opens it to the left.
			if (this.transform.localPosition.y > 20) {
				localPos.y = this.downY;
			} else {
				localPos.y = this.upY;
			}

			if (this.transform.localPosition.x > 0) {
				localPos.x = this.leftX;
			} else {
				localPos.x = this.rightX;
			}
			this.panelContent.transform.localPosition = localPos;

			// Text and button state are filled in before the panel appears, and SetLayout then
			// sizes it to that content.
			this._UpdatePopupPanel ();
			this._IsPopupShowing = true;

			if(!this.panelContainer.activeSelf)
			{
				this.panelContainer.SetActive(true);
			}

			StartCoroutine (SetLayout ());
		}

		/// <summary>
		/// Waits one frame before reading sizeDelta values, so text and button changes made this
		/// frame are reflected in the measured heights.
		/// </summary>
		private IEnumerator SetLayout()
		{
			yield return null;
			// Height stacks title, text, image and, if shown, the button plus padding. For
			// example, 40 + 100 + 80 + 50 + 60 gives 330.
			float totalHeight = this.panelTitle.GetComponent<RectTransform> ().sizeDelta.y + this.panelText.GetComponent<RectTransform> ().sizeDelta.y + this.panelImage.GetComponent<RectTransform> ().sizeDelta.y;
			if (this.panelButton.activeSelf) {
				totalHeight += this.panelButton.GetComponent<RectTransform> ().sizeDelta.y;
			}
			totalHeight += panelHeightBuff;

			Vector2 newSize = this.panelContent.GetComponent<RectTransform>().sizeDelta;
			this.panelContent.GetComponent<RectTransform>().sizeDelta = new Vector2(newSize.x,totalHeight);

			Vector2 pos = this.panelImage.transform.localPosition;
			// The image goes just below the text, and the button below the image, each separated
			// by localHeightBuff.
			pos.y = this.panelText.transform.localPosition.y - this.panelText.GetComponent<RectTransform> ().sizeDelta.y - localHeightBuff;
			this.panelImage.transform.localPosition = pos;

			pos = this.panelButton.transform.localPosition;
			pos.y = this.panelImage.transform.localPosition.y - this.panelImage.GetComponent<RectTransform> ().sizeDelta.y - localHeightBuff;
			this.panelButton.transform.localPosition = pos;
		}

		/// <summary>
		/// Clears the flag before hiding, so _RealizeIconPosition does not reactivate the panel on
		/// the next update.
		/// </summary>
		public void HidePopup()
		{
			this._IsPopupShowing = false;
			if(this.panelContainer.activeSelf)
			{
				this.panelContainer.SetActive(false);
			}
		}

		public void OnClick()
		{
			if(this._IsPopupShowing)
				this.HidePopup();
			else
				this.ShowPopup();
		}

		protected virtual void _UpdatePopupPanel()
		{
			bool lastBtnState = this.BrideButton.gameObject.activeSelf;
			WorldManager_Scenario4 manager = (WorldManager_Scenario4)WorldManager.Instance;
			float num = manager.PM_LeoFollower_List [_FollowerType] [cityObj.m_sourceId];
			bool meetRumor = AbilityManager.Instance.LearntRumorSlowdownLeo.ContainsKey (cityObj.GetBelongRegionId ());

			switch (_FollowerType)
			{
			case Leo_Follower_Type.AWARENESS_FOLLOWER:
				if (this._IsMeetLeo)
				{
					// When Leo is here, the shown value is halved and floored, so 7 becomes 3.
					num = Mathf.Floor(num / 2);
				}
				this.panelText.text = string.Format(LocalizationManager.Instance.GetText("LOC_Leo_Follower_Awareness_Description"), num);
				if (!this._IsMeetLeo)
				{
					// Each earlier bribe raises the price. For example, price 100, add-on 50 and
					// two earlier bribes cost 200.
					int finalCost = AwarenessFollowerPrice + manager.brideAddOnMoney * manager.BribeTimes;
					this.BrideButton.gameObject.SetActive(true);
					this.CostText.text = LocalizationManager.Instance.GetText("LOC_DisasterPage_Cost") + finalCost;
					// The button stays visible but greyed and non-interactable when dark force
					// points fall short of the cost.
					if (DarkForceManager.Instance.DarkForcePoints >= finalCost)
					{
						this.CostObj.alpha = 1;
						this.BrideButton.interactable = true;
						this.BrideText.color = Color.white;
					}
					else
					{
						this.CostObj.alpha = 0.5f;
						this.BrideButton.interactable = false;
						this.BrideText.color = Color.gray;
					}
				}
				else
				{
					this.BrideButton.gameObject.SetActive(false);
				}
				break;
			case Leo_Follower_Type.AWARENESS_FOLLOWER_CORRUPTED:
				this.panelText.text = string.Format(LocalizationManager.Instance.GetText("LOC_Leo_CorruptedFollower_Awareness_Description"), num);
				this.BrideButton.gameObject.SetActive(false);
				break;
			case Leo_Follower_Type.CARBON_FOLLOWER:
				if (this._IsMeetLeo)
				{
					num = Mathf.Floor(num / 2);
				}
				this.panelText.text = string.Format(LocalizationManager.Instance.GetText("LOC_Leo_Follower_Carbon_Description"), num);
				if (!this._IsMeetLeo)
				{
					int finalCost = CarbonFollowerPrice + manager.brideAddOnMoney * manager.BribeTimes;
					this.BrideButton.gameObject.SetActive(true);
					this.CostText.text = LocalizationManager.Instance.GetText("LOC_DisasterPage_Cost") + finalCost;
					if (DarkForceManager.Instance.DarkForcePoints >= finalCost)
					{
						this.CostObj.alpha = 1;
						this.BrideButton.interactable = true;
						this.BrideText.color = Color.white;
					}
					else
					{
						this.CostObj.alpha = 0.5f;
						this.BrideButton.interactable = false;
						this.BrideText.color = Color.gray;
					}
				}
				else
				{
					this.BrideButton.gameObject.SetActive(false);
				}
				break;
			case Leo_Follower_Type.CARBON_FOLLOWER_CORRUPTED:
				this.panelText.text = string.Format(LocalizationManager.Instance.GetText("LOC_Leo_CorruptedFollower_Carbon_Description"), num);
				this.BrideButton.gameObject.SetActive(false);
				break;
			case Leo_Follower_Type.CCS_FOLLOWER:
				if (this._IsMeetLeo)
				{
					num = Mathf.Floor(num / 2);
				}
				this.panelText.text = string.Format(LocalizationManager.Instance.GetText("LOC_Leo_Follower_CCS_Description"), num);
				if (!this._IsMeetLeo)
				{
					int finalCost = CCSFollowerPrice + manager.brideAddOnMoney * manager.BribeTimes;
					this.BrideButton.gameObject.SetActive(true);
					this.CostText.text = LocalizationManager.Instance.GetText("LOC_DisasterPage_Cost") + finalCost;
					if (DarkForceManager.Instance.DarkForcePoints >= finalCost)
					{
						this.CostObj.alpha = 1;
						this.BrideButton.interactable = true;
						this.BrideText.color = Color.white;
					}
					else
					{
						this.CostObj.alpha = 0.5f;
						this.BrideButton.interactable = false;
						this.BrideText.color = Color.gray;
					}
				}
				else
				{
					this.BrideButton.gameObject.SetActive(false);
				}
				break;
			case Leo_Follower_Type.CCS_FOLLOWER_CORRUPTED:
				this.panelText.text = string.Format(LocalizationManager.Instance.GetText("LOC_Leo_CorruptedFollower_CCS_Description"), num);
				this.BrideButton.gameObject.SetActive(false);
				break;
			case Leo_Follower_Type.SPECIAL_FOLLOWER:
				if (this._IsMeetLeo)
				{
					num = Mathf.Floor(num / 2);
				}
				// A value above specialFollowerWait switches to the working text and hides the
				// bribe option.
				if (num <= specialFollowerWait)
				{
					this.panelText.text = string.Format(LocalizationManager.Instance.GetText("LOC_Leo_Follower_Special_Description"), num);
				}
				else
				{
					this.panelText.text = LocalizationManager.Instance.GetText("LOC_Leo_Follower_Special_Description_Working");
				}
				if (num <= specialFollowerWait && !this._IsMeetLeo)
				{
					int finalCost = SpecialFollowerPrice + manager.brideAddOnMoney * manager.BribeTimes;
					this.BrideButton.gameObject.SetActive(true);
					this.CostText.text = LocalizationManager.Instance.GetText("LOC_DisasterPage_Cost") + finalCost;
					if (DarkForceManager.Instance.DarkForcePoints >= finalCost)
					{
						this.CostObj.alpha = 1;
						this.BrideButton.interactable = true;
						this.BrideText.color = Color.white;
					}
					else
					{
						this.CostObj.alpha = 0.5f;
						this.BrideButton.interactable = false;
						this.BrideText.color = Color.gray;
					}
				}
				else
				{
					this.BrideButton.gameObject.SetActive(false);
				}
				break;
			// Corrupted types show their own text and never offer a bribe.
			case Leo_Follower_Type.SPECIAL_FOLLOWER_CORRUPTED:
				if (num <= specialFollowerWait)
				{
					this.panelText.text = string.Format(LocalizationManager.Instance.GetText("LOC_Leo_CorruptedFollower_Special_Description"), num);
				}
				else
				{
					this.panelText.text = LocalizationManager.Instance.GetText("LOC_Leo_CorruptedFollower_Special_Description_Working");
				}
				this.BrideButton.gameObject.SetActive(false);
				break;
			}

			// The layout is recomputed only when the bribe button's visibility changed, because
			// its height is part of the panel size.
			if (lastBtnState != this.BrideButton.gameObject.activeSelf) {
				StartCoroutine (SetLayout ());
			}
		}

		/// <summary>
		/// Swaps the city event for the next enum value of the cast type, so each corrupted
		/// CityEventType must directly follow its plain one.
		/// </summary>
		public void OnClickBride()
		{
			WorldManager_Scenario4 manager = (WorldManager_Scenario4)WorldManager.Instance;
			manager.RemoveFromCityEvents ((CityEventType)(_FollowerType), cityObj.m_sourceId);
			manager.AddtoCityEvents ((CityEventType)(_FollowerType + 1), cityObj.m_sourceId);
			switch (_FollowerType) 
			{
			case Leo_Follower_Type.AWARENESS_FOLLOWER:
				// Moves the city's entry out of the plain follower dictionary and recruits the
				// corrupted type, charging the price shown in the popup.
				manager.PM_LeoFollower_List [_FollowerType].Remove (cityObj.m_sourceId);
				manager.PM_RecruitFollower (cityObj.m_sourceId, Leo_Follower_Type.AWARENESS_FOLLOWER_CORRUPTED);
				DarkForceManager.Instance.DecreaseDFP (AwarenessFollowerPrice + manager.brideAddOnMoney *  manager.BribeTimes);
				_FollowerType = Leo_Follower_Type.AWARENESS_FOLLOWER_CORRUPTED;
				break;
			case Leo_Follower_Type.CARBON_FOLLOWER:
				manager.PM_LeoFollower_List [_FollowerType].Remove (cityObj.m_sourceId);
				manager.PM_RecruitFollower (cityObj.m_sourceId, Leo_Follower_Type.CARBON_FOLLOWER_CORRUPTED);
				DarkForceManager.Instance.DecreaseDFP (CarbonFollowerPrice + manager.brideAddOnMoney *  manager.BribeTimes);
				_FollowerType = Leo_Follower_Type.CARBON_FOLLOWER_CORRUPTED;
				break;
			case Leo_Follower_Type.CCS_FOLLOWER:
				manager.PM_LeoFollower_List [_FollowerType].Remove (cityObj.m_sourceId);
				manager.PM_RecruitFollower (cityObj.m_sourceId, Leo_Follower_Type.CCS_FOLLOWER_CORRUPTED);
				DarkForceManager.Instance.DecreaseDFP (CCSFollowerPrice + manager.brideAddOnMoney *  manager.BribeTimes);
				_FollowerType = Leo_Follower_Type.CCS_FOLLOWER_CORRUPTED;
				break;
			case Leo_Follower_Type.SPECIAL_FOLLOWER:
				manager.PM_LeoFollower_List [_FollowerType].Remove (cityObj.m_sourceId);
				manager.PM_RecruitFollower (cityObj.m_sourceId, Leo_Follower_Type.SPECIAL_FOLLOWER_CORRUPTED);
				DarkForceManager.Instance.DecreaseDFP (SpecialFollowerPrice + manager.brideAddOnMoney *  manager.BribeTimes);
				_FollowerType = Leo_Follower_Type.SPECIAL_FOLLOWER_CORRUPTED;
				break;
			}
			// Incremented after charging, so this bribe used the old count and later bribes cost
			// brideAddOnMoney more.
			manager.BribeTimes++;
		}

		/// <summary>
		/// Counterpart to Initialize, which removes the click subscriptions so this icon no longer
		/// reacts to clicks.
		/// </summary>
		public virtual void OnDestroyIcon()
		{
			this.cityObj = null;
			EventManager.Instance.OnClickEarth -= OnClickEarth;
			EventManager.Instance.OnClickScreen -= OnClickScreen;
		}
		#endregion
	}
}
