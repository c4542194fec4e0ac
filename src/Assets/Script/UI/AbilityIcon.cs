/*
 * Ability icon used on one of two panels. RefreshDisplay reads AbilityManager's learnt and
 * unlocked sets and the ability's record to set the state flags, the visibility (through
 * CanvasGroup alpha), the region sprite and the grey material. Clicks go to whichever parent panel
 * is set, with Parent preferred when both are. RefreshDisplay needs Parent or ParentLeo set
 * whenever the ability is locked, because the grey material comes from the parent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Assets.Script.Data;
using Assets.Script.Manager;

namespace Assets.Script.UI
{
    /// <summary>
    /// One ability on the ability map (Parent) or the Leo page (ParentLeo). It shows whether the
    /// ability is learnt, affordable or still locked (grey), and hides rumor abilities the page may
    /// not show yet. A tap selects it on its page.
    /// </summary>
    public class AbilityIcon : MonoBehaviour, IPointerClickHandler
    {
        public int ID;
        [HideInInspector]
        public Panel_AbilityMap Parent;
        [HideInInspector]
        public Panel_Leo ParentLeo;
        public Image SelectedImg;
        public Animation ShowPopup;
        public Image iconImg;
        public GameObject AnimationContainer;
        public GameObject redGlow;
        public GameObject blueGlow;

        public bool IsLearnt { get; private set; }
        public bool IsUnlocked { get; private set; }
        public bool IsVisible { get; private set; }
        public float FlashAlpha { get; private set; }

        /// <summary>
        /// With neither parent set, the click is ignored.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (Parent != null)
            {
                Parent.OnSelectAbility(this);
            }
            else if (ParentLeo != null)
            {
                ParentLeo.OnSelectAbility(this);
            }
        }

        public void RefreshDisplay()
        {
            AbilityManager manager = AbilityManager.Instance;
            // The ID must be a key of AbilityDictionary; the indexer throws otherwise.
            LearntAbility ability = manager.AbilityDictionary[ID];
            IsLearnt = manager.LearntAbilities.Contains(ID);
            // Learnt implies unlocked, so a learnt ability is never greyed.
            IsUnlocked = IsLearnt || manager.UnlockedAbilities.Contains(ID);
            IsVisible = true;
            // Rumor visibility rules apply only on the ability map; on the Leo page every icon
            // stays visible.
            if (Parent != null)
            {
                if (ability.skillType == SkillType.RUMOR_LEO || ability.skillType == SkillType.RUMOR_SLOWDOWN_LEO)
                {
                    IsVisible = Parent.CanShowLeo;
                }
                else if (ability.skillType == SkillType.RUMOR_AWARENESS)
                {
                    IsVisible = Parent.CanShowAwareness;
                }
            }
            // Hidden by alpha only, so the icon keeps its place in the layout.
            _Group().alpha = IsVisible ? 1f : 0f;

            // belongRegionId counts from 1, so region 1 uses sprite 0; a value of 0 or below also
            // clamps to sprite 0.
            int region = Mathf.Max(0, ability.belongRegionId - 1);
            // Learnt sprites win, then the affordable set when CanGenerate passes, else the
            // no-money set.
            List<Sprite> sprites = IsLearnt ? manager.abilityIconLearn
                : manager.CanGenerate(ID) ? manager.abilityIconHasMoney : manager.abilityIconNoMoney;
            if (sprites != null && sprites.Count > 0)
            {
                // The index is capped at the last sprite; e.g. region 7 with 5 sprites uses index
                // 4. A null or empty list leaves the sprite unchanged.
                iconImg.sprite = sprites[Mathf.Min(region, sprites.Count - 1)];
            }
            // A null material restores the default look; a locked icon needs a parent to supply
            // GreyMaterial.
            iconImg.material = IsUnlocked ? null : (Parent != null ? Parent.GreyMaterial : ParentLeo.GreyMaterial);
        }

        public void PlayAbilityLearnAnim()
        {
            AnimationContainer.SetActive(true);
            Animation anim = AnimationContainer.GetComponent<Animation>();
            if (anim != null)
            {
                anim.Play();
            }
        }

        /// <summary>
        /// Only stores the alpha; nothing in this class applies it.
        /// </summary>
        public void SetFlashAbilityIcon(float alpha)
        {
            FlashAlpha = alpha;
        }

        /// <summary>
        /// Adds a CanvasGroup on first use, so later calls find the same one.
        /// </summary>
        private CanvasGroup _Group()
        {
            CanvasGroup group = iconImg.GetComponent<CanvasGroup>();
            return group != null ? group : iconImg.gameObject.AddComponent<CanvasGroup>();
        }
    }
}
