/*
 * Exposes the shop pack table as a dictionary from row ID to row, loaded from its CSV the first
 * time AllData is read and cached afterwards.
 */
using System.Collections.Generic;
using System.Linq;

namespace Assets.Script.Plugin.Utilities
{
    /// <summary>The red planet packs sold in the shop, by row ID.</summary>
    public class RedPlanetShopConfig : Singleton<RedPlanetShopConfig>
    {
        private Dictionary<int, RedPlanetShopItem> m_items;

        public Dictionary<int, RedPlanetShopItem> AllData
        {
            get
            {
                if (m_items == null)
                {
                    // Rows are keyed by ID, so two rows with the same ID make ToDictionary throw
                    // and the load fail.
                    m_items = ConfigLoader.Instance.LoadTable<RedPlanetShopItem>("Config/RedPlanetShop.csv").ToDictionary(i => i.ID);
                }
                return m_items;
            }
        }
    }

    public class RedPlanetShopItem
    {
        public int ID;
        public string Red_Planet_Product_ID;
        public int Red_Planet_Number;
        /// <summary>Sprite name under Resources/UI_Image/Page_IAP.</summary>
        public string Picture;
    }
}
