using System;
using System.Linq;
using Assets.Script.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Script.UI
{
    /// <summary>One row of the HUD news list: an icon per news kind (and "COP", and one per top news type) and a caption.</summary>
    public class NewsListItem : MonoBehaviour
    {
        public GameObject icons;
        public Text text;

        void Awake()
        {
            foreach (string n in new[] { "COP", NewsListType.LEO.ToString(), NewsListType.BUILD_SHELTER.ToString() }.Concat(Enum.GetNames(typeof(ENewsType))))
            {
                GameObject icon = new GameObject(n);
                icon.transform.SetParent(icons.transform, false);
                icon.SetActive(false);
            }
        }

        /// <summary>Shows the icon of kind and the name of the city (LEO) or region (shelter).</summary>
        public void Setup(string kind, string caption)
        {
            foreach (Transform icon in icons.transform)
            {
                icon.gameObject.SetActive(icon.name == kind);
            }
            text.text = caption;
        }

        public static string CaptionFor(NewsListType type, int id)
        {
            return LocalizationManager.Instance.GetText(type == NewsListType.LEO ? "LOC_City_" + id : "LOC_UI_Ability_Tab_" + id);
        }
    }
}
