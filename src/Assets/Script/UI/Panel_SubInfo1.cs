/*
 * Fills info page 1 from the parent Panel_Info. For the world it covers every region, otherwise
 * only the current one, and writes temperature, living population, surviving and total city counts
 * and summed pollution into one text.
 */
using System.Collections.Generic;
using Assets.Script.Data;
using Assets.Script.Localization;
using Assets.Script.Manager;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Script.UI
{
    /// <summary>Info page 1: overview of the world or of the region picked in Panel_Info.</summary>
    public class Panel_SubInfo1 : MonoBehaviour
    {
        public Text titleText;
        public Text contentText;

        public void Initialize()
        {
            Panel_Info info = GetComponentInParent<Panel_Info>();
            // The cast lets both branches share one type; a single region is wrapped in a
            // one-element array.
            IEnumerable<Region> regions = info.isWorld ? WorldManager.Instance.GetRegionDictionary().Values : (IEnumerable<Region>)new[] { info.currentRegion };
            long population = 0;
            int cities = 0, alive = 0;
            float pollution = 0f;
            foreach (Region region in regions)
            {
                pollution += region.GetRegionPollutionPoints();
                foreach (SourceNode city in region.sourceNodeDictionary.Values)
                {
                    cities++;
                    // Destroyed cities count toward the total but add no population, so 5 cities
                    // with 1 destroyed show as 4/5.
                    if (!city.GetIsDestroyed())
                    {
                        alive++;
                        population += city.CityHealthPoint;
                    }
                }
            }
            titleText.text = LocalizationManager.Instance.GetText(info.isWorld ? "LOC_World" : "LOC_UI_Ability_Tab_" + info.currentRegion.regionId);
            // The temperature is always the world's, even when a single region is shown.
            contentText.text = string.Format("{0:F1}°C\n{1:N0}\n{2}/{3}\n{4:F0} MT", WorldManager.Instance.WorldTemperature, population, alive, cities, pollution);
        }
    }
}
