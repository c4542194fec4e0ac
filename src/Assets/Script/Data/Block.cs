/*
 * Represents one globe tile. A Landscape component, added by Initialize, holds its land weights,
 * and GetBlockLandscapeType picks the dominant type from them; static block data says whether the
 * tile is sea. Neighbours are found once by distance between block positions and cached, and they
 * feed the coastal test. The disaster lists record which disasters act on the tile and which types
 * have already happened there; Reset clears them and the highlight flags.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Assets.Script.Manager;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.GamePlay.Visual;
using Assets.Script.Skill;

namespace Assets.Script.Data
{
    /// <summary>
    /// One tile of the globe, on the collider object a camera ray hits (layer MapRegion, or Sea for sea tiles).
    /// Holds its landscape, the disasters on it and the highlight state; the shader setters only keep their values.
    /// </summary>
    public class Block : MonoBehaviour
    {
        public int blockId;
        public int regionId;
        public Region belongRegion;
        public List<int> MaterialIDSuffixList = new List<int> { 1 };
        public bool IsHighlighted;
        public bool IsOutlined;
        public Vector2 shaderAlphaRange = new Vector2(0, 1);
        public float shaderShinningStartTime;

        protected List<int> _activeDisasterList = new List<int>();
        protected Dictionary<EDisasterType, int> _onceDisasters = new Dictionary<EDisasterType, int>();
        protected List<int> _neighbourBlockIds;
        protected GameObject _landscapeIconObj;

        /// <summary>
        /// Read from the static block row on every access; any value above 0 makes the tile sea.
        /// </summary>
        public float Sea { get { return StaticDataManager.Instance.Get<BlockListStatic>(blockId).Sea; } }

        public GameObject LandscapeIconObj
        {
            get
            {
                // The icon is built on first access and keeps the landscape type it was given
                // then.
                if (_landscapeIconObj == null)
                {
                    _landscapeIconObj = new GameObject("LandscapeIcon_" + blockId);
                    _landscapeIconObj.transform.SetParent(transform, false);
                    _landscapeIconObj.AddComponent<Canvas>();
                    var indicator = _landscapeIconObj.AddComponent<BlockIndicator>();
                    indicator.Initialize(GetBlockLandscapeType());
                    indicator.SetBelongBlock(gameObject);
                }
                return _landscapeIconObj;
            }
        }

        public void Initialize()
        {
            // GetLandscape, and so Reset, depend on this component, so Initialize has to run
            // first.
            gameObject.AddComponent<Landscape>().Initialize();
        }

        public void Reset()
        {
            _activeDisasterList.Clear();
            _onceDisasters.Clear();
            IsHighlighted = false;
            IsOutlined = false;
            GetLandscape().Reset();
            GetComponent<MeshRenderer>().enabled = true;
        }

        public Landscape GetLandscape() { return GetComponent<Landscape>(); }

        public void OnLandscapeChange(ELandscapeChangeType type) { GetLandscape().ChangeLandscapeByType(type); }

        /// <summary>SEA for a sea tile, else the landscape with the highest weight (NONE when it has none left).</summary>
        public ELandscapeType GetBlockLandscapeType()
        {
            if (Sea > 0) return ELandscapeType.SEA;
            Landscape landscape = GetLandscape();
            var types = landscape.GetLandscapeTypeList().Where(t => landscape.GetLandscapeWeightByType(t) > 0);
            // Ties keep list order because OrderByDescending is stable; weights of 2 and 5 on two
            // types give the type with 5.
            return types.Any() ? types.OrderByDescending(landscape.GetLandscapeWeightByType).First() : ELandscapeType.NONE;
        }

        /// <summary>The blocks that touch this one on the globe.</summary>
        public List<int> GetNeighbourBlockIdList()
        {
            if (_neighbourBlockIds == null)
            {
                // Blocks within one and a half spacings count as touching; the list is built from
                // positions at the first call and then reused.
                float reach = WorldManager.Instance.blockSpacing * 1.5f;
                _neighbourBlockIds = WorldManager.Instance.GetBlockDictionary().Values
                    .Where(b => b != this && Vector3.Distance(b.transform.position, transform.position) <= reach)
                    .Select(b => b.blockId).ToList();
            }
            return _neighbourBlockIds;
        }

        public bool IsBlockCoastal()
        {
            var blocks = WorldManager.Instance.GetBlockDictionary();
            return GetNeighbourBlockIdList().Any(id => blocks[id].Sea > 0);
        }

        public int GetCityIdOnBlock()
        {
            var city = belongRegion.sourceNodeDictionary.Values.FirstOrDefault(s => s.BelongBlock == blockId);
            // Returns 0 when no city of the region stands on this block, which IsThereCityOnBlock
            // reads as no city.
            return city != null ? city.m_sourceId : 0;
        }

        public bool IsThereCityOnBlock() { return GetCityIdOnBlock() > 0; }

        /// <summary>
        /// Each uid is kept at most once.
        /// </summary>
        public void InsertActiveDisasterInList(int uid) { if (!_activeDisasterList.Contains(uid)) _activeDisasterList.Add(uid); }

        public void RemoveActiveDisasterInList(int uid) { _activeDisasterList.Remove(uid); }

        public List<int> GetActiveDisasterListOnBlock() { return _activeDisasterList; }

        /// <summary>True when a disaster of this type other than uid has already happened on the block; otherwise records uid.</summary>
        public bool IsDisasterOnceInBlock(EDisasterType type, int uid)
        {
            int first;
            // The first call with uid 7 records it and returns false; a later call with 7 also
            // returns false, and one with 8 returns true.
            if (_onceDisasters.TryGetValue(type, out first)) return first != uid;
            _onceDisasters[type] = uid;
            return false;
        }

        public void OnHighlight(bool isHighlight) { IsHighlighted = isHighlight; }

        public void DisplayIconIndicator(bool isShow) { LandscapeIconObj.SetActive(isShow); }

        public void UpdateBlockOutline(bool isShow) { IsOutlined = isShow; }

        public void SetShaderAlphaMinAndMax(float min, float max) { shaderAlphaRange = new Vector2(min, max); }

        public void ResetShaderShinningStartTime() { shaderShinningStartTime = Time.time; }

        /// <summary>
        /// Sets the start half a second before now.
        /// </summary>
        public void SetShaderShinningStartTimeToHalf() { shaderShinningStartTime = Time.time - 0.5f; }
    }
}
