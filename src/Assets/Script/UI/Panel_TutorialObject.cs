/*
 * Keeps the tutorial's region locks and feeds its scripted steps to SequenceManager. Showing the
 * panel reuses or creates one lock per region in the tutorial world's lockObjectDictionary, and
 * hiding it only deactivates them. While the panel is active, Update waits for a quiet moment and
 * queues the one step NextStep picks, so at most one step is queued per frame.
 */
using System.Linq;
using Assets.Script.Data;
using Assets.Script.Manager;
using UnityEngine;

namespace Assets.Script.UI
{
    /// <summary>
    /// The tutorial's overlay while it is played: a lock over each locked region, and the scripted tutorial news
    /// queued one at a time as the game reaches each step (SequenceManager keeps and saves what was queued).
    /// </summary>
    public class Panel_TutorialObject : UIPanelBase
    {
        public override UIPanelType GetPanelType()
        {
            return UIPanelType.InGame_TutorialObject;
        }

        public override UITimeType GetTimeType()
        {
            return UITimeType.Normal;
        }

        public override void OnShowPanel()
        {
            // Relies on the world manager being the tutorial variant; the lock dictionary lives
            // there, so locks outlast hiding this panel.
            WorldManager_Tutorial world = WorldManager.Instance as WorldManager_Tutorial;
            foreach (Region region in world.GetRegionDictionary().Values)
            {
                GameObject shown;
                if (world.lockObjectDictionary.TryGetValue(region.regionId, out shown))
                {
                    shown.SetActive(true);
                }
                // A region with a lock is only reactivated and an unlocked region without one is
                // skipped, so only a still-locked region gets a new lock and the Add below never
                // meets an existing key.
                if (shown != null || world.unlockRegions.Contains(region.regionId))
                {
                    continue;
                }
                GameObject lockObj = Instantiate(world.lockAnimPrefab);
                lockObj.name = "Lock_" + region.regionId;
                lockObj.transform.position = region.linkPointObject.transform.position;
                lockObj.SetActive(true);
                world.lockObjectDictionary.Add(region.regionId, lockObj);
            }
        }

        public override void OnHidePanel()
        {
            // Locks are deactivated, not destroyed, so the next show reuses them.
            foreach (GameObject lockObj in (WorldManager.Instance as WorldManager_Tutorial).lockObjectDictionary.Values)
            {
                lockObj.SetActive(false);
            }
        }

        void Update()
        {
            WorldManager world = WorldManager.Instance;
            // Nothing is queued before the start region is picked, while a sequence plays, while
            // must-have news waits, or while a news or tutorial hint panel is open.
            if (world == null || !world.StartRegionChoosed || world.IsSequenceStart || NewsManager.Instance.HasMustHave()
                || Shown(UIPanelType.InGame_NewsHint) || Shown(UIPanelType.InGame_TutorialHint))
            {
                return;
            }
            TutorialType next = NextStep();
            if (next != TutorialType.NONE)
            {
                SequenceManager.Instance.Queue(next);
            }
        }

        private static bool Shown(UIPanelType type)
        {
            UIPanelBase panel = UIManager.Instance.GetPanel(type);
            return panel != null && panel.gameObject.activeSelf;
        }

        /// <summary>The first step not queued yet whose moment has come, in the tutorial's order.</summary>
        private TutorialType NextStep()
        {
            SequenceManager sequence = SequenceManager.Instance;
            WorldManager world = WorldManager.Instance;
            var learnt = AbilityManager.Instance.LearntAbilities;
            // Only the source nodes of unlocked regions count for the bubble and destruction
            // checks.
            var cities = world.unlockRegions.SelectMany(id => world[id].sourceNodeDictionary.Values).ToList();
            // The first step that is both unqueued and due wins, and a step whose condition fails
            // is passed over: with fog unqueued and ability 1101 unlearnt, a bubble cloud still
            // yields BUBBLE_FIRST_APPEAR. LEARN_ABILITY has no condition, so it is queued first.
            if (!sequence.IsQueued(TutorialType.LEARN_ABILITY))
                return TutorialType.LEARN_ABILITY;
            if (!sequence.IsQueued(TutorialType.FOG_FIRST_APPEAR) && learnt.Contains(1101))
                return TutorialType.FOG_FIRST_APPEAR;
            if (!sequence.IsQueued(TutorialType.BUBBLE_FIRST_APPEAR) && cities.Any(c => c.CO2EffectBehaviour.CO2VFX != null && c.CO2EffectBehaviour.CO2VFX.IsBubbleCloudOn))
                return TutorialType.BUBBLE_FIRST_APPEAR;
            if (!sequence.IsQueued(TutorialType.COIN_FIRST_APPEAR) && FindObjectOfType<CurrencyCoin>() != null)
                return TutorialType.COIN_FIRST_APPEAR;
            if (!sequence.IsQueued(TutorialType.CCS_FIRST_APPEAR) && world.BioCCSResearchPoints > (float)world.GlobalTable.InitialBioccs)
                return TutorialType.CCS_FIRST_APPEAR;
            if (!sequence.IsQueued(TutorialType.REDUCE_CCS) && sequence.IsCcsTutorialHappened)
                return TutorialType.REDUCE_CCS;
            if (!sequence.IsQueued(TutorialType.BUBBLE_PHASE_CHANGE) && sequence.IsDisasterButtonShow)
                return TutorialType.BUBBLE_PHASE_CHANGE;
            // Unlike the phase-change step, this also needs a disaster the user can still cast.
            if (!sequence.IsQueued(TutorialType.DISASTER_OPERATION_TUTORIAL) && sequence.IsDisasterButtonShow
                && DisasterManager.Instance.disasterPointManager.userAvailableDisasterCount > 0)
                return TutorialType.DISASTER_OPERATION_TUTORIAL;
            if (!sequence.IsQueued(TutorialType.MONEY_RETURN) && cities.Any(c => c.GetIsDestroyed()))
                return TutorialType.MONEY_RETURN;
            return TutorialType.NONE;
        }
    }
}
