/*
 * Changes the icon for a scenario where the world manager is WorldManager_Scenario4. Action modes
 * 1 to 4 show one follower icon each; modes 5 and 6 show a help or against marker and post a
 * regional top-news entry when that marker first appears. The popup text is replaced with recruit,
 * help or block messages, and the progress bar is always hidden. Position, hint and popup layout
 * are inherited unchanged.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Script.Data;
using Assets.Script.Manager;

namespace Assets.Script.UI
{
	/// <summary>
	/// LEO icon appear in LEO default position and 
	/// follow LEO to travel around the Earth
	/// when hover LEO icon, show information about LEO current state.
	/// </summary>
	public class LeoIcon_Scenario4 : LeoIcon
	{
	#region -- follower icon --
        /// <summary>
        /// The four follower objects belong to modes 1 to 4; HelpObj and AgainstObj belong to modes
        /// 5 and 6.
        /// </summary>
        public GameObject CarbonFollower;
        public GameObject CCSFollower;
        public GameObject SpecialFollower;
        public GameObject AwarenessFollower;
        public GameObject HelpObj;
        public GameObject AgainstObj;

		#endregion

#region -- Update UI --
		protected override void _RealizeBackImage()
		{
			// The cast throws if the world manager is not the Scenario4 type.
			WorldManager_Scenario4 worldManager_c4 = (WorldManager_Scenario4)WorldManager.Instance;
			// When stationed at a city listed in PM_LeoFollower_RecordList, the icon moves to (66,
			// 36); otherwise it returns to the origin.
			if(worldManager_c4.PM_LeoFollower_RecordList.Contains(LeoObj.StaySourceId) && !LeoObj.IsTraveling)
			{                
                iconContainer.transform.localPosition = new Vector3(66f,36,0);      
			}
			else
			{
				iconContainer.transform.localPosition = new Vector3(0,0,0);
			}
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

				if (! LeoObj.IsTraveling)
				{
					CarbonFollower.SetActive(false);
					AwarenessFollower.SetActive(false);
					CCSFollower.SetActive(false);
					SpecialFollower.SetActive(false);

					// The wheel is turned on every stationed frame, and modes 5 and 6 switch it
					// back off.
					if (WheelObj.activeSelf == false)
						WheelObj.SetActive(true);
                
					switch (WorldManager.Instance.PM_LeoActionMode)
					{
						case 1:
							CarbonFollower.SetActive(true);

							HelpObj.SetActive(false);
							AgainstObj.SetActive(false);
							break;
						case 2:
							AwarenessFollower.SetActive(true);

							HelpObj.SetActive(false);
							AgainstObj.SetActive(false);
							break;
						case 3:
							CCSFollower.SetActive(true);

							HelpObj.SetActive(false);
							AgainstObj.SetActive(false);
							break;
						case 4:
							SpecialFollower.SetActive(true);

							HelpObj.SetActive(false);
							AgainstObj.SetActive(false);
							break;
						case 5:
							WheelObj.SetActive(false);
							// News is posted only on the frame HelpObj goes from off to on.
							// Leaving the mode, or travelling, switches the marker off, which
							// allows a new post next time.
							if(HelpObj.activeSelf == false)
							{
								AddLeoDoFollowerToTopNews(true);
								HelpObj.SetActive(true);
							}
							AgainstObj.SetActive(false);
							break;
						case 6:
							WheelObj.SetActive(false);
							if(AgainstObj.activeSelf == false)
							{
								AddLeoDoFollowerToTopNews(false);
								AgainstObj.SetActive(true);
							}
							HelpObj.SetActive(false);
							break;
					}

					// The wheel speed ignores Influence and only follows the time factor.
					float speed = 1.0f;
					foreach (AnimationState state in WheelAnim)
					{
						state.speed = speed * TimeManager.Instance.timeFactor;
					}

					leoLeaveProgress.fillAmount = 1.0f - (float)WorldManager.Instance.PM_LeoCurrentActionInterval / (float)WorldManager.Instance.PM_LeoCurrentActionInterval_Max;
				}
				else
				{
					leoLeaveProgress.fillAmount = 0.0f;
					WheelObj.SetActive(false);
					AgainstObj.SetActive(false);
					HelpObj.SetActive(false);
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
#endregion

		/// <summary>
		/// Uses the last region whose nodes contain StaySourceId, and region 0 if none matches. The
		/// city key is built from the id, so id 12 gives "LOC_City_12". A good result posts type A
		/// as HELP_FOLLOWER; otherwise it posts type D as BLOCK_FOLLOWER, stamped with the game
		/// time.
		/// </summary>
		private void AddLeoDoFollowerToTopNews(bool good)
		{
			int regionId = 0;
			foreach (Region region in WorldManager.Instance.GetRegionDictionary().Values)
			{
				if (region.sourceNodeDictionary.ContainsKey(LeoObj.StaySourceId))
				{
					regionId = region.regionId;
				}
			}
			string cityLocStr = "LOC_City_" + LeoObj.StaySourceId.ToString();
			List<string> LocStrList = new List<string>();
			LocStrList.Add(cityLocStr);

			if (good == true)
			{
				WorldManager.Instance.AddToTopNewsList(regionId, LocStrList, ENewsType.A, ENamePosition.BEHIND, ELocType.HELP_FOLLOWER, ENewsArea.REGION, TimeManager.Instance.GameTime);
			}
			else
			{
				WorldManager.Instance.AddToTopNewsList(regionId, LocStrList, ENewsType.D, ENamePosition.BEHIND, ELocType.BLOCK_FOLLOWER, ENewsArea.REGION, TimeManager.Instance.GameTime);
			}
		}

		protected override void _UpdatePopupPanel()
		{
			if (LeoObj.ActiveState == 2)
			{
				// The fill is still set even though every mode below hides the bar.
				panelBarProgress.fillAmount = LeoObj.Influence;

				switch (WorldManager.Instance.PM_LeoActionMode)
				{
					case 1:
					{
							panelBarObj.SetActive(false);
							panelText.text = string.Format(Localization.LocalizationManager.Instance.GetText("LOC_Leo_ActionMode_RecruitFollower_Carbon"), WorldManager.Instance.PM_LeoCurrentActionInterval.ToString());
							break;
					}
					case 2:
					{
							panelBarObj.SetActive(false);
							panelText.text = string.Format(Localization.LocalizationManager.Instance.GetText("LOC_Leo_ActionMode_RecruitFollower_Awareness"), WorldManager.Instance.PM_LeoCurrentActionInterval.ToString());
						break;
					}
					case 3:
					{
							panelBarObj.SetActive(false);
							panelText.text = string.Format(Localization.LocalizationManager.Instance.GetText("LOC_Leo_ActionMode_RecruitFollower_CCS"), WorldManager.Instance.PM_LeoCurrentActionInterval.ToString());
						break;
					}
					case 4:
					{
							panelBarObj.SetActive(false);
							panelText.text = string.Format(Localization.LocalizationManager.Instance.GetText("LOC_Leo_ActionMode_RecruitFollower_Special"), WorldManager.Instance.PM_LeoCurrentActionInterval.ToString());
							break;
					}
					case 5:
					{
							panelBarObj.SetActive(false);
							panelText.text = string.Format(Localization.LocalizationManager.Instance.GetText("LOC_Leo_ActionMode_HelpFollower"), WorldManager.Instance.PM_LeoCurrentActionInterval.ToString());
							break;
					}
					case 6:
					{
							panelBarObj.SetActive(false);
							panelText.text = string.Format(Localization.LocalizationManager.Instance.GetText("LOC_Leo_ActionMode_BlockFollower"), WorldManager.Instance.PM_LeoCurrentActionInterval.ToString());
						break;
					}
				}
			}
			else
			{
				panelText.text = string.Format(Localization.LocalizationManager.Instance.GetText("LOC_UI_LeoPanel_Prepare"), WorldManager.Instance.PM_LeoCurrentDisappearWait.ToString());
				panelBarObj.SetActive(false);
			}
		}
	}
}
