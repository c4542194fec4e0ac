/*
 * Keeps a screen-space icon pinned over a character that moves on a globe, and shows that
 * character's state in a popup. An external caller drives it each frame through UpdateLeoIcon,
 * which runs these steps in order: check whether the character is active, project its position
 * into the parent canvas, draw a horizon hint when it is out of view, refresh the state images,
 * and refresh the popup text if the popup is open. The _IsPopupShowing flag holds whether the
 * popup should be open, and every step reads or clears it. Initialize subscribes to click events
 * and must run before updates; OnDestroyIcon removes those subscriptions and clears LeoObj.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Script.Utilities;
using Assets.Script.Data;
using Assets.Script.Localization;
using Assets.Script.Cameras;
using Assets.Script.GamePlay.Visual;
using Assets.Script.Manager;

namespace Assets.Script.UI
{
	/// <summary>
	/// LEO icon appear in LEO default position and 
	/// follow LEO to travel around the Earth
	/// when hover LEO icon, show information about LEO current state.
	/// </summary>
	public class LeoIcon : MonoBehaviour
	{
		/// <summary>
		/// Used in two ways: as padding added to the computed popup height in SetLayout, and as the
		/// vertical lift above a city icon for the lowest city-health tier.
		/// </summary>
		private const float panelHeightBuff = 60;
		/// <summary>
		/// Used in two ways: as the gap between stacked popup elements in SetLayout, and as the
		/// number of degrees the horizon cutoff angle shrinks as the field of view grows from
		/// MinSize to MaxSize.
		/// </summary>
		private const float localHeightBuff = 15f;

		#region -- Popup info panel --
		public GameObject panelContent;
		public GameObject panelBarObj;
		public Text panelText;
		public Image panelBarProgress;
		public GameObject panelImage;
		public GameObject panelTitle;

		public GameObject panelContainer;
		public GameObject iconContainer;
		public GameObject hintContainer;
		#endregion

		#region -- Prepare/Active icons' progress bar --
		public GameObject LeoActive;
		public GameObject LeoPrepare;
		public GameObject leoForbit;
		public Image leoPrepareProgress;
		public Image leoLeaveProgress;
		#endregion

		#region -- Mode image --
		public GameObject labImage;
		public GameObject awarenessImage;
		public GameObject carbonImage;
		public GameObject WheelObj;
		public Animation WheelAnim;
		#endregion

		[HideInInspector] public CharacterLeo LeoObj;
		[HideInInspector] public Panel_SourceBillboard billBoard;
		protected GameObject destroyVfx;

		/// <summary>
		/// Records that the popup should be open. It is separate from panelContainer.activeSelf
		/// because _RealizeIconPosition can switch the panel off near the horizon and back on when
		/// the character returns to view.
		/// </summary>
		protected bool _IsPopupShowing = false;
		/// <summary>
		/// ShowPopup picks one vertical and one horizontal offset from these four, based on the
		/// quadrant the icon sits in, so the panel opens toward the screen centre.
		/// </summary>
		public float downY = 50f;
		public float upY = 250f;
		public float leftX = -243f;
		public float rightX = 243f;

		/// <summary>
		/// The world point is moved this far away from the earth centre before projection, so the
		/// icon anchors slightly above the surface.
		/// </summary>
		public float ZOffset = 0.1f;

		/// <summary>
		/// Counts only the icon and popup containers; an active hint alone does not make the icon
		/// visible.
		/// </summary>
		public bool isVisible
		{
			get
			{
				return gameObject.activeSelf && (panelContainer.activeSelf || iconContainer.activeSelf);
			}
		}

		public void UpdateLeoIcon()
		{
			UpdateIcon();
		}

		public virtual void Initialize()
		{
			_IsPopupShowing = false;
			panelContainer.SetActive(false);

			// Each call adds another handler, so Initialize should be paired with exactly one
			// OnDestroyIcon.
			EventManager.Instance.OnClickEarth += OnClickEarth;
			EventManager.Instance.OnClickScreen += OnClickScreen;
		}

		/// <summary>
		/// A click on this icon's own hierarchy, or on an object tagged "TimeBoard", keeps the
		/// popup open. A click with no object, or on any other object, closes it.
		/// </summary>
		private void OnClickScreen(object sender, ScreenClickEventArgs args)
		{
			if (args.onClickGameObj != null)
			{
				// 不隱藏訊息欄的情形
				if (args.onClickGameObj.transform.IsChildOf(transform) ||
					args.onClickGameObj.tag == "TimeBoard")
				{
					return;
				}
			}

			HidePopup();
		}

		/// <summary>
		/// Occurs when OnClickEarth
		/// </summary>
		private void OnClickEarth(object obj, EarthClickEventArgs args)
		{
			HidePopup();
		}

		/// <summary>
		/// Update LEO Icon position, size of the icon and panel.
		/// </summary>
		private void UpdateIcon()
		{
			// When the character is inactive, _CheckLeoState has already hidden the popup and the
			// hint, so nothing more is drawn.
			if (! _CheckLeoState())
				return;

			// A false result means the character is past the horizon or off screen. The hint then
			// points toward it, and the state images and popup are not refreshed that frame.
			bool bRealize = _RealizeIconPosition();
			if (! bRealize)
			{
				ShowLeoHint();
				return;
			}
			else
			{
				HideLeoHint();
			}

			_RealizeBackImage();

			if (_IsPopupShowing)
			{
				_UpdatePopupPanel();
			}
		}

		/// <summary>
		/// Check to see if this icon should be realized(active), 
		/// return false when LEO is disable
		/// </summary>
		protected virtual bool _CheckLeoState()
		{
			// A positive ActiveState means the icon is shown (_RealizeBackImage treats 1 as
			// preparing and 2 as active); zero or less hides it. A travelling character always
			// forces the popup closed.
			int ActiveState = LeoObj.ActiveState;
			if(ActiveState > 0)
			{
				if(!iconContainer.activeSelf)
				{
					iconContainer.SetActive(true);
				}
				if(LeoObj.IsTraveling)
				{
					HidePopup();
				}
			}
			if(ActiveState <= 0)
			{
				if(iconContainer.activeSelf)
				{
					iconContainer.SetActive(false);

					// The effect spawns only when the icon goes from shown to hidden. Because
					// destroyVfx is never reset in this class, it spawns at most once per icon.
					if (destroyVfx == null && LeoObj.cityObj != null)
					{
						SourceIcon SI = billBoard.GetSourceIcon(LeoObj.cityObj.m_sourceId);
						if (SI != null)
						{
							// show destroy animation for magician action
							destroyVfx = SimpleObjectPool.Instance.SpawnObject(EPoolObjectType.VFX_CITY_DESTROY);
							destroyVfx.transform.SetParent(SI.source.transform);
							destroyVfx.transform.localPosition = Vector3.zero;
							destroyVfx.transform.localScale = Vector3.one;

							// set rotation
							destroyVfx.transform.LookAt(GameConstConfig.earthcenter);
							Vector3 vectorSouceToCenter = SI.source.transform.position - GameConstConfig.earthcenter;
							Vector3 axis = Vector3.up;
							Vector3 perp = Vector3.Cross(axis, vectorSouceToCenter);
							Vector3 targetAxis = destroyVfx.transform.up;
							float desiredAngle = Vector3.Angle(perp, targetAxis);
							float sign = (Vector3.Dot(Vector3.Cross(targetAxis, perp), vectorSouceToCenter) < 0) ? 1 : -1;
							destroyVfx.transform.Rotate(Vector3.forward, desiredAngle * sign, Space.Self);
							destroyVfx.SetActive(true);

							var deVFX = destroyVfx.GetComponent<VFXCityDestroy>();
							if (deVFX != null)
							{
								deVFX.Initialize(SI);
							}
							// Matches the spawned effect's play speed to the world's current
							// speed.
							WorldManager.Instance.InitializeObjectPlaySpeed(destroyVfx);
						}
						else
						{
							Debug.LogWarning("Can't find the city icon for city destroy vfx!");
						}
					}
				}
				HidePopup();
				HideLeoHint();
			}
			return (ActiveState > 0);
		}

		protected virtual void ShowLeoHint()
		{
			// Projects both the earth centre and a point on the globe's silhouette into the
			// canvas. The hint is placed at the silhouette point, with its right axis turned
			// toward the earth centre on screen.
			Camera earthCamera = CameraControl.Instance.targetCamera;
			Camera topUICamera = UIManager.Instance.UICamera;

			// neural axis screen position
			Vector3 earthPos = WorldManager.Instance.m_planetEarth.position;
			Vector3 nAxisPos = earthCamera.WorldToScreenPoint(earthPos);
			nAxisPos.z = 0;

			// neural axis UI position
			Vector3 nAxisPosDisplay = Vector3.zero;
			RectTransformUtility.ScreenPointToWorldPointInRectangle(transform.parent.GetComponent<RectTransform>(), nAxisPos, topUICamera, out nAxisPosDisplay);

			// hint point world position
			Vector3 leoPos = this.LeoObj.transform.position;
			Vector3 hintPos = GetHintWorldPos(earthPos, earthCamera.transform.position, leoPos);

			// hint screen position
			Vector3 hintScreenPos = earthCamera.WorldToScreenPoint(hintPos);

			// hint UI position
			Vector3 hintUIPos = Vector3.zero;
			RectTransformUtility.ScreenPointToWorldPointInRectangle(transform.parent.GetComponent<RectTransform>(), hintScreenPos, topUICamera, out hintUIPos);

			// set hint position and angle
			Vector3 maskObjToHintDir = (nAxisPosDisplay - hintUIPos).normalized;
			hintContainer.transform.position = hintUIPos;
			hintContainer.transform.right = maskObjToHintDir;
			// Divides by this transform's scale (0.5 to 1 as set by _RealizeIconPosition), so the
			// hint keeps a constant size while the icon shrinks.
			hintContainer.transform.localScale = new Vector3(1.0f / transform.localScale.x, 1.0f / transform.localScale.y, 1.0f / transform.localScale.z);

			if (!hintContainer.activeSelf)
			{
				hintContainer.SetActive(true);
			}
		}

		protected virtual void HideLeoHint()
		{
			if (hintContainer.activeSelf)
			{
				hintContainer.SetActive(false);
			}
		}

		/// <summary>
		/// Ignored while a sequence is running. Otherwise the camera centres on the character and
		/// keeps its current field of view.
		/// </summary>
		public void OnClickShortcut()
		{
			if (WorldManager.Instance.IsSequenceStart)
				return;
			
			// live camera on leo
			CameraControl.Instance.SetCameraLookEarthPosition(this.LeoObj.transform.position, CameraControl.Instance.targetCamera.fieldOfView);
		}

		// calculate the tangent point in earth axis
		protected Vector3 GetHintWorldPos(Vector3 earthPos, Vector3 cameraPos, Vector3 disaterPos)
		{
			// Find the tangent position of neural axis and spot(from disaster) in screen position
			Vector3 nAxisToCamerDir = earthPos - cameraPos;
			// nAxisToDisasterDir is split into a part along the view axis (vectorAB) and a part
			// perpendicular to it (vectorCB). dirCB therefore gives the on-screen direction from
			// the earth centre toward the character.
			Vector3 nAxisToDisasterDir = disaterPos - earthPos;
			float dotProduct = Vector3.Dot(nAxisToCamerDir, nAxisToDisasterDir);
			float scale = (dotProduct / nAxisToCamerDir.sqrMagnitude);
			Vector3 vectorAB = nAxisToCamerDir * scale;                      // 3D 發射點 到 3D 球地球 距離
			Vector3 vectorCB = nAxisToDisasterDir - vectorAB;               // 3D 球地球 到 災害原點 距離
			Vector3 dirCB = vectorCB.normalized;

			// With radius r and camera distance d, b equals r²d²/(d²−r²), so distance is
			// r·d/√(d²−r²). That is where the camera's tangent line to the sphere crosses the
			// plane through the centre that is perpendicular to the view. Example: d=100 gives
			// a=10000, b≈4058.96·10000/5941.04≈6832, distance≈82.66. The camera must be farther
			// than r, or the square root has no real value.
			float len = 63.71f;
			float sqrLen = len * len;
			float a = nAxisToCamerDir.sqrMagnitude;
			float b = sqrLen * a / (a - sqrLen);
			float distance = Mathf.Sqrt(b);

			// If the character lies exactly on the view axis, dirCB is the zero vector and the
			// hint lands on the earth centre.
			Vector3 hintWorldPos = dirCB * distance + earthPos;
			return hintWorldPos;
		}

		protected virtual void _RealizeBackImage()
		{
			// Active state. On the first active frame LeoActive turns on and the prepare art gets
			// its Hide trigger. On later frames the prepare art is switched off once its fade has
			// brought the CanvasGroup alpha to 0.
			if (LeoObj.ActiveState == 2)
			{
				if (!LeoActive.activeSelf)
				{
					LeoActive.SetActive(true);
					LeoPrepare.GetComponent<Animator>().SetTrigger("Hide");
				}
				else
				{
					if (LeoPrepare.GetComponent<CanvasGroup>().alpha == 0)
					{
						LeoPrepare.SetActive(false);
					}
				}

				// While stationed, only the image for the current action mode is shown: 1 carbon,
				// 2 and 4 awareness, 3 lab, and none for other values. While travelling, these
				// images keep their last state.
				if (! LeoObj.IsTraveling)
				{
					carbonImage.SetActive(false);
					awarenessImage.SetActive(false);
					labImage.SetActive(false);
					switch (WorldManager.Instance.PM_LeoActionMode)
					{
						case 1:
							carbonImage.SetActive(true);
							break;
						case 2:
							awarenessImage.SetActive(true);
							break;
						case 3:
							labImage.SetActive(true);
							break;
						case 4:
							awarenessImage.SetActive(true);
							break;
					}
					WheelObj.SetActive(true);


					// Wheel speed is 3×Influence times the time factor; mode 3 uses a fixed 1.
					// Example: Influence 0.5 and timeFactor 2 give 3.
					float speed = 3.0f * LeoObj.Influence;
					if (WorldManager.Instance.PM_LeoActionMode == 3)
						speed = 1.0f;
					foreach (AnimationState state in WheelAnim)
					{
						state.speed = speed * TimeManager.Instance.timeFactor;
					}

					// The bar fills as the action interval counts down. Example: interval 30 of
					// max 120 gives 0.75.
					leoLeaveProgress.fillAmount = 1.0f - (float)WorldManager.Instance.PM_LeoCurrentActionInterval / (float)WorldManager.Instance.PM_LeoCurrentActionInterval_Max;
				}
				else
				{
					leoLeaveProgress.fillAmount = 0.0f;
					WheelObj.SetActive(false);
				}

				if (LeoObj.currentState == LeoState.DISABLE)
				{
					leoForbit.SetActive(true);
				}
				else
				{
					leoForbit.SetActive(false);
				}
			}
			else if (LeoObj.ActiveState == 1)
			{
				// Preparing state. The bar fills as the disappear wait counts down. The Play
				// trigger fires when the prepare art first appears, and again whenever it has
				// faded to alpha 0.
				leoPrepareProgress.fillAmount = 1.0f - (float)WorldManager.Instance.PM_LeoCurrentDisappearWait / (float)WorldManager.Instance.PM_LeoCurrentDisappearWait_Max;

				LeoActive.SetActive(false);
				if (!LeoPrepare.activeSelf)
				{
					LeoPrepare.SetActive(true);
					LeoPrepare.GetComponent<Animator>().SetTrigger("Play");
				}
				else
				{
					if (LeoPrepare.GetComponent<CanvasGroup>().alpha == 0)
					{
						LeoPrepare.GetComponent<Animator>().SetTrigger("Play");
					}
				}
			}
			else
			{
				LeoActive.SetActive(false);
				LeoPrepare.SetActive(false);
			}
		}

		protected virtual bool _RealizeIconPosition()
		{
			Vector3 tmp;
			// While stationed at a city, the icon follows the city node. cityObj is re-fetched
			// when it is missing or belongs to another source, and the character is snapped onto
			// the city.
			if (!LeoObj.IsTraveling && LeoObj.StaySourceId != -1)
			{
				// 跟著城市走
				if (LeoObj.cityObj == null || LeoObj.cityObj.m_sourceId != LeoObj.StaySourceId)
				{
					LeoObj.cityObj = WorldManager.Instance.GetSourceNode(LeoObj.StaySourceId);
				}

				tmp = LeoObj.cityObj.transform.position - (CameraControl.Instance.EarthCenterPosition - LeoObj.cityObj.transform.position).normalized * ZOffset;

				LeoObj.transform.position = LeoObj.cityObj.transform.position;
			}
			else
			{
				tmp = LeoObj.transform.position - (CameraControl.Instance.EarthCenterPosition - LeoObj.transform.position).normalized * ZOffset;
			}

			Vector2 pos = (Vector2)CameraControl.Instance.targetCamera.WorldToScreenPoint(tmp);
			// The angle is 0 when the character faces the camera directly and 90 when it sits on
			// the visible edge of the sphere.
			Vector3 dir = LeoObj.transform.position - CameraControl.Instance.EarthCenterPosition;
            // 與地心對地球視線兩點形成之夾角
			float angle = Vector3.Angle(CameraControl.Instance.vectorEarthToCamera, dir);

			// Calculate the tangent range.
			float minAngle = 82.0f - ((CameraControl.Instance.targetCamera.fieldOfView - CameraControl.Instance.MinSize) / (CameraControl.Instance.MaxSize - CameraControl.Instance.MinSize)) * localHeightBuff;

			// minAngle above runs from 82 at MinSize to 67 at MaxSize; at the midpoint it is 74.5.
			// The last maskRange degrees before minAngle form a fade band.
			float maskRange = 10.0f;
			// Beyond minAngle, or more than 40 px past the left or right edge, or 60 px below the
			// bottom, both containers are hidden and the caller shows the hint instead.
			if (angle > minAngle || pos.x > Screen.width + 40 || pos.x < -40 || pos.y < -60)
			{
				if (iconContainer.activeSelf)
				{
					iconContainer.SetActive(false);
				}
				if (panelContainer.activeSelf)
				{
					panelContainer.SetActive(false);
				}
				return false;
			}
			// Inside the fade band, alpha equals (minAngle − angle)/maskRange. Example: minAngle
			// 74.5 and angle 70 give 0.45. The popup fades along with the icon only when it is
			// meant to be open.
			if (angle > (minAngle - maskRange))
			{
				if (!iconContainer.activeSelf)
				{
					iconContainer.SetActive(true);
				}
				if (_IsPopupShowing)
				{
					if (!panelContainer.activeSelf)
					{
						panelContainer.SetActive(true);
					}
					panelContainer.GetComponent<CanvasGroup>().alpha = ((minAngle - angle) / maskRange);
				}
                
                iconContainer.GetComponent<CanvasGroup>().alpha = ((minAngle - angle) / maskRange);
			}
			else
			{
				if (!iconContainer.activeSelf)
				{
					iconContainer.SetActive(true);
				}
				if (_IsPopupShowing)
				{
					if (!panelContainer.activeSelf)
					{
						panelContainer.SetActive(true);
					}
					panelContainer.GetComponent<CanvasGroup>().alpha = 1.0f;
				}
				iconContainer.GetComponent<CanvasGroup>().alpha = 1.0f;
			}

			// Scale is 1 at MinSize and 0.5 at MaxSize. The panel gets the inverse scale, so its
			// size stays steady while the icon shrinks.
			float scale = -(CameraControl.Instance.targetCamera.fieldOfView - CameraControl.Instance.MinSize) / (CameraControl.Instance.MaxSize - CameraControl.Instance.MinSize) / 2f + 1;
			if (_IsPopupShowing)
			{
				panelContainer.transform.localScale = new Vector3(1/scale, 1/scale, 1);
			}
			transform.localScale = new Vector3(scale, scale, 1);

			// When stationed, the icon sits above the city's billboard icon. The lift depends on
			// the city's initial health tier (60, 69 or 82), or is 156 when the city's action
			// buttons are shown. The lift is multiplied by scale, so 69 at scale 0.75 becomes
			// 51.75.
			float buff = 0.0f;
			if (!LeoObj.IsTraveling && LeoObj.StaySourceId != -1)
			{
				Vector3 icon_pos;
				SourceIcon sourceIcon = billBoard.GetSourceIcon(LeoObj.cityObj.m_sourceId);
				icon_pos = sourceIcon.transform.localPosition;
				if (LeoObj.cityObj.CityInitHealthPoint <= WorldManager.Instance.CityState1)
				{
					buff = panelHeightBuff;
				}
				else if (LeoObj.cityObj.CityInitHealthPoint <= WorldManager.Instance.CityState2)
				{
					buff = 69.0f;
				}
				else
				{
					buff = 82.0f;
				}
				if (sourceIcon.buttonContainer2.activeSelf)
				{
					// 有可行動按鈕
					buff = 156.0f;
				}

				icon_pos.y += buff * scale;
				if (transform.localPosition != icon_pos)
				{
					transform.localPosition = icon_pos;
				}
			}
			else
			{
				Vector3 worldPos;
				// When travelling, the projected screen point is converted into a world point on
				// the parent canvas plane.
				RectTransformUtility.ScreenPointToWorldPointInRectangle(transform.parent.GetComponent<RectTransform>(), pos, UIManager.Instance.UICamera, out worldPos);
				if (transform.position != worldPos)
				{
					transform.position = worldPos;
				}
			}
			return true;
		}

		private void ShowPopup()
		{
			// Opens the shared description popup and closes the HUD's own description panel.
			UIManager.Instance.ShowPanel(UIPanelType.PopUp_Description, false, false);
			Panel_InGameHUD panel = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
			if (panel != null)
			{
				panel.DeactiveDescriptionPanel();
			}

			// Check to see if icon should show popup on right side
			Vector3 position = panelContent.transform.localPosition;
			// Icons above y=20 open the panel at downY, others at upY. Icons on the right half
			// open at leftX, others at rightX.
			if (transform.localPosition.y > 20.0f)
			{
				position.y = downY;
			}
			else
			{
				position.y = upY;
			}

			if (transform.localPosition.x > 0)
			{
				position.x = leftX;
			}
			else
			{
				position.x = rightX;
			}
			panelContent.transform.localPosition = position;


			// Realize LEO information
			_UpdatePopupPanel();

			// The flag is set after the text is filled, so the next UpdateIcon keeps the panel
			// refreshed and faded with the icon.
			_IsPopupShowing = true;
			if (!panelContainer.activeSelf)
			{
				panelContainer.SetActive(true);
			}

			StartCoroutine(SetLayout());
		}

		protected System.Collections.IEnumerator SetLayout()
		{
			// Waits one frame after the text was assigned before reading element sizes.
			yield return null;

			// calculate height
			float totalHeight = panelTitle.GetComponent<RectTransform>().sizeDelta.y + panelText.GetComponent<RectTransform>().sizeDelta.y + panelImage.GetComponent<RectTransform>().sizeDelta.y;
			if (panelBarObj.activeSelf)
			{
				totalHeight += panelBarObj.GetComponent<RectTransform>().sizeDelta.y;
			}
			// The content height is title + text + image (+ bar when shown) + 60. Example:
			// 40+80+100+20+60=300.
			totalHeight += panelHeightBuff;

			Vector2 newSize = panelContent.GetComponent<RectTransform>().sizeDelta;
			panelContent.GetComponent<RectTransform>().sizeDelta = new Vector2(newSize.x, totalHeight);

			//set position
			Vector2 pos;
			// Stacks the image 15 units below the bottom of the text, and the bar 15 units below
			// the image.
			pos = panelImage.transform.localPosition;
			pos.y = panelText.transform.localPosition.y - panelText.GetComponent<RectTransform>().sizeDelta.y - localHeightBuff;
			panelImage.transform.localPosition = pos;

			pos = panelBarObj.transform.localPosition;
			pos.y = panelImage.transform.localPosition.y - panelImage.GetComponent<RectTransform>().sizeDelta.y - localHeightBuff;
			panelBarObj.transform.localPosition = pos;
		}

		public void HidePopup()
		{
			_IsPopupShowing = false;
			if (panelContainer.activeSelf)
			{
				panelContainer.SetActive(false);
			}
		}

		/// <summary>
		/// Toggles the popup; HidePopup only clears the flag and the container.
		/// </summary>
		public void OnClick()
		{
			if (_IsPopupShowing)
			{
				HidePopup();
			}
			else
			{
				ShowPopup();
			}
		}

		protected virtual void _UpdatePopupPanel()
		{
			// When active, the bar shows Influence and the text shows the action interval, with
			// mode 3 hiding the bar; modes outside 1 to 4 leave the previous text. In any other
			// state, the prepare text shows the disappear wait.
			if (LeoObj.ActiveState == 2)
			{
				panelBarProgress.fillAmount = LeoObj.Influence;

				switch (WorldManager.Instance.PM_LeoActionMode)
				{
					case 1:
					{
						panelBarObj.SetActive(true);
						panelText.text = string.Format(LocalizationManager.Instance.GetText("LOC_UI_LeoPanel_Reduce_Carbon"), WorldManager.Instance.PM_LeoCurrentActionInterval.ToString());
						break;
					}
					case 2:
					{
						panelBarObj.SetActive(true);
						panelText.text = string.Format(LocalizationManager.Instance.GetText("LOC_UI_LeoPanel_Increase_Awareness"), WorldManager.Instance.PM_LeoCurrentActionInterval.ToString());
						break;
					}
					case 3:
					{
						panelBarObj.SetActive(false);
						panelText.text = string.Format(LocalizationManager.Instance.GetText("LOC_UI_LeoPanel_Build_Lab"), WorldManager.Instance.PM_LeoCurrentActionInterval.ToString());
						break;
					}
					case 4:
					{
						panelBarObj.SetActive(true);
						panelText.text = string.Format(LocalizationManager.Instance.GetText("LOC_UI_LeoPanel_Increase_Awareness"), WorldManager.Instance.PM_LeoCurrentActionInterval.ToString());
						break;
					}
				}
			}
			else
			{
				panelText.text = string.Format(LocalizationManager.Instance.GetText("LOC_UI_LeoPanel_Prepare"), WorldManager.Instance.PM_LeoCurrentDisappearWait.ToString());
				panelBarObj.SetActive(false);
			}
		}

		/// <summary>
		/// Mirrors Initialize. After this call, LeoObj is null and the icon should not be updated.
		/// </summary>
		public virtual void OnDestroyIcon()
		{
			LeoObj = null;

			EventManager.Instance.OnClickEarth -= OnClickEarth;
			EventManager.Instance.OnClickScreen -= OnClickScreen;
		}
	}
}
