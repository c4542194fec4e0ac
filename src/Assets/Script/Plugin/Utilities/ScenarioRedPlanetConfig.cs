using System.Collections.Generic;
using System.Linq;

namespace Assets.Script.Plugin.Utilities
{
    /// <summary>Red planet cost and rewards per scenario (row ID = EScenarioType value).</summary>
    public class ScenarioRedPlanetConfig : Singleton<ScenarioRedPlanetConfig>
    {
        private Dictionary<int, ScenarioRedPlanetItem> m_items;

        /// <summary>null when the scenario has no row.</summary>
        public ScenarioRedPlanetItem GetItem(int scenario)
        {
            if (m_items == null)
            {
                m_items = ConfigLoader.Instance.LoadTable<ScenarioRedPlanetItem>("Config/ScenarioRedPlanet.csv").ToDictionary(i => i.ID);
            }
            ScenarioRedPlanetItem item;
            return m_items.TryGetValue(scenario, out item) ? item : null;
        }
    }

    public class ScenarioRedPlanetItem
    {
        public int ID;
        public int Require_Red_Planet_Number;
        /// <summary>Red planets earned for the first win, indexed by difficulty - 1.</summary>
        public int[] Earn_Red_Planet_Number;
    }
}
