/*
 * Lists learnt abilities for info page 2. Initialize gathers ability ids from AbilityManager's
 * learnt dictionary, keyed by region, and writes one line per id, with an asterisk until
 * SaveClickedItems has marked it seen. _clickedItems is kept across Initialize calls and cleared
 * only by Init, so seen marks survive page refreshes.
 */
using System.Collections.Generic;
using System.Text;
using Assets.Script.Localization;
using Assets.Script.Manager;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Script.UI
{
    /// <summary>Info page 2: the investments learnt in the world or region; ones not yet seen are marked new.</summary>
    public class Panel_SubInfo2 : MonoBehaviour
    {
        public Text contentText;

        private readonly HashSet<int> _clickedItems = new HashSet<int>();
        private readonly List<int> _shownItems = new List<int>();

        /// <summary>First entry only: starts with nothing seen.</summary>
        public void Init()
        {
            _clickedItems.Clear();
        }

        public void Initialize()
        {
            Panel_Info info = GetComponentInParent<Panel_Info>();
            _shownItems.Clear();
            foreach (var pair in AbilityManager.Instance.LearntAbilityDictionary)
            {
                // The world view takes the ids of every region; otherwise only the entry whose key
                // equals the current region's id.
                if (info.isWorld || pair.Key == info.currentRegion.regionId)
                {
                    _shownItems.AddRange(pair.Value);
                }
            }
            StringBuilder sb = new StringBuilder();
            foreach (int id in _shownItems)
            {
                AbilityUIStatic ui = StaticDataManager.GetInstance().Get<AbilityUIStatic>(id);
                // An id with no AbilityUIStatic row is shown as the number itself.
                sb.AppendLine((_clickedItems.Contains(id) ? "" : "* ") + (ui != null ? LocalizationManager.Instance.GetText(ui.LocName) : id.ToString()));
            }
            contentText.text = sb.ToString();
        }

        /// <summary>Marks the items shown as seen.</summary>
        public void SaveClickedItems()
        {
            // Only the ids gathered by the latest Initialize are marked seen.
            _clickedItems.UnionWith(_shownItems);
        }
    }
}
