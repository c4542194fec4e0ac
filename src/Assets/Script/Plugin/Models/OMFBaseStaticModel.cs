using System;
using System.Collections.Generic;

namespace Assets.Script.Plugin.Models
{
    /// <summary>Base of every static table row, keyed by Id.</summary>
    public abstract class OMFBaseStaticModel
    {
        public int Id { get; set; }

        /// <summary>Sets each property named by a key of the stored record.</summary>
        public void Deserialize(Dictionary<string, object> data)
        {
            foreach (var pair in data)
            {
                var prop = GetType().GetProperty(pair.Key);
                if (prop != null && prop.CanWrite && pair.Value != null)
                {
                    prop.SetValue(this, Convert.ChangeType(pair.Value, prop.PropertyType), null);
                }
            }
        }
    }
}
