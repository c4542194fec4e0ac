/*
 * Runs the tutorial version of the world: only regions in unlockRegions count toward world health
 * or show source icons, and clicks on locked regions stop after the click event is sent. Until a
 * start region is chosen, clicking an unlocked region builds localized capital, specialty, rate
 * and first-skill text and shows it in the HUD and the start-region panel at the point the mouse
 * ray hits. Initialize must run before Reset, because it creates the lock-object dictionary that
 * Reset clears. PopupBubbleOnPhaseChange sends one bubble token to a fixed list of source nodes,
 * but only during the phase it is given.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Script.Data;
using Assets.Script.Common;
using Assets.Script.Localization;
using Assets.Script.UI;

namespace Assets.Script.Manager
{
    public class WorldManager_Tutorial : WorldManager
    {
        public GameObject lockAnimPrefab;
        /// <summary>
        /// Lock objects keyed by region id; it stays null until Initialize and is emptied by Reset
        /// and, one entry at a time, by _OnAutoDestroyLockObj.
        /// </summary>
        public Dictionary<int, GameObject> lockObjectDictionary;
        
        /// <summary>
        /// Ids passed to GetSourceNode by PopupBubbleOnPhaseChange; each of those nodes gets
        /// phaseChangeBubbleToken.
        /// </summary>
        public List<int> phaseChangeBubbleCityList;
        public int phaseChangeBubbleToken;
        /// <summary>
        /// Reads return the backing field and writes are dropped, so assigning this property never
        /// changes the growth count here.
        /// </summary>
        public override int PopulationGrowthTimes
        {
            get
            {
                return _PopulationGrowthTimes;
            }
            set
            {
                // doing noting
            }
        }

        public override void Initialize()
        {
            // Created before base.Initialize runs; Reset calls Clear on it, so Reset before
            // Initialize would hit a null dictionary.
            lockObjectDictionary = new Dictionary<int, GameObject>();

            base.Initialize();
        }

        public override void Reset()
        {
            lockObjectDictionary.Clear();

            base.Reset();
        }

        /// <summary>
        /// Each region's health is cast to int before it is added, so fractions are dropped per
        /// region: 10.7 and 5.6 give 10 + 5 = 15, not 16.
        /// </summary>
        public override int GetWorldHealthPoint()
        {
            int healthPoint = 0;
            foreach(Region r in m_regionDictionary.Values)
            {
                if(unlockRegions.Contains(r.regionId))
                {
                    healthPoint += (int)r.RegionHealthPoint;
                }
            }
            return healthPoint;
        }

        public override bool IsMedialSkillUnlockAtBegin()
        {
            return false;
        }

        /// <summary>
        /// Returns false only when the source node's region is not in unlockRegions.
        /// </summary>
        public override bool ShouldDisplaySourceIcon(int sourceId)
        {
            bool shouldDisplay = true;

            int regionId = GetSourceNode(sourceId).GetBelongRegionId();
            if (!unlockRegions.Contains(regionId))
            {
                shouldDisplay = false;
            }

            return shouldDisplay;
        }

        /// <summary>
        /// Index -1 clears the selection. The start-region preview is handled first, and the
        /// boundary effects and HUD refresh run only when the index differs from the stored
        /// selection.
        /// </summary>
        public override void SetCurrentSelectRegion(int index)
        {
            // trigger startregion add event
            EventManager.Instance.DispatchEvent(new ClickOnWorldEventArgs(index));

            RaycastHit hit;
            Ray ray = Assets.Script.Cameras.CameraControl.Instance.targetCamera.ScreenPointToRay(Input.mousePosition);
            // A mask holding only the MapRegion layer, so the raycast below ignores every other
            // collider.
            LayerMask raycastMask = 1 << LayerMask.NameToLayer("MapRegion");

            // This return comes after the click event has already been sent. Index -1 and a null
            // unlockRegions always pass this check.
            if (index != -1 && unlockRegions !=null && !unlockRegions.Contains(index))
            {
                return;
            }

            // The preview panels are used only while no start region has been chosen; after that,
            // only the selection and HUD steps below run.
            if (!StartRegionChoosed)
            {
                if (index != -1)
                {
                    // Plain concatenation after "00", so index 3 gives "LOC_Region_Capital_003"
                    // and index 12 gives "LOC_Region_Capital_0012".
                    string locKeyName = "LOC_Region_Capital_00" + index;
                    string locKeySpecialty = "LOC_UI_Region_FirstHint_00" + index;
                    string locKeyConfrimButton = "LOC_Tutorial_ConfirmButton_StartRegion";
                    string capitalName = LocalizationManager.Instance.GetText(locKeyName);
                    string specialty = LocalizationManager.Instance.GetText(locKeySpecialty);
                    string confirmName = LocalizationManager.Instance.GetText(locKeyConfrimButton);

                    // Here the index is padded to two digits instead, so index 3 gives the suffix
                    // "_03" and 12 gives "_12".
                    string locCoinAndCarbonBase = LocalizationManager.Instance.GetText("LOC_UI_Currency_Retrieving_Speed_Title") + LocalizationManager.Instance.GetText("LOC_UI_Currency_Retrieving_Speed_" + index.ToString("D2"));
                    string locCarbonCap = LocalizationManager.Instance.GetText("LOC_UI_Carbon_Emission_Limitation_Title") + LocalizationManager.Instance.GetText("LOC_UI_Carbon_Emission_Limitation_" + index.ToString("D2"));
                    string specialtyAndLimit = locCoinAndCarbonBase + "\n" + locCarbonCap;

                    Region r = m_regionDictionary[index];
                    float carbonPercentDefault = 0.0f;
                    float awarenessPercentDefault = 0.0f;
                    float profitPercentDefault = 0.0f;

                    // Fills the three defaults shown in the preview; they stay 0 if the call does
                    // not set them.
                    r.GetFirstSkillPercentage(ref carbonPercentDefault, ref awarenessPercentDefault, ref profitPercentDefault);

                    Assets.Script.Plugin.Models.RegionTableStatic data = Assets.Script.Plugin.Utilities.Singleton<Assets.Script.Plugin.StaticSync.StaticDataManager>.Instance.Get<Assets.Script.Plugin.Models.RegionTableStatic>(index);
                    string loc_Carbon = LocalizationManager.Instance.GetText(data.LocCarbonoverview);
                    string loc_Awareness = LocalizationManager.Instance.GetText(data.LocAwarenessoverview);
                    string loc_Coin = LocalizationManager.Instance.GetText(data.LocProfitoverview);

                    // The panels open only if the mouse ray hits a MapRegion collider. On a miss
                    // they stay as they were, but the selection below still changes.
                    if (Physics.Raycast(ray, out hit, Mathf.Infinity, raycastMask))
                    {
                        Panel_InGameHUD panel = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
                        panel.startRegionObj.gameObject.SetActive(true);
                        panel.SetStartRegionInfo(hit.point, capitalName, specialty, loc_Carbon, loc_Awareness, loc_Coin,
                            carbonPercentDefault, awarenessPercentDefault, profitPercentDefault, specialtyAndLimit, confirmName);
                        Panel_StartRegionButton panelRegion = UIManager.Instance.ShowPanel(UIPanelType.Start_Region, true, false) as Panel_StartRegionButton;
                        panelRegion.SetPosition(hit.point);

                        _ShowFogForStartRegion(index);
                    }
                }
                else
                {
                    // Clearing the selection hides the HUD preview, the start-region panel and the
                    // fog mask.
                    Panel_InGameHUD panel = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
                    if (panel != null)
                    {
                        panel.startRegionObj.gameObject.SetActive(false);
                    }
                    UIManager.Instance.ShowPanel(UIPanelType.Start_Region, false, false);

                    _ShowHideFogMask(false);
                }
            }
			
            // Clicking the selected region again skips the boundary effects and the HUD refresh.
            if (_currentSelectRegion == index)
            {
                return;
            }

            _UpdateBoundaryVisualEffects(index);

            _currentSelectRegion = index;

            if ((UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD) != null)
            {
                (UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD).DisplayRegionInform(index);
            }
        }

        void _OnAutoDestroyLockObj(int regionId)
        {
            // Ids with no entry are ignored.
            if (lockObjectDictionary.ContainsKey(regionId))
                lockObjectDictionary.Remove(regionId);
        }


        /// <summary>
        /// Empty in the tutorial, so picking the first skill grants no coins here.
        /// </summary>
        public override void DealWithCoinForFirstSkill(int regionId)
        {
        }

        public override void ManuallyCreateBubble(int cityId, int token)
        {
            base.ManuallyCreateBubble(cityId, token);
        }

        public void PopupBubbleOnPhaseChange(GamePhase targetPhase)
        {
            // Nothing happens outside the target phase. Inside it, every listed node gets the same
            // phaseChangeBubbleToken.
            if (CurrentGamePhase == targetPhase)
            {
                for (int i = 0; i < phaseChangeBubbleCityList.Count; i++)
                {
                    int cityToken = phaseChangeBubbleCityList[i];
                    SourceNode source = GetSourceNode(cityToken);
                    source.CO2EffectBehaviour.OnUpdateBubbleCloud(phaseChangeBubbleToken);
                }
            }
        }
    }
}
