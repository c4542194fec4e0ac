/*
 * Coordinates follow-on disasters. TriggerDisasterSequence passes a starting disaster to the
 * sequence control for its type. CreateSequenceDisaster either builds a step at once or parks it
 * by owner uid in _pendingDic when its delay is positive. OnUpdatePerPeriod counts parked steps
 * down, creates the ready ones and moves or recycles spread effects. Each chain shares one
 * DisasterSequenceGeneralData keyed by the UniqueId of the disaster that opened it. Initialize
 * must run before any trigger or create; pending steps and chain data are saved, spread effects
 * are not.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.Script.Data;
using Assets.Script.GamePlay.Visual;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Utilities;
using Assets.Script.SaveLoad;
using Assets.Script.Skill;
using Assets.Script.Utilities;

namespace Assets.Script.Manager
{
    /// <summary>
    /// Runs the disaster chain reactions: when a disaster starts it asks that type's sequence control
    /// for follow-ons (in block, out of block, in city, out of city), keeps the delayed ones and their
    /// spread effects, and creates them when their delay has run out, one period at a time.
    /// </summary>
    public class DisasterSequenceManager : Singleton<DisasterSequenceManager>, ISerializableData
    {
        /// <summary>
        /// Updated whenever a step carrying that sequence id is actually created.
        /// </summary>
        public Dictionary<int, DisasterSequenceGeneralData> sequenceGeneralDataDic = new Dictionary<int, DisasterSequenceGeneralData>();

        /// <summary>
        /// Null until Initialize runs; both triggering and creating read it, so they throw before
        /// then.
        /// </summary>
        private Dictionary<EDisasterType, DisasterSequenceBase> _sequenceControlDic;
        /// <summary>
        /// Delayed steps grouped by the uid given to InsertInDisasterSequence; a key is removed as
        /// soon as its list empties.
        /// </summary>
        private Dictionary<int, List<SequenceData>> _pendingDic = new Dictionary<int, List<SequenceData>>();
        /// <summary>
        /// Keyed by game object instance id; inserting the same id again replaces the earlier
        /// entry.
        /// </summary>
        private Dictionary<int, VFXDisasterSpread> _spreadVFXDic = new Dictionary<int, VFXDisasterSpread>();

        public void Initialize()
        {
            _sequenceControlDic = new Dictionary<EDisasterType, DisasterSequenceBase>();
            // Every type value from 1 to 14 first gets the plain base control, so a type without a
            // specialised class still has one; the assignments below then override or add entries
            // for nine types.
            for (int i = 1; i < 15; i++)
            {
                _sequenceControlDic[(EDisasterType)i] = new DisasterSequenceBase();
            }
            _sequenceControlDic[EDisasterType.HOTAIR] = new DisasterSequenceHotCyclone();
            _sequenceControlDic[EDisasterType.HURRICANE] = new DisasterSequenceHurricane();
            _sequenceControlDic[EDisasterType.PESTILENCE] = new DisasterSequencePestilence();
            _sequenceControlDic[EDisasterType.RIOT] = new DisasterSequenceRiot();
            _sequenceControlDic[EDisasterType.SANDSTORM] = new DisasterSequenceSandstorm();
            _sequenceControlDic[EDisasterType.SEALEVELRISING] = new DisasterSequenceSeaLevelRising();
            _sequenceControlDic[EDisasterType.TSUNAMI] = new DisasterSequenceTsunami();
            _sequenceControlDic[EDisasterType.WAR] = new DisasterSequenceWar();
            _sequenceControlDic[EDisasterType.WILDFIRE] = new DisasterSequenceWildFire();
        }

        public void Reset()
        {
            // Returns every live spread effect to the pool before the maps are cleared, so none
            // stays in the scene after a reset or a load.
            foreach (VFXDisasterSpread vfx in _spreadVFXDic.Values)
            {
                SimpleObjectPool.Instance.RecycleObject(vfx.gameObject);
            }
            _spreadVFXDic.Clear();
            _pendingDic.Clear();
            sequenceGeneralDataDic.Clear();
        }

        public Dictionary<EDisasterType, DisasterSequenceBase> GetSequenceControlDictionary()
        {
            // This is the live dictionary itself, so a caller's changes affect every later trigger
            // and create.
            return _sequenceControlDic;
        }

        /// <summary>A type may start only when the disaster table has a row for it in the current game phase.</summary>
        public bool IsGamePhaseQualified(EDisasterType type)
        {
            int phase = (int)WorldManager.Instance.CurrentGamePhase;
            // The current phase is compared as an int with DisasterStage; a type whose rows exist
            // only for stages 2 and 3 is not qualified in Phase1.
            return StaticDataManager.Instance.Filter<DisasterTableStatic>(obj => obj.DisasterId == (int)type && obj.DisasterStage == phase).Count > 0;
        }

        /// <summary>Called by DisasterBase.OnStart; a disaster without a sequence starts a new one.</summary>
        public void TriggerDisasterSequence(Block block, DisasterBase disaster, Vector3 pos)
        {
            DisasterSequenceBase control;
            // A null block, or no control for the type, ends the call before any chain data is
            // created.
            if (block == null || !_sequenceControlDic.TryGetValue(disaster.type, out control))
            {
                return;
            }
            // -1 marks a disaster that is not yet in a chain. It opens a chain under its own
            // UniqueId and records the starting block, so later steps carrying that id update this
            // entry.
            if (disaster.SequenceId == -1)
            {
                disaster.SequenceId = disaster.UniqueId;
                DisasterSequenceGeneralData general = new DisasterSequenceGeneralData();
                general.SetInitialRegionId(disaster.SequenceId, block.blockId, disaster.type);
                sequenceGeneralDataDic[disaster.SequenceId] = general;
            }
            StaticDataManager tables = StaticDataManager.Instance;
            // The global row and the in-block row are read once and shared by the calls below; the
            // in-block and out-of-block calls run on every trigger.
            GlobalTableStatic global = tables.Get<GlobalTableStatic>(WorldManager.Instance.GlobalTableReadLine);
            DisasterSequenceInsideBlockStatic insideRow = tables.Get<DisasterSequenceInsideBlockStatic>((int)disaster.type);
            control.TriggerDisasterInBlock(insideRow, block, disaster, pos, global, disaster.SpreadDelay);
            control.TriggerDisasterOutBlock(tables.Get<DisasterSequenceStatic>((int)disaster.type), block, disaster, global);
            // Exactly one of these runs, chosen by whether the block holds a city; the in-city
            // call also receives that block's BlockListStatic row.
            if (block.IsThereCityOnBlock())
            {
                control.TriggerDisasterInCity(disaster, disaster.SequenceId, tables.Get<BlockListStatic>(block.blockId), insideRow, global);
            }
            else
            {
                control.TriggerDisasterOutCity(disaster);
            }
        }

        /// <summary>
        /// Creates the step now, or keeps it until its delay has run out; nothing is created where a
        /// disaster of that type is already active on that block.
        /// </summary>
        public DisasterBase CreateSequenceDisaster(EDisasterType type, SequenceData data)
        {
            // A positive delay parks the step under its disasterUniqueId and returns null.
            // OnUpdatePerPeriod sends it back here once the delay reaches 0, and it then passes
            // the checks below.
            if (data.delay > 0)
            {
                InsertInDisasterSequence(data.disasterUniqueId, data);
                return null;
            }
            // Only one active disaster per type per block: a second wildfire step aimed at a block
            // that is already burning is dropped, not queued again.
            if (DisasterManager.Instance.activeDisasterList.Exists(d => d.type == type && d.affectBlock != null && d.affectBlock.blockId == data.blockId))
            {
                return null;
            }
            DisasterBase disaster = _sequenceControlDic[type].OnCreateSequenceDisaster(data);
            // Chain data is updated only when the control produced a disaster and the chain is
            // still known; after Reset the entry is gone, and the step is created without it.
            if (disaster != null && sequenceGeneralDataDic.ContainsKey(data.disasterSequenceId))
            {
                sequenceGeneralDataDic[data.disasterSequenceId].UpdateData(data);
            }
            return disaster;
        }

        public void InsertInDisasterSequence(int disasterUid, SequenceData data)
        {
            if (!_pendingDic.ContainsKey(disasterUid))
            {
                _pendingDic[disasterUid] = new List<SequenceData>();
            }
            // Each list keeps insertion order, which OnUpdatePerPeriod preserves when it releases
            // ready steps for one uid.
            _pendingDic[disasterUid].Add(data);
        }

        public void InsertSpreadVFX(int goInstanceId, VFXDisasterSpread vfx)
        {
            _spreadVFXDic[goInstanceId] = vfx;
        }

        /// <summary>One period: spread effects move on, and the steps whose delay ran out are created.</summary>
        public void OnUpdatePerPeriod()
        {
            // Iterates a snapshot because finished effects are removed inside the loop; an effect
            // is recycled in the period in which its remaining rounds reach zero.
            foreach (KeyValuePair<int, VFXDisasterSpread> kv in new List<KeyValuePair<int, VFXDisasterSpread>>(_spreadVFXDic))
            {
                if (kv.Value.OnUpdatePerPeriod())
                {
                    SimpleObjectPool.Instance.RecycleObject(kv.Value.gameObject);
                    _spreadVFXDic.Remove(kv.Key);
                }
            }
            List<SequenceData> ready = new List<SequenceData>();
            // Snapshot of the keys, because emptied lists are removed while looping.
            foreach (int uid in new List<int>(_pendingDic.Keys))
            {
                List<SequenceData> list = _pendingDic[uid];
                // Walking backwards lets RemoveAt run without skipping items. Each call takes one
                // period off every parked step, so a step parked with delay 3 becomes ready on the
                // third call.
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    if (--list[i].delay <= 0)
                    {
                        // Inserting at the front restores each uid's original order after the
                        // backward walk, but uids handled later land ahead of earlier ones: lists
                        // [a1, a2] and then [b1] give [b1, a1, a2].
                        ready.Insert(0, list[i]);
                        list.RemoveAt(i);
                    }
                }
                if (list.Count == 0)
                {
                    _pendingDic.Remove(uid);
                }
            }
            // Creation starts only after the countdown loop has finished, so a step parked during
            // creation is added outside that iteration and begins counting down in the next
            // period.
            foreach (SequenceData data in ready)
            {
                CreateSequenceDisaster(data.disasterType, data);
            }
        }

        /// <summary>The int column of a sequence row named after the landscape ("Crops" for CROPS); 0 when absent.</summary>
        internal static int GetLandscapeValue(object row, ELandscapeType type)
        {
            if (row == null)
            {
                return 0;
            }
            // The property name comes from TranslateStrToCamel applied to the enum name and is
            // looked up by reflection on every call. Convert.ToInt32 turns a found value into an
            // int, so a float column is rounded.
            System.Reflection.PropertyInfo property = row.GetType().GetProperty(DisasterManager.Instance.TranslateStrToCamel(type.ToString()));
            return property == null ? 0 : Convert.ToInt32(property.GetValue(row, null));
        }

        #region Save Load
        private enum SaveLoadItem
        {
            PENDING,
            GENERALDATA,
        }

        /// <summary>
        /// Save keys are the enum's int values as strings, "0" and "1", so reordering the enum
        /// changes the keys that Deserialize looks up.
        /// </summary>
        private string T(SaveLoadItem item) { return ((int)item).ToString(); }

        public Dictionary<string, object> Serialize(SerializationContext context)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            List<object> pending = new List<object>();
            foreach (KeyValuePair<int, List<SequenceData>> kv in _pendingDic)
            {
                foreach (SequenceData d in kv.Value)
                {
                    // The positions here are the ones Deserialize reads back: 0 owner uid, 1 type,
                    // 2 delay, 3 weight, 4 sequence id, 5 unique id, 6 block id, 7 spread reduce,
                    // 8 spread range, 9 scale increase, 10 damage increase, 11 spread times, 12
                    // start, 13 end, and one destination per entry from 14 on.
                    List<object> v = new List<object>() { kv.Key, (int)d.disasterType, d.delay, d.disasterWeight, d.disasterSequenceId, d.disasterUniqueId,
                        d.blockId, d.spreadReduce, d.spreadRange, d.scaleIncreaseOnSpread, d.damageIncreaseOnSpread, d.spreadTimes };
                    // Vectors are written as JsonUtility strings, and _ToVector3 parses them back.
                    v.Add(JsonUtility.ToJson(d.startPosition));
                    v.Add(JsonUtility.ToJson(d.endPosition));
                    foreach (Vector3 p in d.destPositionList)
                    {
                        v.Add(JsonUtility.ToJson(p));
                    }
                    pending.Add(v);
                }
            }
            dict[T(SaveLoadItem.PENDING)] = pending;
            List<object> general = new List<object>();
            foreach (KeyValuePair<int, DisasterSequenceGeneralData> kv in sequenceGeneralDataDic)
            {
                // Each chain becomes a small dictionary with its int id under K and its own
                // serialized data under V; Deserialize rebuilds the map from these pairs.
                general.Add(new Dictionary<string, object>() { { "K", kv.Key }, { "V", kv.Value.Serialize(context) } });
            }
            dict[T(SaveLoadItem.GENERALDATA)] = general;
            return dict;
        }

        public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            // Reset first recycles spread effects and clears both maps, so a load replaces the
            // current state rather than merging with it; spread effects are not in the save.
            Reset();
            List<object> pending = data[T(SaveLoadItem.PENDING)] as List<object>;
            // A missing entry, or one that is not a list, gives null and is skipped, leaving no
            // pending steps.
            for (int i = 0; pending != null && i < pending.Count; i++)
            {
                List<object> v = pending[i] as List<object>;
                List<Vector3> dest = new List<Vector3>();
                // Entries from index 14 on are the destinations; a step saved without any gets an
                // empty list.
                for (int j = 14; j < v.Count; j++)
                {
                    dest.Add(_ToVector3(v[j]));
                }
                SequenceData d = new SequenceData((EDisasterType)Convert.ToInt32(v[1]), Convert.ToInt32(v[2]), _ToVector3(v[12]), _ToVector3(v[13]),
                    Convert.ToSingle(v[3]), Convert.ToInt32(v[4]), Convert.ToInt32(v[5]), Convert.ToInt32(v[6]), Convert.ToSingle(v[7]),
                    Convert.ToInt32(v[8]), Convert.ToSingle(v[9]), Convert.ToSingle(v[10]), Convert.ToInt32(v[11]));
                d.destPositionList = dest;
                // Parked again under its saved owner uid with its saved remaining delay, so the
                // countdown resumes where it stopped.
                InsertInDisasterSequence(Convert.ToInt32(v[0]), d);
            }
            List<object> general = data[T(SaveLoadItem.GENERALDATA)] as List<object>;
            for (int i = 0; general != null && i < general.Count; i++)
            {
                Dictionary<string, object> pair = general[i] as Dictionary<string, object>;
                DisasterSequenceGeneralData g = new DisasterSequenceGeneralData();
                // Each chain restores itself from its V dictionary, wrapped in the CWDictionary
                // type that its Deserialize takes.
                g.Deserialize(context, new CWDictionary<string, object>(pair["V"] as Dictionary<string, object>));
                sequenceGeneralDataDic[Convert.ToInt32(pair["K"])] = g;
            }
        }

        private static Vector3 _ToVector3(object json)
        {
            return (Vector3)JsonUtility.FromJson(json as string, typeof(Vector3));
        }
        #endregion
    }
}
