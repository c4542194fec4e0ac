using System.Collections.Generic;
using UnityEngine;

namespace Assets.Script.UI
{
    /// <summary>The HUD news list: the latest news rows, newest first.</summary>
    public class NewsList : MonoBehaviour
    {
        public static NewsList Instance;

        public int maxItems = 5;

        private readonly List<NewsListItem> _items = new List<NewsListItem>();

        void Awake()
        {
            Instance = this;
        }

        public void AddNewsListItem(NewsListType type, int id)
        {
            AddItem().Setup(type.ToString(), NewsListItem.CaptionFor(type, id));
        }

        /// <summary>A new row for a news popup flying into the list (its "COP" icon is the target).</summary>
        public NewsListItem GetNewsListItem()
        {
            NewsListItem item = AddItem();
            item.Setup("COP", string.Empty);
            return item;
        }

        private NewsListItem AddItem()
        {
            GameObject go = new GameObject("NewsListItem");
            go.transform.SetParent(transform, false);
            go.transform.SetSiblingIndex(0);
            NewsListItem item = go.AddComponent<NewsListItem>();
            _items.Insert(0, item);
            if (_items.Count > maxItems)
            {
                Destroy(_items[maxItems].gameObject);
                _items.RemoveAt(maxItems);
            }
            return item;
        }
    }
}
