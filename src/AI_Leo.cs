/*
 * Drives Leo's behaviour tree. Reset loads the "Leo_Main" tree, and Tick runs it only if that load
 * succeeded; the attributed methods are the conditions and actions the tree calls. IsLeoNeedTravel
 * picks the next city by weighted pollution and stores it in NextCityId, which LeoTravel then
 * uses, so the condition must run before the action. SelectStartRegionForLeo uses the same
 * weighting to record a start region once. Serialize and Deserialize save and restore that choice
 * under keys built from the enum's numeric values.
 */
using UnityEngine;
using System;
using behaviac;
using Assets.Script.Utilities;
using System.Collections.Generic;
using Assets.Script.SaveLoad;
using Assets.Script.Data;
using Assets.Script.Manager;

[TypeMetaInfo ("AI_Leo", "")]
public class AI_Leo : Agent {

	enum SaveLoadItem
	{
		STARTREGIONID_LEO,
		ISLEOSTARTREGIONSELECTED,
	};

	/// <summary>
	/// Keys are the enum's integer values as text, so STARTREGIONID_LEO becomes "0" and
	/// ISLEOSTARTREGIONSELECTED becomes "1"; reordering the enum changes the keys that existing
	/// saves use.
	/// </summary>
	private string T(SaveLoadItem item)
	{
		return ((int)item).ToString();
	}

	bool m_btloadResult;
	
	private List<Region> m_affectedRegionList;

	private int NextCityId = -1;
	private int needLearnAbilityId = -1;

	[MemberMetaInfo("m_startRegionId_Leo", "m_startRegionId_Leo")]
	public int m_startRegionId_Leo = 0;

	[MemberMetaInfo("m_isLeoStartRegionSelected", "m_isLeoStartRegionSelected")]
	public bool m_isLeoStartRegionSelected = false;

	// Below are functions for the use of AI framework
	public AI_Leo ()
	{
	}

	[MethodMetaInfo("GetAffectedRegions", "GetAffectedRegions")]
	public void GetAffectedRegions() {
		// Needs m_affectedRegionList to have been created by Reset, or this throws. The Contains
		// check stops duplicates, and the list is not cleared here, so a region stays listed after
		// its points fall to zero until the next Reset.
		foreach (Region region in WorldManager.Instance.GetRegionDictionary().Values) {
			if (region.GetRegionPollutionPoints() > 0 && !m_affectedRegionList.Contains(region)) {
				m_affectedRegionList.Add(region);
			}
		}
		
		if (m_affectedRegionList.Count == 0) {
			UnityEngine.Debug.LogWarning("Can't find any region affected bad habits!");
		}
	}

	[MethodMetaInfo("SortRegionsByAffectedLevel", "SortRegionsByAffectedLevel")]
	public void SortRegionsByAffectedLevel() {
		// Ascending order puts the least affected region first: points 5, 2, 9 sort to 2, 5, 9.
		m_affectedRegionList.Sort(delegate (Region x, Region y) {
			float xCount = x.GetRegionPollutionPoints();
			float yCount = y.GetRegionPollutionPoints();
			return xCount.CompareTo(yCount);
		});
	}
	
	private static System.Comparison<Region> rd;

	[MethodMetaInfo("SelectStartRegionForLeo", "SelectStartRegionForLeo")]
	public int SelectStartRegionForLeo() {
		// The best score starts at 0 and the comparison is strict, so only a source scoring above
		// zero can win, and ties keep the first one met. A destroyed source scores 0. Example: 0.4
		// pollution with region preference 2 scores 0.8 and beats 0.6 with preference 1.
		float pollutionPoint = 0;
		int startSourceId = -1;
		foreach (Region region in WorldManager.Instance.GetRegionDictionary().Values) {
			foreach (SourceNode source in region.sourceNodeDictionary.Values) {
				float tmppollutionPoint = 0;

				if(!source.GetIsDestroyed())
				{
					tmppollutionPoint = source.GetCityPollutionPercent();
				}
				tmppollutionPoint *= WorldManager.Instance.regionPreference[region.regionId];

				if(pollutionPoint < tmppollutionPoint) {
					pollutionPoint = tmppollutionPoint;
					startSourceId = source.m_sourceId;
				}
			}
		}

		SourceNode startSource = null;
		// The region is recorded only on the first call that finds a candidate while Leo is
		// active. Later calls still return the best source id but leave the saved region
		// unchanged. The method returns -1 when no source qualifies.
		if(startSourceId != -1 && !m_isLeoStartRegionSelected && CharacterManager.Instance.LeoShouldActive) {
			startSource = WorldManager.Instance.GetSourceNode(startSourceId);
			m_startRegionId_Leo = startSource.BelongedRegion.regionId;
			m_isLeoStartRegionSelected = true;
		}
		return startSourceId;
	}

	[MethodMetaInfo("IsLeoNeedTravel", "IsLeoNeedTravel")]
	public EBTStatus IsLeoNeedTravel() {
		EBTStatus status = EBTStatus.BT_FAILURE;

		SourceNode currentSource = WorldManager.Instance.GetSourceNode(CharacterManager.Instance.Leo.StaySourceId);

		// Fails when Leo's current stay source cannot be found.
		if(currentSource == null){
			return status;
		}

		// Leo moves only once his current city no longer holds him. A target must be another city
		// that would hold him, and is scored the same way as in SelectStartRegionForLeo.
		if(!IsNeedStayInCity(currentSource)) {

			int tarSourceId = -1;
			float pollutionPoint = 0;

			foreach (Region region in WorldManager.Instance.GetRegionDictionary().Values) {
				foreach (SourceNode source in region.sourceNodeDictionary.Values) {

					if(source.m_sourceId == currentSource.m_sourceId) {
						continue;
					}

					if(!IsNeedStayInCity(source)){
						continue;
					}

					float tmppollutionPoint = 0;
					
					if(!source.GetIsDestroyed())
					{
						tmppollutionPoint = source.GetCityPollutionPercent();
					}
					tmppollutionPoint *= WorldManager.Instance.regionPreference[region.regionId];
					
					if(pollutionPoint < tmppollutionPoint) {
						pollutionPoint = tmppollutionPoint;
						tarSourceId = source.m_sourceId;
					}
				}
			}
			if(tarSourceId != -1) {
				NextCityId = tarSourceId;
				status = EBTStatus.BT_SUCCESS;
			}
			
		}
		return status;
	}

	/// <summary>
	/// Holds Leo while he can still reduce this city's pollution, or while less than the travel
	/// interval (stretched by Slowdown) has passed since LeoTravelTime. For example, an interval of
	/// 10 with Slowdown 0.5 holds him for 15 units. A destroyed city overrides both checks with
	/// false. The time check does not depend on the city, so inside that window every intact city
	/// returns true.
	/// </summary>
	private bool IsNeedStayInCity(SourceNode city)
	{
		bool result = false;
		
		if(city.LeoDecreasePollutionNumber < city.LeoCanDecreasePollutionPoints)
		{
			result = true;
		}
		
		if(TimeManager.Instance.gameTime - CharacterManager.Instance.LeoTravelTime < CharacterManager.Instance.LeoTravelInterval * (1f + CharacterManager.Instance.Leo.Slowdown))
		{
			result = true;
		}
		
		if(city.GetIsDestroyed())
		{
			result = false;
		}
		
		return result;
	}


	[MethodMetaInfo("LeoTravel", "LeoTravel")]
	public EBTStatus LeoTravel() {
		UnityEngine.Debug.Log ("LeoTravel");

		EBTStatus status = EBTStatus.BT_FAILURE;

		// NextCityId is not cleared after travel, so calling this again targets the same city
		// until IsLeoNeedTravel picks a new one.
		if(WorldManager.Instance.GetSourceNode(NextCityId) != null) {

			CharacterManager.Instance.SelectLeoGoto(NextCityId);

			status = EBTStatus.BT_SUCCESS;
		}
		return status;
	}

	[MethodMetaInfo("IsLeoNeedAbility", "IsLeoNeedAbility")]
	public EBTStatus IsLeoNeedAbility() {
		EBTStatus status = EBTStatus.BT_FAILURE;


		return status;
	}

	[MethodMetaInfo("LeoLearnAbility", "LeoLearnAbility")]
	public EBTStatus LeoLearnAbility() {
		UnityEngine.Debug.Log ("LeoLearnAbility");

		EBTStatus status = EBTStatus.BT_FAILURE;

		// Succeeds only when the wanted ability is among the unlocked abilities.
		if(AbilityManager.Instance.UnlockedAbilities.Contains(needLearnAbilityId)) {

			AbilityManager.Instance.GenerateAbility(needLearnAbilityId, true);

			status = EBTStatus.BT_SUCCESS;
		}
		return status;
	}



	///////////////////////////////////////////////////
	///////////////////////////////////////////////////

	public void Initialize()
	{
		Reset();
	}

	public void Reset()
	{
		// Runs the behaviac agent setup before the tree is loaded. If the load fails,
		// m_btloadResult stays false and Tick does nothing.
		Init();

		m_btloadResult = false;

		m_affectedRegionList = new List<Region>();

		string btFilename = "Leo_Main";
		if(btFilename.Length > 0)
		{
			m_btloadResult = btload(btFilename, true);
			if(m_btloadResult)
			{
				btsetcurrent(btFilename);
			}
			else
			{
				UnityEngine.Debug.LogError("Behavior tree data load failed! "+ btFilename);
			}
		}

		// Clearing these lets SelectStartRegionForLeo choose a start region again.
		m_startRegionId_Leo = 0;
		m_isLeoStartRegionSelected = false;
	}
	
	public void Tick()
	{
		if(m_btloadResult)
		{
			btexec();
		}
	}
	
	public Dictionary<string, object> Serialize(SerializationContext context)
	{
		var dict = new Dictionary<string, object>();

		dict[T(SaveLoadItem.STARTREGIONID_LEO)] = m_startRegionId_Leo;
		dict[T(SaveLoadItem.ISLEOSTARTREGIONSELECTED)] = m_isLeoStartRegionSelected;
		
		return dict;
	}
	
	public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
	{
		// Convert accepts whatever boxed numeric or boolean type the save data produced.
		m_startRegionId_Leo = Convert.ToInt32(data[T(SaveLoadItem.STARTREGIONID_LEO)]);
		m_isLeoStartRegionSelected = Convert.ToBoolean(data[T(SaveLoadItem.ISLEOSTARTREGIONSELECTED)]);
	}

}
