/*
 * Looks up global settings by key, reading the whole CSV into a dictionary on the first lookup and
 * answering every later lookup from that dictionary.
 */
using System.Collections.Generic;
using System.Linq;

namespace Assets.Script.Plugin.Utilities
{
    /// <summary>Global key/value settings.</summary>
    public class GlobalValueConfig : Singleton<GlobalValueConfig>
    {
        private Dictionary<string, string> m_values;

        /// <summary>null for an unknown key.</summary>
        public string GetValue(string key)
        {
            if (m_values == null)
            {
                // ToDictionary throws if two rows share a key, and TryGetValue throws for a null
                // key argument.
                m_values = ConfigLoader.Instance.LoadTable<GlobalValueItem>("Config/GlobalValue.csv").ToDictionary(i => i.Key, i => i.Value);
            }
            string value;
            return m_values.TryGetValue(key, out value) ? value : null;
        }

        private class GlobalValueItem
        {
            public string Key;
            public string Value;
        }
    }
}
