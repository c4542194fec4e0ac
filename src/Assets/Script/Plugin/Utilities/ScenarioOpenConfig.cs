using System.Collections.Generic;
using System.Linq;

namespace Assets.Script.Plugin.Utilities
{
    /// <summary>Which scenarios are released (row ID = EScenarioType value).</summary>
    public class ScenarioOpenConfig : Singleton<ScenarioOpenConfig>
    {
        private Dictionary<int, ScenarioOpenItem> m_items;

        /// <summary>null when the scenario has no row.</summary>
        public ScenarioOpenItem GetItem(int scenario)
        {
            if (m_items == null)
            {
                m_items = ConfigLoader.Instance.LoadTable<ScenarioOpenItem>("Config/ScenarioOpen.csv").ToDictionary(i => i.ID);
            }
            ScenarioOpenItem item;
            return m_items.TryGetValue(scenario, out item) ? item : null;
        }
    }

    public class ScenarioOpenItem
    {
        public int ID;
        /// <summary>0 = coming soon.</summary>
        public int Is_Open;
    }
}
