/*
 * Loads the achievement table from its CSV on the first request and returns that same list on
 * every later call, so all callers share one cached list and can alter it.
 */
using System.Collections.Generic;

namespace Assets.Script.Plugin.Utilities
{
    /// <summary>The achievements and the end-of-game conditions that earn them.</summary>
    public class AchievementTableConfig : Singleton<AchievementTableConfig>
    {
        private List<AchievementTableItem> m_items;

        public List<AchievementTableItem> GetItemList()
        {
            // A null field means the table has not been read yet; it is read once and kept for the
            // life of the singleton.
            if (m_items == null)
            {
                m_items = ConfigLoader.Instance.LoadTable<AchievementTableItem>("Config/AchievementTable.csv");
            }
            return m_items;
        }
    }

    public class AchievementTableItem
    {
        public int ID;
        public int Scenario;
        /// <summary>Difficulty; 0 = any.</summary>
        public int GameMode;
        public string AchievementID;
        public string TriggerType1;
        public string TriggerOperation1;
        public int TriggerValue1;
        public string TriggerType2;
        public string TriggerOperation2;
        public string TriggerValue2;
    }
}
