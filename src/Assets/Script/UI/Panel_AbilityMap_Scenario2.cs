/*
 * Ability map panel for scenario 2, where the player learns or undoes abilities and sees their
 * effect on three stat bars. A click on the active button toggles the selected ability between
 * learnt and unlearnt. It then refreshes the display and rebuilds the button state.
 * _UpdateActiveButton reads the selected icon, the ability manager and the world manager to fill
 * the current bars and the preview bars. It then picks one of several mutually exclusive warning
 * states. The bar code casts AbilityManager.Instance to AbilityManager_Scenario2, so it relies on
 * that manager type being active.
 */
using DataTrack;
using Plugin.ContractModels;
using System;
using System.Collections.Generic;
using Assets.Script.EventSystem;
using Assets.Script.Plugin.StaticSync;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using Assets.Script.Manager;
using Assets.Script.Common.Logging;
using Assets.Script.Scenario;
using Assets.Script.Localization;
using Assets.Script.MessageSystem;
using Assets.Script.PlayLog;
using Assets.Script.Plugin.Models;
using Assets.Script.Skill;
using Assets.Script.Data;

namespace Assets.Script.UI
{
    public class Panel_AbilityMap_Scenario2 : Panel_AbilityMap
    {
        public Panel_AbilityMap_Scenario2()
            : base()
        {

        }
        /// <summary>
        /// Makes sure every ability id in initUnlockAbilityList is learnt, generating only those
        /// not yet learnt so repeated calls add nothing. It passes false as the second
        /// GenerateAbility argument, where the button click passes true. It then refreshes the
        /// icons and the button once at the end, not per ability.
        /// </summary>
        protected override void _InitDefaultUnlockAbility()
        {
            for (int i = 0; i < initUnlockAbilityList.Count; i++)
            {
                int initUnlockAbilityId = initUnlockAbilityList[i];
                LearntAbility ability = AbilityManager.Instance.AbilityDictionary[initUnlockAbilityId];

                if (!_HasLearnt(initUnlockAbilityId))
                {
                    AbilityManager.Instance.GenerateAbility(initUnlockAbilityId, false);
                }
            }
            _RefreshAllDisplay();
            _UpdateActiveButton();
        }

        /// <summary>
        /// Toggles the selected ability: learns it if unlearnt, otherwise degenerates it. The click
        /// sound plays even when an animation is running, but the toggle is skipped in that case,
        /// so clicks during an animation have no effect on state.
        /// </summary>
        public override void OnClickActiveButton()
        {
            SoundManager.PlaySFX("ui_ingame_learn", false);

            if (IsAnimPlaying())
            {
                return;
            }

            LearntAbility learntAbility = AbilityManager.Instance.AbilityDictionary[_selectedIcon.ID];

            
            InternalSoundManager.Instance.AddSkill(learntAbility.ID);

            if (!_HasLearnt(_selectedIcon.ID))
            {
                AbilityManager.Instance.GenerateAbility(_selectedIcon.ID, true);
              
            }
            else
            {
                AbilityManager.Instance.DegenerateAbility(_selectedIcon.ID);
            }

            // Only icons that have a view in _viewDic get the learn animation; the state change
            // above happens either way.
            if (_viewDic.ContainsKey(_selectedIcon.ID))
            {
                _viewDic[_selectedIcon.ID].PlayAbilityLearnAnim();
            }

            // Refresh must follow the toggle so the icons and the button read the new learnt
            // state.
            _RefreshAllDisplay();
            _UpdateActiveButton();

        }

        /// <summary>
        /// The page index for this panel is fixed at 1.
        /// </summary>
        protected override int ChooseIndex()
        {
            return 1;
        }

        protected override void _InsertLastLearnAbilityByRegionId(int iconId)
        {
            // don't do anything
        }

        /// <summary>
        /// Builds localization keys by appending currentIndex, so with currentIndex 1 the title key
        /// ends in "_Scenario3_1". The second description line is cleared for this panel.
        /// </summary>
        protected override void _SetPageDefaultInfo()
        {
            TitleText.text = LocalizationManager.Instance.GetText("LOC_Ability_Tab_Explain_Scenario3_" + this.currentIndex);
            DescriptionText.text = LocalizationManager.Instance.GetText("LOC_Ability_Tab_Description_Scenario3_" + this.currentIndex);
            PageNameText.text = LocalizationManager.Instance.GetText("LOC_UI_Ability_Tab_Scenario3_" + this.currentIndex);

            DescriptionText2.text = string.Empty;
        }

        /// <summary>
        /// Shows bars for the selected icon and ignores tagId. With no selection, all bars are
        /// hidden. Otherwise the three current values for the ability's disaster type are drawn as
        /// fractions of AbilityMenuBarMax, and the preview bars are zeroed.
        /// </summary>
        protected override void _ShowPageBars(int tagId)
        {

            if (_selectedIcon == null)
            {
                _ShowBarByIndex(null);
                return;
            }

            LearntAbility ability = AbilityManager.Instance.AbilityDictionary[_selectedIcon.ID];
            AbilityCollectionStatic abilityCollectionStatic = StaticDataManager.Instance.Get<AbilityCollectionStatic>(_selectedIcon.ID);

            float DamagesShowValue = (AbilityManager.Instance as AbilityManager_Scenario2).GetDamageShow((EDisasterType)abilityCollectionStatic.AffectDisasterType);
            float SpreadShowValue = (AbilityManager.Instance as AbilityManager_Scenario2).GetSpreadShow((EDisasterType)abilityCollectionStatic.AffectDisasterType);
            float AwarenessShowValue = (AbilityManager.Instance as AbilityManager_Scenario2).GetAwarenessShow((EDisasterType)abilityCollectionStatic.AffectDisasterType);

            _ShowBarByIndex(new List<int>() { 0, 1, 2 });
            BarValueList[0].fillAmount = DamagesShowValue / WorldManager.Instance.AbilityMenuBarMax;
            BarValueList[1].fillAmount = SpreadShowValue / WorldManager.Instance.AbilityMenuBarMax;
            BarValueList[2].fillAmount = AwarenessShowValue / WorldManager.Instance.AbilityMenuBarMax;
            
            BarPValueList[0].fillAmount = 0;
            BarPValueList[1].fillAmount = 0;
            BarPValueList[2].fillAmount = 0;
            
            // Bar index 2 is the awareness bar; it is greyed while its region is in the
            // awareness-prevent countdown, and the region id is passed only in that case.
            if (WorldManager.Instance.IsInAwarenessPreventCountDown(ability.belongRegionId))
            {
                _DisplayGrayAwarnessBar(true, 2, ability.belongRegionId);
            }
            else
            {
                _DisplayGrayAwarnessBar(false, 2);
            }

           
        }

        /// <summary>
        /// Rebuilds the stat bars, the learn/degenerate button and the warning texts for the
        /// selected icon. With no selection, the button and all texts are hidden and the bars are
        /// cleared through _ShowPageBars.
        /// </summary>
        protected override void _UpdateActiveButton()
        {
            if (_selectedIcon == null)
            {
                ActiveButton.gameObject.SetActive(false);
                MediaWarningText.SetActive(false);
                NerfWarningText.SetActive(false);
                requirementHintText.SetActive(false);
                this._ShowPageBars(currentIndex);
                return;
            }

            bool canReverse = false;

            LearntAbility ability = AbilityManager.Instance.AbilityDictionary[_selectedIcon.ID];
            AbilityCollectionStatic abilityCollectionStatic = StaticDataManager.Instance.Get<AbilityCollectionStatic>(_selectedIcon.ID);

            // An ability whose three show values are all zero hides the bars entirely instead of
            // showing empty ones.
            if (abilityCollectionStatic.DamageShow == 0 && abilityCollectionStatic.SpreadShow == 0 && abilityCollectionStatic.AwarenessShow == 0)
            {
                _ShowBarByIndex(null);
            }
            else
            {
                float DamagesShowValue = (AbilityManager.Instance as AbilityManager_Scenario2).GetDamageShow((EDisasterType)abilityCollectionStatic.AffectDisasterType);
                float SpreadShowValue = (AbilityManager.Instance as AbilityManager_Scenario2).GetSpreadShow((EDisasterType)abilityCollectionStatic.AffectDisasterType);
                float AwarenessShowValue = (AbilityManager.Instance as AbilityManager_Scenario2).GetAwarenessShow((EDisasterType)abilityCollectionStatic.AffectDisasterType);

                float max = WorldManager.Instance.AbilityMenuBarMax;

                // Preview bars are reset first so that a stat with a zero show value leaves no
                // stale preview from an earlier selection.
                _ShowBarByIndex(new List<int>() { 0, 1, 2 });
                BarPValueList[0].fillAmount = 0;
                BarPValueList[1].fillAmount = 0;
                BarPValueList[2].fillAmount = 0;

                BarValueList[0].fillAmount = DamagesShowValue / max;
                BarValueList[1].fillAmount = SpreadShowValue / max;
                BarValueList[2].fillAmount = AwarenessShowValue / max;

                if (WorldManager.Instance.IsInAwarenessPreventCountDown(ability.belongRegionId))
                {
                    _DisplayGrayAwarnessBar(true, 2, ability.belongRegionId);
                }
                else
                {
                    _DisplayGrayAwarnessBar(false, 2);
                }

                // A preview is drawn only for an unlearnt ability. Each stat's value after
                // learning is its show value over AbilityMenuBarMax plus the current fill.
                // Example: current fill 0.4 and a scaled show value of 0.2 give 0.6 in the preview
                // bar behind the current one. With a scaled value of -0.1, the preview keeps 0.4
                // and the current bar drops to 0.3, so the visible gap shows the loss.
                if (!_HasLearnt(_selectedIcon.ID))
                {
                    float DamagesShowAfterValue = abilityCollectionStatic.DamageShow / WorldManager.Instance.AbilityMenuBarMax + BarValueList[0].fillAmount;
                    if (abilityCollectionStatic.DamageShow > 0)
                    {
                        BarPValueList[0].fillAmount = DamagesShowAfterValue;
                    }
                    else if (abilityCollectionStatic.DamageShow < 0)
                    {
                        BarPValueList[0].fillAmount = BarValueList[0].fillAmount;
                        BarValueList[0].fillAmount = DamagesShowAfterValue;
                    }


                    float SpreadShowAfterValue = abilityCollectionStatic.SpreadShow / WorldManager.Instance.AbilityMenuBarMax + BarValueList[1].fillAmount;
                    if (abilityCollectionStatic.SpreadShow > 0)
                    {
                        BarPValueList[1].fillAmount = SpreadShowAfterValue;
                    }
                    else if (abilityCollectionStatic.SpreadShow < 0)
                    {
                        BarPValueList[1].fillAmount = BarValueList[1].fillAmount;
                        BarValueList[1].fillAmount = SpreadShowAfterValue;
                    }


                    float AwarenessShowAfterValue = abilityCollectionStatic.AwarenessShow / WorldManager.Instance.AbilityMenuBarMax + BarValueList[2].fillAmount;
                    if (abilityCollectionStatic.AwarenessShow > 0)
                    {
                        BarPValueList[2].fillAmount = AwarenessShowAfterValue;
                    }
                    else if (abilityCollectionStatic.AwarenessShow < 0)
                    {
                        BarPValueList[2].fillAmount = BarValueList[2].fillAmount;
                        BarValueList[2].fillAmount = AwarenessShowAfterValue;
                    }

                    if (WorldManager.Instance.IsInAwarenessPreventCountDown(ability.belongRegionId))
                    {
                        _DisplayGrayAwarnessBar(true, 2, ability.belongRegionId);
                    }
                    else
                    {
                        _DisplayGrayAwarnessBar(false, 2);
                    }
                    
                }
            }
           

            // The button is usable when the manager allows the next action: generation for an
            // unlearnt ability, degeneration for a learnt one.
            if (!_HasLearnt(_selectedIcon.ID))
            {
                canReverse = AbilityManager.Instance.CanGenerate(_selectedIcon.ID);
            }
            else
            {
                canReverse = AbilityManager.Instance.CanDegenerate(_selectedIcon.ID);
            }

            ActiveButton.interactable = canReverse;

            UIActiveButton activeButton = ActiveButton as UIActiveButton;

            // set button interactable
            if (canReverse)
            {
                activeButton.CostText.color = Color.white;
                activeButton.Text.color = Color.white;
                activeButton.DarkForceIcon.color = Color.white;
            }
            else
            {
                activeButton.CostText.color = new Color(256, 0, 0, 0.5f);
                activeButton.Text.color = Color.grey;
                activeButton.DarkForceIcon.color = Color.grey;
            }

            if (!_HasLearnt(_selectedIcon.ID))
            {
                activeButton.Text.text = LocalizationManager.Instance.GetText("LOC_UI_Ability_Btn_Learn");
            }
            else
            {
                activeButton.Text.text = LocalizationManager.Instance.GetText("LOC_UI_Ability_Btn_Degenerate");
            }

            // The cost may be negative, so it is shown as its absolute value; a cost of -3
            // displays "3".
            int cost = AbilityManager.Instance.GetCost(_selectedIcon.ID);

            activeButton.CostText.text = Mathf.Abs(cost).ToString();
            ActiveButton.gameObject.SetActive(true);

            // The checks run in order, and the first match decides what is shown. A learnt ability
            // shows the already-invested message. A locked ability shows the requirement hint and
            // the not-unlocked message. A destroyed region hides everything. A banned ability
            // shows the ban message. Only the final branch leaves the button visible.
            if (_HasLearnt(_selectedIcon.ID))
            {
                this.NerfWarningText.SetActive(false);
                ActiveButton.gameObject.SetActive(false);
                this.requirementHintText.SetActive(false);
                this.MediaWarningText.SetActive(true);
                this.MediaWarningText.GetComponent<Text>().text = LocalizationManager.Instance.GetText("LOC_UI_Ability_Already_Invested");
            }
            else if(!AbilityManager.Instance.UnlockedAbilities.Contains(_selectedIcon.ID))
            {
                this.NerfWarningText.SetActive(false);
                ActiveButton.gameObject.SetActive(false);
                this.requirementHintText.SetActive(true);
                this.MediaWarningText.SetActive(true);
                this.MediaWarningText.GetComponent<Text>().text = LocalizationManager.Instance.GetText("LOC_WorldReaction_RR_News_Investment_NotUnlock");
            }
            else if (WorldManager.Instance.GetRegionDictionary().ContainsKey(abilityCollectionStatic.BelongRegion) && WorldManager.Instance.GetRegionDictionary()[abilityCollectionStatic.BelongRegion].GetRegionDestroyed())
            {
                // An unlocked ability in a destroyed region hides everything. A region id missing
                // from the dictionary counts as not destroyed and goes on to the branches below.
                this.NerfWarningText.SetActive(false);
                ActiveButton.gameObject.SetActive(false);
                this.requirementHintText.SetActive(false);
                this.MediaWarningText.SetActive(false);
            }
            else if (ability.IsBan)
            {
                this.NerfWarningText.SetActive(false);
                ActiveButton.gameObject.SetActive(false);
                this.requirementHintText.SetActive(false);
                this.MediaWarningText.SetActive(true);
                this.MediaWarningText.GetComponent<Text>().text =LocalizationManager.Instance.GetText("LOC_WorldReaction_Invest_Ban");
            }
            else
            {
                this.requirementHintText.SetActive(false);
                // The requirement hint appears when the current world reaction lists this ability
                // as required.
                if (WorldManager.Instance.currentWorldReaction.requireAbilities.Contains(_selectedIcon.ID))
                {
                    this.requirementHintText.SetActive(true);
                }
                // Any price, carbon or profit modifier from the current world reaction shows the
                // nerf warning. The price marker appears only when the current cost exceeds the
                // original cost; a cost of 12 against an original of 10 shows it.
                if (WorldManager.Instance.currentWorldReaction.abilityPriceModifierDic.ContainsKey(_selectedIcon.ID) ||
                    WorldManager.Instance.currentWorldReaction.abilityCarbonModifierDic.ContainsKey(_selectedIcon.ID) ||
                    WorldManager.Instance.currentWorldReaction.abilityProfitModifierDic.ContainsKey(_selectedIcon.ID))
                {
                    this.NerfWarningText.SetActive(true);

                    int originalCost = AbilityManager.Instance.GetOriginalCost(_selectedIcon.ID);
                    if (originalCost < cost)
                    {
                        this.nerf_price.SetActive(true);
                    }
                    else
                    {
                        this.nerf_price.SetActive(false);
                    }
                }
                else
                {
                    this.NerfWarningText.SetActive(false);
                    this.nerf_price.SetActive(false);
                }
                this.MediaWarningText.SetActive(false);
            }
        }
    }
}
