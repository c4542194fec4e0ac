/*
 * Writes info page 3 as one line per entry. For the world it lists each region's localized name,
 * awareness and pollution; otherwise it lists each city of the current region with its pollution.
 */
using System.Text;
using Assets.Script.Data;
using Assets.Script.Localization;
using Assets.Script.Manager;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Script.UI
{
    /// <summary>Info page 3: awareness and pollution of each region (world) or each city (region).</summary>
    public class Panel_SubInfo3 : MonoBehaviour
    {
        public Text contentText;

        public void Initialize()
        {
            Panel_Info info = GetComponentInParent<Panel_Info>();
            StringBuilder sb = new StringBuilder();
            if (info.isWorld)
            {
                foreach (Region region in WorldManager.Instance.GetRegionDictionary().Values)
                {
                    // Awareness 0.35 and pollution 120.4 give a line like "name: 35% / 120 MT".
                    sb.AppendFormat("{0}: {1:P0} / {2:F0} MT\n", LocalizationManager.Instance.GetText("LOC_UI_Ability_Tab_" + region.regionId),
                        region.GetAwarenessPercent, region.GetRegionPollutionPoints());
                }
            }
            else
            {
                foreach (SourceNode city in info.currentRegion.sourceNodeDictionary.Values)
                {
                    // City pollution keeps one decimal, where the region lines round to whole
                    // numbers.
                    sb.AppendFormat("{0}: {1:F1} MT\n", LocalizationManager.Instance.GetText("LOC_City_" + city.m_sourceId), city.PollutionPoints);
                }
            }
            contentText.text = sb.ToString();
        }
    }
}
