/*
 * Keeps a land block's terrain weights per ELandscapeType and swaps the block's look to desert,
 * sea, grayscale or normal. Initialize must run first: it finds the sibling Block and
 * MeshRenderer, subscribes the block to onLandscapeChange and calls Reset to load starting weights
 * from the block's BlockListStatic row. ChangeLandscapeWeightByDisasterType applies a disaster's
 * offsets for the current game phase, records that disaster, sets the desert, sea and changed
 * flags, and may start famine. CheckToChangeLandScape applies those flags once that disaster has
 * left the block. Serialize and Deserialize round-trip weights, types and flags.
 */
using UnityEngine;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Models;
using System;
using Assets.Script.Utilities;
using System.Collections.Generic;
using Assets.Script.Manager;
using Assets.Script.SaveLoad;
using Assets.Script.Skill;
using Excalibur;

namespace Assets.Script.Data
{
    public class Landscape : MonoBehaviour
    {
        /// <summary>
        /// Save keys are these members' integer values as strings, so member order fixes the save
        /// format.
        /// </summary>
        private enum SaveLoadItem
        {
            ISLANDSCAPECHANGED,
            TYPELIST,
            WEIGHTLIST,
            ISCHANGELANDSCAPETODESERT,
            ISCOVEREDBYSEA,
            AFFECTDISASTERUNIQUEID,

        }
        public delegate void callback(ELandscapeChangeType t);
        public event callback onLandscapeChange;
        private List<ELandscapeType> _typeList = null;
        private Dictionary<ELandscapeType, float> _weightDictionary = null;
        private bool _isLandscapeChanged = false;
        /// <summary>
        /// Copy of the starting weights taken in Reset, kept apart from the live dictionary.
        /// </summary>
        private Dictionary<ELandscapeType, float> _weightInitialDictionary = null;
        private Block belongBlock = null;
        private MeshRenderer meshRenderer = null;
        private EDisasterType _affectDisasterType;
        private int _affectDisasterSpreadRange;
        private int _affectDisasterUniqueId;
        private int _affectDisasterSequenceId;
        /// <summary>
        /// These two flags are set by ChangeLandscapeWeightByDisasterType or Deserialize and read
        /// by CheckToChangeLandScape; Reset leaves them unchanged.
        /// </summary>
        private bool isChangeLandscapeToDesert = false;
        private bool isCoveredBySea = false;

        private void OnDestroy()
        {
            onLandscapeChange -= belongBlock.OnLandscapeChange;
        }

        public void Initialize()
        {
            // Block and MeshRenderer are expected on the same GameObject, and belongBlock must be
            // set before Reset reads its blockId.
            belongBlock = transform.GetComponent<Block>();
            meshRenderer = transform.GetComponent<MeshRenderer>();
            onLandscapeChange += belongBlock.OnLandscapeChange;
            Reset();
        }

        public void Reset()
        {
            _isLandscapeChanged = false;
            _affectDisasterType = EDisasterType.NONE;
            _affectDisasterSpreadRange = 0;
            _affectDisasterUniqueId = 0;
            _affectDisasterSequenceId = 0;
            _typeList = new List<ELandscapeType>();
            _weightDictionary = new Dictionary<ELandscapeType, float>();
            var blockListTable = StaticDataManager.Instance.Get<BlockListStatic>(belongBlock.blockId);
            // Tries the first twelve ELandscapeType values. Each name goes through
            // TranslateStrToCamel and is looked up as a float property on BlockListStatic. Only
            // types with such a property and a positive weight are kept, so a type whose column is
            // zero never enters _typeList or the dictionary and no later disaster touches it.
            for (int i = 0; i < 12; i++)
            {
                var type = (ELandscapeType)i;
                var attr = DisasterManager.Instance.TranslateStrToCamel(type.ToString());
                var propertyInfo = typeof(BlockListStatic).GetProperty(attr);
                if (propertyInfo != null)
                {
                    float weight = (float)propertyInfo.GetValue(blockListTable, null);
                    if (weight > 0)
                    {
                        _typeList.Add(type);
                        _weightDictionary.Add(type, weight);
                    }
                }
            }
            // A separate copy, so later weight changes leave the initial values intact.
            _weightInitialDictionary = new Dictionary<ELandscapeType, float>(_weightDictionary);
        }

        public List<ELandscapeType> GetLandscapeTypeList()
        {
            return _typeList;
        }

        public void SetTypeList(List<ELandscapeType> typeList)
        {
            // The list is replaced by reference and the weight dictionary is left as is. Every
            // type passed in must already have a weight entry, because
            // ChangeLandscapeWeightByDisasterType indexes the dictionary directly.
            _typeList = typeList;
        }

        public float GetLandscapeWeightByType(ELandscapeType type)
        {
            // Types this block never had read as zero instead of throwing.
            if (!_weightDictionary.ContainsKey(type))
            {
                return 0.0f;
            }
            return _weightDictionary[type];
        }

        public void ChangeLandscapeWeightByValue(ELandscapeType type, float offset)
        {
            // Offsets for types the block lacks are ignored, and this result is not clamped at
            // zero.
            if (!_weightDictionary.ContainsKey(type))
            {
                return;
            }
            _weightDictionary[type] += offset;
        }

        private BlockLandscapeChangeStatic _GetLandscapeTableRow(EDisasterType type)
        {
            var gamephase = (int)WorldManager.Instance.CurrentGamePhase;
            // Picks the row matching both the disaster id and the current game phase; if several
            // match, the first is used.
            var returnList = StaticDataManager.Instance.Filter<BlockLandscapeChangeStatic>(obj => obj.DisasterId == (int)type && obj.GameStage == gamephase);
            if (returnList.Count < 1)
            {
                Debug.LogErrorFormat("Can't find the landscape row for disaster {0} in GamePhase #{1}!", type.ToString(), gamephase);
                return null;
            }
            return returnList[0];
        }

        public void ChangeLandscapeWeightByDisasterType(EDisasterType disasterType, int disasterSpreadRange, int disasterUniqueId, int disasterSequenceId)
        {
            var disasterToLandscapeChange = _GetLandscapeTableRow(disasterType);
            if (disasterToLandscapeChange == null)
            {
                return;
            }
            if (belongBlock == null)
            {
                return;
            }
            // A later disaster overwrites these, so only the latest hit is remembered;
            // CheckToChangeLandScape compares its unique id.
            _affectDisasterType = disasterType;
            _affectDisasterSpreadRange = disasterSpreadRange;
            _affectDisasterUniqueId = disasterUniqueId;
            _affectDisasterSequenceId = disasterSequenceId;
            var blockListTable = StaticDataManager.Instance.Get<BlockListStatic>(belongBlock.blockId);
            // Snapshot taken before the offsets, used below to spot crops falling from positive to
            // zero.
            var prevDic = new Dictionary<ELandscapeType, float>(_weightDictionary);
            for (int i = 0; i < _typeList.Count; i++)
            {
                var type = _typeList[i];
                float addValue = 0.0f;
                var attr = DisasterManager.Instance.TranslateStrToCamel(type.ToString());
                var propertyInfo = typeof(BlockLandscapeChangeStatic).GetProperty(attr);
                if (propertyInfo != null)
                {
                    addValue = (float)propertyInfo.GetValue(disasterToLandscapeChange, null);
                }

                // Each weight moves by the table value for its type and is clamped at zero.
                // Example: crops 3 with offset -5 becomes 0; a type with no matching property gets
                // 0 added.
                _weightDictionary[type] += addValue;
                if (_weightDictionary[type] < 0.0f)
                {
                    _weightDictionary[type] = 0.0f;
                }
            }

            // The desert flag becomes true only when every crops or forest type on the block is at
            // zero, and the loop stops with false at the first one above zero. A block with
            // neither type keeps its previous flag.
            for (int i = 0; i < _typeList.Count; i++)
            {
                var type = _typeList[i];
                if (!_IsLandscapeChangeType(type))
                {
                    continue;
                }
                if (_weightDictionary[type] > 0.0f)
                {
                    isChangeLandscapeToDesert = false;
                    break;
                }
                isChangeLandscapeToDesert = true;
            }

            // Only coastal blocks can flood. Since && binds tighter than ||, an altitude weight or
            // an ice weight at or below zero is enough. This method only ever sets the flag to
            // true.
            if (belongBlock.IsBlockCoastal())
            {
                if (_weightDictionary.ContainsKey(ELandscapeType.ALTITUDE) && _weightDictionary[ELandscapeType.ALTITUDE] <= 0.0f ||
                    _weightDictionary.ContainsKey(ELandscapeType.ICE) && _weightDictionary[ELandscapeType.ICE] <= 0.0f)
                {
                    isCoveredBySea = true;
                }
            }

            // Famine starts only if the block row names a famine source and crops fell from above
            // zero to zero in this call, so a block already at zero crops cannot start it again.
            // The famine source's row and the global table row at GlobalTableReadLine go to the
            // sequence control for this disaster type.
            var famineDisaster = blockListTable.FamineSource;
            if (famineDisaster > 0)
            {
                if (_weightDictionary.ContainsKey(ELandscapeType.CROPS) && _weightDictionary[ELandscapeType.CROPS] <= 0.0f && prevDic[ELandscapeType.CROPS] > 0.0f)
                {
                    var globalTableRow = StaticDataManager.Instance.Get<GlobalTableStatic>(WorldManager.Instance.GlobalTableReadLine);
                    var famineDisasterRowCurrBlock = StaticDataManager.Instance.Get<BlockListStatic>(famineDisaster);
                    DisasterSequenceManager.Instance.GetSequenceControlDictionary()[disasterType].TriggerDisasterInCityByType(EDisasterType.FAMINE, disasterType, disasterSpreadRange, disasterUniqueId, disasterSequenceId, famineDisasterRowCurrBlock, null, globalTableRow);
                }
            }

            // The block counts as changed when no type but altitude keeps a positive weight, or
            // when it is covered by sea. The |= keeps the flag set once true. Example: altitude 2,
            // crops 0, forest 0 mark it changed.
            bool dirtyResult = true;
            foreach (var weightKeyValue in _weightDictionary)
            {
                if (weightKeyValue.Value > 0.0f && weightKeyValue.Key != ELandscapeType.ALTITUDE)
                {
                    dirtyResult = false;
                    break;
                }
            }
            _isLandscapeChanged |= dirtyResult;
            _isLandscapeChanged |= isCoveredBySea;
        }

        private bool _IsLandscapeChangeType(ELandscapeType type)
        {
            return (type == ELandscapeType.CROPS || type == ELandscapeType.FOREST);
        }

        public void CheckToChangeLandScape(int disasterUniqueId)
        {
            // Only the disaster that last changed the weights may apply the change, and only once
            // no disaster is still active on the block.
            if (disasterUniqueId != _affectDisasterUniqueId)
            {
                return;
            }
            if (belongBlock.GetActiveDisasterListOnBlock().Count > 0)
            {
                return;
            }
            // Desert is skipped for a region already destroyed. If both flags are set, sea is
            // applied after desert and hides the renderer.
            if (isChangeLandscapeToDesert && !belongBlock.belongRegion.GetRegionDestroyed())
            {
                ChangeLandscapeByType(ELandscapeChangeType.DESERT);
            }
            if (isCoveredBySea)
            {
                ChangeLandscapeByType(ELandscapeChangeType.SEA);
            }
        }

        public bool IsLandscapeChanged()
        {
            return _isLandscapeChanged;
        }

        public void ChangeLandscapeByType(ELandscapeChangeType type)
        {
            // The outline is turned off first, whatever the change type.
            belongBlock.UpdateBlockOutline(false);
            int materialLenght = belongBlock.MaterialIDSuffixList.Count;
            Material[] changedMaterialsList = new Material[materialLenght];
            for (int i = 0; i < materialLenght; i++)
            {
                // Example: suffix 3 picks element 2 of the chosen material list.
                int materialSuffixId = belongBlock.MaterialIDSuffixList[i] - 1; // index start from 0
                switch (type)
                {
                    case ELandscapeChangeType.DESTROY:
                        changedMaterialsList[i] = LandscapeManager.Instance.m_block_grayscale_list[materialSuffixId];
                        break;

                    case ELandscapeChangeType.NORMAL:
                        changedMaterialsList[i] = LandscapeManager.Instance.m_block_normal_list[materialSuffixId];
                        break;

                    case ELandscapeChangeType.DESERT:
                        changedMaterialsList[i] = LandscapeManager.Instance.m_block_desert_list[materialSuffixId];
                        break;

                    // SEA and any other type leave the array entries null; SEA never reads the
                    // array, since it only disables the renderer.
                    default:
                        break;
                }
            }
            if (type == ELandscapeChangeType.SEA)
            {
                belongBlock.GetComponent<MeshRenderer>().enabled = false;
            }
            else
            {
                // In Unity, assigning through materials or material gives this renderer its own
                // material instances.
                if (materialLenght > 1)
                {
                    belongBlock.GetComponent<MeshRenderer>().materials = changedMaterialsList;
                }
                else if (materialLenght == 1)
                {
                    belongBlock.GetComponent<MeshRenderer>().material = changedMaterialsList[0];
                }
                else
                {
                    Debug.LogWarningFormat("{0}'s material count is ZERO", belongBlock.name);
                }
            }
        }

        private string T(SaveLoadItem item)
        {
            return ((int)item).ToString();
        }
        public Dictionary<string, object> Serialize(SerializationContext context)
        {
            var data = new Dictionary<string, object>();
            data[T(SaveLoadItem.ISLANDSCAPECHANGED)] = _isLandscapeChanged;

            // Enum members are stored as ints, and weights as a list of K/V dictionaries, since
            // the dictionary's keys are enum values.
            var list = new List<object>();
            for (int i = 0; i < _typeList.Count; i++)
            {
                list.Add((int)_typeList[i]);
            }
            data[T(SaveLoadItem.TYPELIST)] = list;

            var list1 = new List<object>();
            foreach (var item in _weightDictionary)
            {
                var data1 = new Dictionary<string, object>();
                data1["K"] = (int)item.Key;
                data1["V"] = item.Value;
                list1.Add(data1);
            }
            data[T(SaveLoadItem.WEIGHTLIST)] = list1;

            data[T(SaveLoadItem.ISCHANGELANDSCAPETODESERT)] = isChangeLandscapeToDesert;
            data[T(SaveLoadItem.ISCOVEREDBYSEA)] = isCoveredBySea;
            // Of the disaster that hit the block, only its unique id is saved, which is what
            // CheckToChangeLandScape compares.
            data[T(SaveLoadItem.AFFECTDISASTERUNIQUEID)] = _affectDisasterUniqueId;
            return data;
        }

        public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            _isLandscapeChanged = Convert.ToBoolean(data[T(SaveLoadItem.ISLANDSCAPECHANGED)]);

            var list = data[T(SaveLoadItem.TYPELIST)] as List<object>;
            _typeList = new List<ELandscapeType>();
            // A value that is not a List<object> leaves the type list empty instead of throwing.
            for (int i = 0; list != null && i < list.Count; i++)
            {
                _typeList.Add((ELandscapeType)Convert.ToInt32(list[i]));
            }

            var list1 = data[T(SaveLoadItem.WEIGHTLIST)] as List<object>;
            _weightDictionary = new Dictionary<ELandscapeType, float>();
            for (int i = 0; list1 != null && i < list1.Count; i++)
            {
                var item = list1[i] as Dictionary<string, object>;
                var key = (ELandscapeType)Convert.ToInt32(item["K"]);
                var value = Convert.ToSingle(item["V"]);
                _weightDictionary.Add(key, value);
            }

            isChangeLandscapeToDesert = Convert.ToBoolean(data[T(SaveLoadItem.ISCHANGELANDSCAPETODESERT)]);
            isCoveredBySea = Convert.ToBoolean(data[T(SaveLoadItem.ISCOVEREDBYSEA)]);
            _affectDisasterUniqueId = Convert.ToInt32(data[T(SaveLoadItem.AFFECTDISASTERUNIQUEID)]);
            // Loading the flags alone does not change the mesh, so desert or sea visuals are
            // applied again here under the same checks as during play.
            CheckToChangeLandScape(_affectDisasterUniqueId);
        }

    }
}
