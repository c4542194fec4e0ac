/*
 * Builds up the record of one disaster sequence: its starting region, how often each disaster type
 * occurred, and the distinct regions, types and city ids it touched. SetInitialRegionId starts the
 * record from the first block and UpdateData adds each later step. Both count the type and add the
 * block's region and the type only if they are not already present. Serialize turns enum keys into
 * integers and the count dictionary into a list of K and V pairs, and Deserialize rebuilds
 * everything from that layout.
 */
using Assets.Script.Utilities;
using System.Collections.Generic;
using Assets.Script.Skill;
using Assets.Script.World;
using Assets.Script.Data;
using Assets.Script.SaveLoad;

namespace Assets.Script.Manager
{
	/// <summary>
	/// 序列的整体数据class
	/// </summary>
	public class DisasterSequenceGeneralData
	{
		/// <summary>
		/// The values are the save keys, so they must stay stable for old saves to load.
		/// </summary>
		private enum SaveLoadItem
		{
			INITIALREGIONID = 0,
			DAMAGEDREGIONS = 1,
            SEQUENCEDISASTERTYPES = 2,
            SEQUENCEDAMAGEDCITIES = 3,
            SEQUENCEDISASTERCOUNTS = 4,
		}

		public int sequenceId;
		public int initialRegionId;
		public Dictionary<EDisasterType, int> sequenceDisasterCounts;
		public List<int> damagedRegions;
		public List<EDisasterType> sequenceDisasterTypes;
		public List<int> sequenceDamagedCities;

		public DisasterSequenceGeneralData()
		{
			sequenceId = 0;
			initialRegionId = 0;
			damagedRegions = new List<int> ();
			sequenceDisasterTypes = new List<EDisasterType> ();
			sequenceDamagedCities = new List<int> ();
			sequenceDisasterCounts = new Dictionary<EDisasterType, int> ();
		}

		/// <summary>
		/// Nothing changes when the block id is unknown, not even the sequence id or the type
		/// count.
		/// </summary>
		public void SetInitialRegionId(int sequenceId, int blockId, EDisasterType disasterType)
		{
			// block's region id will be in the damagedRegions list.
			Block block;
			bool result = WorldManager.Instance.GetBlockDictionary ().TryGetValue (blockId, out block);

			if (result) 
			{
				this.sequenceId = sequenceId;
				initialRegionId = block.regionId;

				if (sequenceDisasterCounts.ContainsKey(disasterType))
				{
					// Counts add up over repeated calls, so a type seen twice holds 2.
					sequenceDisasterCounts[disasterType] += 1;
				}
				else
				{
					sequenceDisasterCounts[disasterType] = 1;
				}

				InsertDamagedRegions (blockId);
				InsertSequenceDisasterTypes (disasterType);
			}
		}

		/// <summary>
		/// Unlike SetInitialRegionId, this raises the count even when data.blockId matches no
		/// block, because only the region insert checks the block.
		/// </summary>
		public void UpdateData(SequenceData data)
		{
			if (sequenceDisasterCounts.ContainsKey(data.disasterType))
			{
				sequenceDisasterCounts[data.disasterType] += 1;
			}
			else
			{
				sequenceDisasterCounts[data.disasterType] = 1;
			}

			InsertDamagedRegions (data.blockId);
			InsertSequenceDisasterTypes (data.disasterType);
		}

		/// <summary>
		/// Each region is kept once, in insertion order, and unknown block ids are skipped.
		/// </summary>
		public void InsertDamagedRegions(int blockId)
		{
			Block block;
			bool result = WorldManager.Instance.GetBlockDictionary ().TryGetValue (blockId, out block);

			if (result) 
			{
				if(damagedRegions == null)
				{
					damagedRegions = new List<int> ();
				}

				if (!damagedRegions.Contains (block.regionId)) 
				{
					damagedRegions.Add (block.regionId);
				}
			}
		}

		public void InsertSequenceDisasterTypes(EDisasterType type)
		{
			if(sequenceDisasterTypes == null)
			{
				sequenceDisasterTypes = new List<EDisasterType> ();
			}

			if (!sequenceDisasterTypes.Contains (type)) 
			{
				sequenceDisasterTypes.Add (type);
			}
		}

		/// <summary>
		/// City id 0 is never recorded, and a repeated id is kept only once.
		/// </summary>
		public void InsertSequenceDamangedCities(int cityId)
		{
			if(sequenceDamagedCities == null)
			{
				sequenceDamagedCities = new List<int> ();
			}

			if (cityId != 0) 
			{
				if(!sequenceDamagedCities.Contains(cityId))
				{
					sequenceDamagedCities.Add (cityId);
				}
			}
		}

		#region ISerializableData

		private string T(SaveLoadItem item)
		{
			return ((int)item).ToString();
		}

		public Dictionary<string, object> Serialize(SerializationContext context)
		{
			Dictionary<string, object> data = new Dictionary<string, object> ();			
			data [T (SaveLoadItem.INITIALREGIONID)] = initialRegionId;
			data [T (SaveLoadItem.DAMAGEDREGIONS)] = damagedRegions;

			// Types are written as ints inside a list of objects, matching how Deserialize reads
			// them back.
			List<object> types = new List<object> ();
			for (int i = 0; i < sequenceDisasterTypes.Count; ++i) 
			{
				types.Add((int)(sequenceDisasterTypes[i]));
			}
			data [T (SaveLoadItem.SEQUENCEDISASTERTYPES)] = types;
			data [T (SaveLoadItem.SEQUENCEDAMAGEDCITIES)] = sequenceDamagedCities;

			// Each count becomes a small dictionary, with K holding the type as an int and V
			// holding the count, since the enum-keyed dictionary is not stored directly.
			List<object> countList = new List<object>();
			foreach (KeyValuePair<EDisasterType, int> kv in sequenceDisasterCounts)
			{
				Dictionary<string, object> t = new Dictionary<string, object>();
				t["K"] = (int)kv.Key;
				t["V"] = kv.Value;
				countList.Add(t);
			}
			data[T(SaveLoadItem.SEQUENCEDISASTERCOUNTS)] = countList;

			return data;
		}

		public void Deserialize (SerializationContext context, CWDictionary<string, object> data)
		{
			initialRegionId = System.Convert.ToInt32 (data [T (SaveLoadItem.INITIALREGIONID)]);

			// An entry that is not a List<object> yields an empty list rather than an error.
			List<object> damagedRegionsValue = data [T (SaveLoadItem.DAMAGEDREGIONS)] as List<object>;
			damagedRegions = new List<int> ();
			for (int i = 0; damagedRegionsValue != null && i < damagedRegionsValue.Count; ++i) 
			{
				damagedRegions.Add (System.Convert.ToInt32(damagedRegionsValue[i]));
			}
			// After copying, the loaded list inside data is emptied, so reading the same data
			// again gives a different result. The cities list below is left intact.
			if (damagedRegionsValue != null)
			{
				damagedRegionsValue.Clear ();
			}

			damagedRegionsValue = data [T (SaveLoadItem.SEQUENCEDISASTERTYPES)] as List<object>;
			sequenceDisasterTypes = new List<EDisasterType> ();
			for (int i = 0; damagedRegionsValue != null && i < damagedRegionsValue.Count; ++i) 
			{
				sequenceDisasterTypes.Add ((EDisasterType)(System.Convert.ToInt32(damagedRegionsValue[i])));
			}
			if (damagedRegionsValue != null)
			{
				damagedRegionsValue.Clear ();
			}

		    damagedRegionsValue = data [T (SaveLoadItem.SEQUENCEDAMAGEDCITIES)] as List<object>;
			sequenceDamagedCities = new List<int> ();
			for (int i = 0; damagedRegionsValue != null && i < damagedRegionsValue.Count; ++i) 
			{
				sequenceDamagedCities.Add (System.Convert.ToInt32(damagedRegionsValue[i]));
			}

			// Counts are cleared and refilled; a later pair with the same K overwrites an earlier
			// one.
			sequenceDisasterCounts.Clear();
			List<object> countList = data[T(SaveLoadItem.SEQUENCEDISASTERCOUNTS)] as List<object>;
			for(int i = 0; countList != null && i < countList.Count; ++i)
			{
				Dictionary<string, object> t = countList[i] as Dictionary<string, object>;
				EDisasterType disasterType = (EDisasterType)System.Convert.ToInt32(t["K"]);
				int c = System.Convert.ToInt32(t["V"]);
				sequenceDisasterCounts[disasterType] = c;
			}
		}

		#endregion
	}
}
