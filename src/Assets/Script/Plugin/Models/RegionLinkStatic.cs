using System.Collections.Generic;
using Assets.Script.Plugin.StaticSync;

namespace Assets.Script.Plugin.Models
{
    /// <summary>A trade link from a region to another through a harbor (Id = harbor id).</summary>
    public class RegionLinkStatic : FEBaseStaticModel, IConfigItem
    {
        public int RegionId { get; set; }
        public int LinkRegionId { get; set; }

        /// <summary>Links of each region, by region id; filled by Load.</summary>
        public static Dictionary<int, List<RegionLinkStatic>> RegionLinks = new Dictionary<int, List<RegionLinkStatic>>();

        /// <summary>Groups the loaded RegionLink sheet by region (both ends), once the sheets are in.</summary>
        public static void Load()
        {
            RegionLinks.Clear();
            if (!StaticDataManager.GetInstance().StaticData.ContainsKey(typeof(RegionLinkStatic)))
            {
                return;
            }
            StaticDataManager.GetInstance().Foreach<RegionLinkStatic>(link =>
            {
                foreach (int region in new[] { link.RegionId, link.LinkRegionId })
                {
                    if (!RegionLinks.ContainsKey(region))
                    {
                        RegionLinks[region] = new List<RegionLinkStatic>();
                    }
                    RegionLinks[region].Add(link);
                }
            });
        }
    }
}
