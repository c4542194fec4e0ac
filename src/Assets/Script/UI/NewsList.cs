using System.Collections.Generic;
using Assets.Script.Manager;
using UnityEngine;

namespace Assets.Script.UI
{
    /// <summary>The HUD news list: the latest news rows, newest first, as many as the top news list keeps (WorldManager.newsListRows
    /// keeps them with the game).</summary>
    public class NewsList : MonoBehaviour
    {
        public static NewsList Instance;

        public int maxItems = 20;

        private readonly List<NewsListItem> _items = new List<NewsListItem>();

        void Awake()
        {
            Instance = this;
            List<string[]> rows = WorldManager.Instance.newsListRows;
            for (int i = rows.Count - 1; i >= 0; i--)
            {
                AddItem().Setup(rows[i][0], rows[i][1]);
            }
        }

        public void AddNewsListItem(NewsListType type, int id)
        {
            AddRow(type.ToString(), NewsListItem.CaptionFor(type, id));
        }

        /// <summary>A row with the icon of kind (a NewsListType, or an ENewsType for a top news line) and its caption.</summary>
        public void AddRow(string kind, string caption)
        {
            List<string[]> rows = WorldManager.Instance.newsListRows;
            rows.Insert(0, new[] { kind, caption });
            if (rows.Count > maxItems)
            {
                rows.RemoveAt(maxItems);
            }
            AddItem().Setup(kind, caption);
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
