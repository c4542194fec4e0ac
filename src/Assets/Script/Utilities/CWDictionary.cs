using System.Collections.Generic;

namespace Assets.Script.Utilities
{
    /// <summary>Dictionary for save data: a missing key reads as default, Add overwrites, a null source is empty.</summary>
    public class CWDictionary<K, V> : Dictionary<K, V>
    {
        public CWDictionary()
        {
        }

        public CWDictionary(Dictionary<K, V> source) : base(source ?? new Dictionary<K, V>())
        {
        }

        public new V this[K key]
        {
            get
            {
                V value;
                return TryGetValue(key, out value) ? value : default(V);
            }
            set { base[key] = value; }
        }

        public new void Add(K key, V value)
        {
            base[key] = value;
        }
    }
}
