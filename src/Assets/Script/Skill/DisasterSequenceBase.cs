/*
 * Builds the follow-on steps of a disaster chain as SequenceData and passes each one, with its
 * type, to DisasterSequenceManager.CreateSequenceDisaster. TriggerDisasterInBlock picks a single
 * follow-on of another type in the same block. The neighbour-block and city methods copy the same
 * disaster outward through _Spread. TriggerDisasterInCityByType starts a given type on the block
 * named by a table row. Spread copies keep the disaster's SequenceId and UniqueId and carry
 * spreadRange minus one, so a chain dies out when the range reaches zero. Subclasses may override
 * the virtual steps and supply the travelling effect through OnCreateSpreadVFX.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Script.Data;
using Assets.Script.GamePlay.Visual;
using Assets.Script.Manager;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;

namespace Assets.Script.Skill
{
    /// <summary>
    /// Chain reaction of one disaster type. A disaster that starts may set off a follow-on in its own
    /// block (by the block's landscapes), spread to neighbour blocks whose landscape its
    /// DisasterSequence row allows, and spread between linked cities; each spread step shrinks the
    /// spread range by one and waits the disaster's SpreadDelay periods.
    /// </summary>
    public class DisasterSequenceBase
    {
        protected GameObject spreadVFXObj;
        /// <summary>
        /// Orders the candidate list in TriggerDisasterInBlock; whichever entry it sorts first is
        /// the one created, so changing it changes which follow-on wins.
        /// </summary>
        protected IComparer<SequenceData> _sequenceComparer = new SequenceComparer();

        public DisasterSequenceBase()
        {
        }

        /// <summary>The block's landscapes name candidate follow-ons; the heaviest random draw wins.</summary>
        public virtual void TriggerDisasterInBlock(DisasterSequenceInsideBlockStatic sequenceTable, Block affectBlock,
            DisasterBase disaster, Vector3 pos, GlobalTableStatic global, int delay, bool isInstantTrigger = false)
        {
            // Without a table row there are no landscape candidates, so nothing is created and
            // TriggerInBlockDisasterType is left untouched.
            if (sequenceTable == null)
            {
                return;
            }
            List<SequenceData> sequence = new List<SequenceData>();
            Landscape landscape = affectBlock.GetLandscape();
            foreach (ELandscapeType landscapeType in landscape.GetLandscapeTypeList())
            {
                // Here the table value for each landscape is read as a disaster id; 0 maps to
                // NONE.
                EDisasterType type = (EDisasterType)DisasterSequenceManager.GetLandscapeValue(sequenceTable, landscapeType);
                // Skips empty entries, follow-ons of the disaster's own type (so a disaster never
                // chains into itself here), and types the current game phase forbids.
                if (type == EDisasterType.NONE || type == disaster.type || !_isGamePhaseQualified(type))
                {
                    continue;
                }
                // Each landscape gets its own draw from its weight; e.g. weights 4 and 2 with
                // draws 0.5 and 0.9 give 2.0 and 1.8. No threshold applies on this path, only the
                // ordering.
                float weight = GetSequenceRandom(landscape.GetLandscapeWeightByType(landscapeType));
                // Instant triggers zero the delay, and start and end are the same point because
                // the follow-on stays in the block. It gets a new unique id but keeps the chain's
                // SequenceId. Its spread range is fresh for its own type rather than the parent's
                // minus one. Its spreadReduce is the global factor times the parent's, and its
                // scale and damage multipliers are neutral.
                sequence.Add(new SequenceData(type, isInstantTrigger ? 0 : delay, pos, pos, weight, disaster.SequenceId,
                    DisasterManager.Instance.GenerateDisasterUniqueId(disaster.GetInstanceID()), affectBlock.blockId,
                    global.SpreadReduce * disaster.spreadReduce, DisasterManager.Instance.GetDisasterSpreadRange(type), 1f, 1f, 0));
            }
            if (sequence.Count == 0)
            {
                return;
            }
            // Candidates are only ordered, so exactly one follow-on is created per call once any
            // candidate exists, whatever the number of landscapes.
            sequence.Sort(_sequenceComparer);
            // The chosen type is recorded on the source disaster before creation. This path does
            // not go through _Spread, so no spread effect is shown even when there is a delay.
            disaster.TriggerInBlockDisasterType = sequence[0].disasterType;
            DisasterSequenceManager.Instance.CreateSequenceDisaster(sequence[0].disasterType, sequence[0]);
        }

        /// <summary>Spreads to the neighbour blocks whose landscape the row allows and whose draw passes the threshold.</summary>
        public virtual void TriggerDisasterOutBlock(DisasterSequenceStatic sequenceTable, Block affectBlock, DisasterBase disaster, GlobalTableStatic global)
        {
            // Range counts remaining hops: a disaster with range 2 gives its neighbours range 1,
            // they give theirs 0, and those stop here.
            if (sequenceTable == null || disaster.spreadRange <= 0 || !_isGamePhaseQualified(disaster.type))
            {
                return;
            }
            // One threshold per disaster type, compared below against each neighbour's scaled
            // draw.
            float threshold = DisasterManager.Instance.GetDisasterSpreadThreshold(disaster.type);
            Dictionary<int, Block> blocks = WorldManager.Instance.GetBlockDictionary();
            foreach (int blockId in affectBlock.GetNeighbourBlockIdList())
            {
                Block next;
                // Neighbour ids with no block in the world dictionary are skipped.
                if (!blocks.TryGetValue(blockId, out next))
                {
                    continue;
                }
                ELandscapeType landscapeType = next.GetBlockLandscapeType();
                // Unlike the in-block table, this row's value is only an allowance: a value of 0
                // or less for the neighbour's landscape bars spreading there.
                if (DisasterSequenceManager.GetLandscapeValue(sequenceTable, landscapeType) <= 0)
                {
                    continue;
                }
                // Scaled by the disaster's own spreadReduce; e.g. landscape weight 5, draw 0.6 and
                // spreadReduce 0.5 give 1.5, which fails a threshold of 2.
                float weight = GetSequenceRandom(next.GetLandscape().GetLandscapeWeightByType(landscapeType)) * disaster.spreadReduce;
                if (weight < threshold)
                {
                    continue;
                }
                // The copy keeps the type and UniqueId, waits SpreadDelay periods, and travels
                // from the disaster to the neighbour block. It compounds spreadReduce with the
                // global factor each hop (e.g. 0.5 becomes 0.4 with a global 0.8). Scale and
                // damage multipliers pass through without the global increases that city spreads
                // add.
                _Spread(new SequenceData(disaster.type, disaster.SpreadDelay, disaster.transform.position, next.transform.position, weight,
                    disaster.SequenceId, disaster.UniqueId, blockId, disaster.spreadReduce * global.SpreadReduce, disaster.spreadRange - 1,
                    disaster.ScaleIncreaseOnSpread, disaster.DamageIncreaseOnSpread, 0));
            }
        }

        /// <summary>A disaster in a city spreads to the linked cities, and starts a war there when the city is vulnerable.</summary>
        public virtual void TriggerDisasterInCity(DisasterBase disaster, int disasterSequenceId, BlockListStatic blockTable,
            DisasterSequenceInsideBlockStatic sequenceTable, GlobalTableStatic global)
        {
            // Links are the CityLinkTableStatic rows whose CityId is this city; each LinkCityId
            // names a target.
            int cityId = disaster.affectBlock.GetCityIdOnBlock();
            List<CityLinkTableStatic> links = StaticDataManager.Instance.Filter<CityLinkTableStatic>(obj => obj.CityId == cityId);
            for (int i = 0; i < links.Count; i++)
            {
                // Missing city nodes are skipped, and a copy refused by GenerateOutCityDisaster is
                // ignored.
                SourceNode linked = WorldManager.Instance.GetSourceNode(links[i].LinkCityId);
                if (linked != null)
                {
                    GenerateOutCityDisaster(linked, disaster);
                }
            }
            // A war never starts another war, and one starts only when auto war is enabled and the
            // city passes DisasterManager's vulnerable HP check. It gets the war's full spread
            // range and a new unique id, on the block named by blockTable.
            if (disaster.type != EDisasterType.WAR && DisasterManager.Instance.IsAutoTriggerWar() && DisasterManager.Instance.CheckVulnerableHPForWar(cityId))
            {
                TriggerDisasterInCityByType(EDisasterType.WAR, disaster.type, DisasterManager.Instance.GetDisasterSpreadRange(EDisasterType.WAR),
                    DisasterManager.Instance.GenerateDisasterUniqueId(disaster.GetInstanceID()), disasterSequenceId, blockTable, sequenceTable, global);
            }
        }

        /// <summary>A disaster outside any city reaches the cities on its neighbour blocks.</summary>
        public virtual void TriggerDisasterOutCity(DisasterBase disaster)
        {
            // Only neighbour blocks that exist and carry a city are tried; the disaster's own
            // block is not.
            Dictionary<int, Block> blocks = WorldManager.Instance.GetBlockDictionary();
            foreach (int blockId in disaster.affectBlock.GetNeighbourBlockIdList())
            {
                Block next;
                if (blocks.TryGetValue(blockId, out next) && next.IsThereCityOnBlock())
                {
                    SourceNode city = WorldManager.Instance.GetSourceNode(next.GetCityIdOnBlock());
                    if (city != null)
                    {
                        GenerateOutCityDisaster(city, disaster);
                    }
                }
            }
        }

        /// <summary>Queues the same disaster into the city, once per chain, while spread range is left.</summary>
        public virtual bool GenerateOutCityDisaster(SourceNode source, DisasterBase disaster)
        {
            // Each refusal returns false: no range left, the city is destroyed, its
            // CityDisasterList already holds this UniqueId, or the phase forbids the type. Spread
            // copies keep the UniqueId, so that check matches the whole chain, not one disaster.
            if (disaster.spreadRange <= 0 || source.GetIsDestroyed() || source.CityDisasterList.Contains(disaster.UniqueId) || !_isGamePhaseQualified(disaster.type))
            {
                return false;
            }
            // The global row is read on each call, using WorldManager's current
            // GlobalTableReadLine.
            GlobalTableStatic global = StaticDataManager.Instance.Get<GlobalTableStatic>(WorldManager.Instance.GlobalTableReadLine);
            // City copies skip the draw and threshold (weight 1) and land on the city's
            // BelongBlock. They multiply scale and damage by the global increases each hop; e.g. a
            // global ScaleIncrease of 1.1 on a disaster at 1.1 gives 1.21.
            _Spread(new SequenceData(disaster.type, disaster.SpreadDelay, disaster.transform.position, source.transform.position, 1f,
                disaster.SequenceId, disaster.UniqueId, source.BelongBlock, disaster.spreadReduce * global.SpreadReduce, disaster.spreadRange - 1,
                global.ScaleIncrease * disaster.ScaleIncreaseOnSpread, global.DamageIncrease * disaster.DamageIncreaseOnSpread, 0));
            return true;
        }

        /// <summary>Starts a disaster of a given type on the row's block in the next period (e.g. famine at a famine source).</summary>
        public void TriggerDisasterInCityByType(EDisasterType newType, EDisasterType srcType, int spreadRange, int uniqueId, int sequenceId,
            BlockListStatic blockTable, DisasterSequenceInsideBlockStatic sequenceTable, GlobalTableStatic global)
        {
            Block block;
            // Refuses a missing row, a new type equal to the source type, and a row id with no
            // block in the world.
            if (blockTable == null || newType == srcType || !WorldManager.Instance.GetBlockDictionary().TryGetValue(blockTable.Id, out block))
            {
                return;
            }
            Vector3 pos = block.transform.position;
            // The delay is always one period and the step does not go through _Spread, so no
            // spread effect is shown; spreadReduce is the global factor alone and the multipliers
            // are neutral.
            DisasterSequenceManager.Instance.CreateSequenceDisaster(newType, new SequenceData(newType, 1, pos, pos, 1f, sequenceId, uniqueId,
                block.blockId, global.SpreadReduce, spreadRange, 1f, 1f, 0));
        }

        /// <summary>
        /// Builds the actual disaster from queued data at its endPosition; delay, startPosition,
        /// weight, destPositionList and spreadTimes are not passed on.
        /// </summary>
        public virtual DisasterBase OnCreateSequenceDisaster(SequenceData data)
        {
            return DisasterManager.Instance.CreateDisaster(data.disasterType, data.endPosition, data.spreadRange, data.spreadReduce,
                data.disasterSequenceId, data.disasterUniqueId, data.blockId, data.scaleIncreaseOnSpread, data.damageIncreaseOnSpread);
        }

        /// <summary>
        /// The base class shows no effect; subclasses may return one, and _Spread ignores the
        /// return value.
        /// </summary>
        protected virtual VFXDisasterSpread OnCreateSpreadVFX(Vector3 startPosition, Vector3 endPosition, int leftDelayRound)
        {
            return null;
        }

        /// <summary>A random draw scaled by the weight, e.g. weight 5 gives 0..5.</summary>
        protected float GetSequenceRandom(float weight)
        {
            // Unity's float Random.Range includes both ends, so the result can equal weight
            // exactly.
            return weight * Random.Range(0f, 1f);
        }

        /// <summary>
        /// Gate consulted by the in-block, neighbour and city spread paths before anything is
        /// queued.
        /// </summary>
        protected bool _isGamePhaseQualified(EDisasterType type)
        {
            return DisasterSequenceManager.Instance.IsGamePhaseQualified(type);
        }

        /// <summary>
        /// Shared by the neighbour and city spreads; the effect is given the remaining delay, and a
        /// step with delay 0 gets no effect.
        /// </summary>
        private void _Spread(SequenceData data)
        {
            if (data.delay > 0)
            {
                OnCreateSpreadVFX(data.startPosition, data.endPosition, data.delay);
            }
            DisasterSequenceManager.Instance.CreateSequenceDisaster(data.disasterType, data);
        }
    }
}
