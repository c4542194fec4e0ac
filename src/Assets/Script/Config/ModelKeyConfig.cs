/*
 * Builds one case-insensitive lookup from a table key to its row type, where the key is the type
 * name with a trailing Static removed.
 */
using System;
using System.Collections.Generic;
using Assets.Script.Plugin.Models;

namespace Assets.Script.Config
{
    /// <summary>Maps a table key (the sheet name, any case) to its row type.</summary>
    public static class ModelKeyConfig
    {
        public class KeyMapper
        {
            private readonly Dictionary<string, Type> _map = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

            public KeyMapper(params Type[] types)
            {
                foreach (Type t in types)
                {
                    // RegionTableStatic is stored as RegionTable, while DisasterAffectAbilityList
                    // has no suffix and keeps its full name.
                    string name = t.Name.EndsWith("Static") ? t.Name.Substring(0, t.Name.Length - 6) : t.Name;
                    // A later type with the same key replaces an earlier one.
                    _map[name] = t;
                }
            }

            /// <summary>Null for an unknown key.</summary>
            public Type GetValue(string key)
            {
                Type t;
                // Lookup ignores case, so "regiontable" finds RegionTableStatic.
                return key != null && _map.TryGetValue(key, out t) ? t : null;
            }
        }

        public static readonly KeyMapper Mapper = new KeyMapper(
            typeof(GlobalTableStatic), typeof(RegionTableStatic), typeof(RegionCityStatic), typeof(RegionLinkStatic),
            typeof(BlockListStatic), typeof(BlockLandscapeChangeStatic), typeof(CityLinkTableStatic),
            typeof(AbilityCollectionStatic), typeof(AbilityUIStatic), typeof(AbilityGroupStatic),
            typeof(WorldReactionTableStatic), typeof(DisasterTableStatic), typeof(DisasterSequenceStatic),
            typeof(DisasterSequenceInsideBlockStatic), typeof(DisasterAffectAbilityList));
    }
}
