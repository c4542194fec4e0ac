/*
 * Extends the billboard panel with a follower icon for every city, built alongside the city icons
 * and kept in step through the base class's virtual hooks. OnShowPanel repeats the base setup step
 * by step. On the first build it reads follower strengths and prices from one GlobalTableStatic
 * row, and it links each follower to its city icon and source node. Each overridden hook calls the
 * base version first and then does the same work for the followers: per-frame update and
 * reparenting, interactivity, destroy, popup closing and game-end hiding.
 */
using UnityEngine;
using Assets.Script.Manager;
using Assets.Script.UI;
using Assets.Script.Data;
using System.Collections.Generic;
using Assets.Script.Cameras;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.Utilities;


namespace Assets.Script.UI
{
    /// <summary>
    /// This is exclusively for Campaign Mode. It is a specialized case of Billboard for scenario 4 where Leo has follower icons.
    /// This class inherits certain functions from Panel_SourceBillboard.
    /// </summary>
    public class Panel_SourceBillboard_Scenario4 : Panel_SourceBillboard
    {
        public LeoFollowerIcon LeoFollowerIconPrefab;
        /// <summary>
        /// Follower icons keyed by m_sourceId, one per city, filled only in the build branch of
        /// OnShowPanel.
        /// </summary>
        protected Dictionary<int, LeoFollowerIcon> _LeoFollowerDictionary = new Dictionary<int, LeoFollowerIcon>();

        /// <summary>
        /// Follows the same steps as the base version without calling it, so any change to the base
        /// setup must be copied here.
        /// </summary>
        public override void OnShowPanel()
        {
            this.GetComponent<Canvas>().worldCamera = CameraControl.Instance.earthUICamera;

            // The row is read from WorldManager.GlobalTableReadLine on every show, but its values
            // are used only when the icons are built.
            GlobalTableStatic globalTableRow = StaticDataManager.GetInstance().Get<GlobalTableStatic>(WorldManager.Instance.GlobalTableReadLine);

            switch (this.GetTimeType())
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
                default:
                    break;
            }

            if (leoIcons.Count == 0)
            {
                for (int position = 0; position < CharacterManager.Instance.LeoList.Count; position++)
                {
                    LeoIcon icon = GameObject.Instantiate(LeoIconPrefab) as LeoIcon;
                    icon.transform.SetParent(LeoContainer.transform);
                    icon.LeoObj = CharacterManager.Instance.LeoList[position];
                    icon.billBoard = this;
                    icon.Initialize();
                    leoIcons.Add(icon);
                }
            }

            // Followers are created only inside this branch, one per source node, so they exist
            // only when the city icons are built here.
            if (null == _SourceIconDictionary || _SourceIconDictionary.Count == 0)
            {
                _SourceIconDictionary.Clear();
                _governmentIconDic.Clear();
                _requirementIconDic.Clear();
                foreach (Region region in WorldManager.Instance.GetRegionDictionary().Values)
                {
                    GovernmentIcon governmentIcon = GameObject.Instantiate(GovernmentIconPrefab) as GovernmentIcon;
                    governmentIcon.transform.SetParent(RegionContainer.transform);
                    governmentIcon.regionId = region.regionId;
                    governmentIcon.regionObj = null;
                    governmentIcon.Initialize();
                    governmentIcon.gameObject.name = "Government_" + governmentIcon.regionId + "_Icon";
                    _governmentIconDic.Add(region.regionId, governmentIcon);

                    RequirementIcon requirementIcon = GameObject.Instantiate(RequirementIconPrefab) as RequirementIcon;
                    requirementIcon.regionId = region.regionId;
                    requirementIcon.transform.SetParent(RegionContainer.transform);
                    requirementIcon.regionObj = null;
                    requirementIcon.Initialize();
                    requirementIcon.gameObject.name = "Requirement_" + requirementIcon.regionId + "_Icon";
                    _requirementIconDic.Add(region.regionId, requirementIcon);

                    foreach (SourceNode sourceNode in region.sourceNodeDictionary.Values)
                    {
                        SourceIcon icon = GameObject.Instantiate(SourceIconPrefab) as SourceIcon;
                        icon.transform.SetParent(this.SourceContainer.transform);
                        icon.SourceObj = sourceNode.gameObject;
                        icon.gameObject.name = "City_" + sourceNode.m_sourceId + "_Icon";
                        _SourceIconDictionary.Add(sourceNode.m_sourceId, icon);

                        // Each follower starts under LeoContainer, and _UpdateWorldRequirementIcon
                        // moves it to ButtonContainer while its panel is open.
                        LeoFollowerIcon followerIcon = GameObject.Instantiate(LeoFollowerIconPrefab) as LeoFollowerIcon;
                        followerIcon.transform.SetParent(LeoContainer.transform);
                        followerIcon.cityIcon = icon;
                        followerIcon.cityObj = sourceNode;
                        // Strength values go into the fields ending in Wait and prices into the
                        // Price fields, one pair per follower kind. Every city gets the same
                        // values from the row.
                        followerIcon.specialFollowerWait = globalTableRow.SpecialFollowerStrength;
                        followerIcon.ccsFollowerWait = globalTableRow.CCSFollowerStrength;
                        followerIcon.awarenessFollowerWait = globalTableRow.AwarenessFollowerStrength;
                        followerIcon.carbonFollowerWait = globalTableRow.CarbonFollowerStrength;
                        followerIcon.CarbonFollowerPrice = globalTableRow.CarbonFollowerPrice;
                        followerIcon.AwarenessFollowerPrice = globalTableRow.AwarenessFollowerPrice;
                        followerIcon.CCSFollowerPrice = globalTableRow.CCSFollowerPrice;
                        followerIcon.SpecialFollowerPrice = globalTableRow.SpecialFollowerPrice;
                        followerIcon.gameObject.name = "City_" + sourceNode.m_sourceId + "_Follower_Icon";
                        // The popup's parts sit inside its container as the prefab holds them, so its bribe
                        // button shows, and takes a tap, only while the popup is open.
                        followerIcon.panelContent.transform.SetParent(followerIcon.panelContainer.transform, false);
                        // Passing false keeps each part's local position, rotation and scale
                        // within its new parent instead of keeping its world placement.
                        foreach (Component part in new Component[] { followerIcon.panelTitle.transform, followerIcon.panelText, followerIcon.panelImage.transform, followerIcon.panelButton.transform })
                            part.transform.SetParent(followerIcon.panelContent.transform, false);
                        // After these moves, titleText sits under panelTitle and BrideButton under
                        // panelButton. BrideText and CostObj sit under BrideButton, with CostText
                        // under CostObj. All of this is done before Initialize runs.
                        followerIcon.titleText.transform.SetParent(followerIcon.panelTitle.transform, false);
                        followerIcon.BrideButton.transform.SetParent(followerIcon.panelButton.transform, false);
                        followerIcon.BrideText.transform.SetParent(followerIcon.BrideButton.transform, false);
                        followerIcon.CostObj.transform.SetParent(followerIcon.BrideButton.transform, false);
                        followerIcon.CostText.transform.SetParent(followerIcon.CostObj.transform, false);
                        followerIcon.Initialize();
                        // Tapping the icon calls OnClick and tapping BrideButton calls
                        // OnClickBride. Both listeners are added once, at creation.
                        followerIcon.iconContainer.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(followerIcon.OnClick);
                        followerIcon.BrideButton.onClick.AddListener(followerIcon.OnClickBride);
                        _LeoFollowerDictionary.Add(sourceNode.m_sourceId, followerIcon);

                        // The city sprite is handled as in the base build, except that no listener
                        // is attached to buttonContainer2 here.
                        icon.SourceSprite.transform.SetParent(icon.SourceObj.transform);
                        icon.SourceSprite.transform.localPosition = new Vector3(0f, icon.ZOffset, 0f);
                        icon.SourceSprite.transform.LookAt(CameraControl.Instance.EarthCenterPosition);
                        icon.Initialize();
                    }
                }
            }
            else
            {
                // On later shows only city icons are re-initialized; followers keep their state.
                foreach (var source in _SourceIconDictionary)
                {
                    source.Value.Initialize();
                }
            }

            foreach (var source in _SourceIconDictionary.Values)
            {
                bool display = WorldManager.Instance.ShouldDisplaySourceIcon(source.source.m_sourceId);
                source.OnShowHideSourceIconCanvas(display);
            }

            if (null == harborIcons || harborIcons.Count == 0)
            {
                harborIcons = new Dictionary<int, HarborIcon>();
                foreach (HarborData data in WorldManager.Instance.harborDatas.Values)
                {
                    HarborIcon icon = GameObject.Instantiate(HarborIconPrefab) as HarborIcon;
                    icon.transform.SetParent(HaborContainer.transform);
                    icon.Initialize(data.Id,data.HarborObj);
                    harborIcons.Add(data.Id, icon);
                }
            }

            _IsIconHide = false;
        }

        /// <summary>
        /// Runs each frame from the base Update, after the government and requirement icons. Each
        /// follower refreshes, then sits under ButtonContainer while its panel is open and under
        /// LeoContainer otherwise.
        /// </summary>
        protected override void _UpdateWorldRequirementIcon()
        {
            base._UpdateWorldRequirementIcon();

            foreach (LeoFollowerIcon icon in _LeoFollowerDictionary.Values)
            {
                icon.UpdateLeoIcon();

                if (icon.gameObject.activeSelf && icon.panelContainer.activeSelf)//when name panel active
                {
                    if (icon.transform.parent != ButtonContainer.transform)
                        icon.transform.SetParent(ButtonContainer.transform);
                    continue;
                }

                if (icon.transform.parent != LeoContainer.transform)
                    icon.transform.SetParent(LeoContainer.transform);
            }


        }

        /// <summary>
        /// Followers take the same interactable value, so OnDisasterSelect locks them and
        /// OnDisasterUnselect unlocks them.
        /// </summary>
        protected override void _SetWorldRequiremtnIcon(bool value)
        {
            base._SetWorldRequiremtnIcon(value);
            foreach (LeoFollowerIcon icon in _LeoFollowerDictionary.Values)
            {
                icon.GetComponent<CanvasGroup>().interactable = value;
            }
        }

        /// <summary>
        /// Followers get OnDestroyIcon after the region icons, and their dictionary keeps its
        /// entries like those do.
        /// </summary>
        protected override void _DestroyWorldRequirementIcon()
        {
            base._DestroyWorldRequirementIcon();
            foreach (LeoFollowerIcon icon in _LeoFollowerDictionary.Values)
            {
                icon.OnDestroyIcon();
            }
        }

        /// <summary>
        /// Follower popups close together with the Leo and region popups.
        /// </summary>
        public override void HideBillboardPopupPanels()
        {
            base.HideBillboardPopupPanels();
            foreach(LeoFollowerIcon icon in _LeoFollowerDictionary.Values)
            {
                icon.HidePopup();
            }
        }

        /// <summary>
        /// Followers are deactivated at game end along with the Leo and region icons.
        /// </summary>
        public override void HideIconsForGameEnd()
        {
            base.HideIconsForGameEnd();

            foreach (LeoFollowerIcon icon in _LeoFollowerDictionary.Values)
            {
                icon.gameObject.SetActive(false);
            }
        }
    }
}
