/*
 * Gives other code access to the landscape data of map blocks: each call fetches the block by id
 * from WorldManager's block dictionary and forwards the work to that block's Landscape object. It
 * keeps no landscape state of its own: Serialize returns an empty dictionary, Deserialize ignores
 * its input, and Initialize only calls an empty Reset. One instance is kept at a time, and later
 * copies destroy themselves in Awake.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Script.Data;
using Assets.Script.SaveLoad;
using LitJson;
using System;
using Assets.Script.Utilities;
using Assets.Script.Skill;
namespace Assets.Script.Manager
{
    public class LandscapeManager : MonoBehaviour
    {
        [SerializeField]
        public Material _materialDesert;

        [SerializeField]
        public Material _materialLand;

        [SerializeField]
        public Material _materialSea;

        public List<Material> m_block_grayscale_list;
        public List<Material> m_block_normal_list;
        public List<Material> m_block_desert_list;

        private static LandscapeManager _instance = null;
        public static LandscapeManager Instance
        {
            get
            {
                return _instance;
            }
        }

        private void Awake()
        {
            // A duplicate destroys its own GameObject and returns, leaving the first instance in
            // place.
            if (_instance)
            {
                Destroy(gameObject);
                return;
            }

            _instance = this;
        }
        public void Initialize()
        {
            Reset();
        }
        public void Reset()
        {
        }

        public void OnUpdatePerPeriod()
        {
        }


        #region get Landscape
        /// <summary>
        /// Returns whatever the block's GetLandscape gives, with no caching or checks of its own.
        /// </summary>
        public Landscape GetLandscapeByBlock(int blockId)    //根據BlockId取得Block上的地貌class
        {
            Block targetBlock = WorldManager.Instance.GetBlockDictionary()[blockId]; //取得指定Block
            Landscape tmpLandscape = targetBlock.GetLandscape();                     //取得Block上的地貌class 
            return tmpLandscape;
        }
        #endregion
        #region GetLandscapeWeight by Index 
        /// <summary>
        /// Two-step lookup: the block by id, then the weight for one landscape type from that
        /// block's Landscape.
        /// </summary>
        public float GetLandscapeWeightByBlock(int blockId, ELandscapeType type) //根據BlockId和地貌類型取得該Block的資料
        {
            Block targetBlock = WorldManager.Instance.GetBlockDictionary()[blockId];
            float value = targetBlock.GetLandscape().GetLandscapeWeightByType(type); //帶入ELandscapeType取得地貌數值
            return value;
        }
        #endregion
        /// <summary>
        /// Passes the disaster's type, spread range, UniqueId and SequenceId to the block's
        /// landscape, which applies the change; this method adds no checks on blockId or disaster.
        /// </summary>
        public void ChangeLandscapeWeightByBlock(int blockId, DisasterBase disaster)   //選定擴散技能BlockID & 傳入地貌指定類型& 增加指定類型之數值
        {
            Block targetBlock = WorldManager.Instance.GetBlockDictionary()[blockId];
            targetBlock.GetLandscape().ChangeLandscapeWeightByDisasterType(disaster.type, disaster.spreadRange, disaster.UniqueId, disaster.SequenceId);  //帶入數值             
        }
        /// <summary>
        /// Returns a new empty dictionary on every call, so nothing from this manager goes into a
        /// save.
        /// </summary>
        public Dictionary<string, object> Serialize(SerializationContext context)
        {
            Dictionary<string, object> res = new Dictionary<string, object>();
            return res;
        }
        /// <summary>
        /// Ignores data, so loading a save changes nothing in this manager.
        /// </summary>
        public void Deserialize(SerializationContext context, Dictionary<string, object> data)
        {
        }

    }

}
