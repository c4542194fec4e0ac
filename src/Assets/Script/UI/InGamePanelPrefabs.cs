using System.Collections.Generic;
using System.Reflection;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Script.UI
{
    /// <summary>What the in-game panels' prefabs hold beyond their plain slots: the city marker's summit panel, the info
    /// pages' tabs, the ability map's six tab positions, one icon slot per ability of the tables and its learn button; the Leo page's icon anchors.</summary>
    public static class InGamePanelPrefabs
    {
        public const float TabWidth = 1000f;

        public static void Fill(UIPanelBase panel)
        {
            if (panel is Panel_AbilityMap)
            {
                FillAbilityMap((Panel_AbilityMap)panel);
            }
            else if (panel is Panel_Info)
            {
                FillInfo((Panel_Info)panel);
            }
            else if (panel is Panel_Leo)
            {
                ((Panel_Leo)panel).IconTrans = Anchors(((Panel_Leo)panel).BehaviourPanel.transform);
            }
            else if (panel is Panel_SourceBillboard)
            {
                GameObject cop = ((Panel_SourceBillboard)panel).SourceIconPrefab.copContainer;
                if (cop.GetComponent<Panel_COP>() == null)
                {
                    cop.AddComponent<Panel_COP>();
                }
            }
        }

        /// <summary>The info pages: a tab for the world and one per region, four page marks.</summary>
        private static void FillInfo(Panel_Info panel)
        {
            panel.btn_tabs = new Button[7];
            for (int i = 0; i < panel.btn_tabs.Length; i++)
            {
                var tab = new GameObject("btn_tab_" + i);
                tab.transform.SetParent(panel.topContainer.transform, false);
                panel.btn_tabs[i] = tab.AddComponent<Button>();
            }
            for (int i = 0; i < 4; i++)
            {
                new GameObject("page_" + i).transform.SetParent(panel.bottomContainer.transform, false);
            }
        }

        private static void FillAbilityMap(Panel_AbilityMap panel)
        {
            var positions = new List<Vector3>();
            var sprites = new List<Sprite>();
            panel.tab_center_points = new List<GameObject>();
            for (int i = 0; i < 6; i++)
            {
                positions.Add(new Vector3(-i * TabWidth, 0f, 0f));
                sprites.Add(new Sprite { name = "continent_" + (i + 1) });
                var center = new GameObject("tab_center_" + (i + 1));
                center.transform.SetParent(panel.transform, false);
                center.transform.localPosition = new Vector3(i * TabWidth, 0f, 0f);
                panel.tab_center_points.Add(center);
            }
            Object.Destroy(panel.ActiveButton.gameObject);
            var button = new GameObject("ActiveButton");
            button.transform.SetParent(panel.transform, false);
            panel.ActiveButton = button.AddComponent<UIActiveButton>();
            SetField(panel, "PanelPositions", positions);
            SetField(panel, "ContinentSprites", sprites);
            panel.IconTrans = Anchors(panel.IconNode.transform);
            foreach (AbilityUIStatic row in StaticDataManager.Instance.Filter<AbilityUIStatic>(r => r.LabelId == 0))
            {
                var slot = new GameObject("slot_" + row.Id);
                slot.transform.SetParent(panel.IconNode.transform, false);
                int region = StaticDataManager.Instance.Get<AbilityCollectionStatic>(row.Id).BelongRegion;
                slot.transform.localPosition = new Vector3((region - 1) * TabWidth + row.UiPosition % 4 * 200f, row.UiPosition / 4 * -150f, 0f);
                var text = new GameObject("text");
                text.transform.SetParent(slot.transform, false);
                text.AddComponent<Text>().text = row.Id.ToString();
            }
        }

        /// <summary>One anchor per icon position of the tables, in a row.</summary>
        private static List<Transform> Anchors(Transform parent)
        {
            var anchors = new List<Transform>();
            int count = 0;
            foreach (AbilityUIStatic row in StaticDataManager.Instance.Filter<AbilityUIStatic>(r => true))
            {
                count = Mathf.Max(count, row.UiPosition + 1);
            }
            for (int i = 0; i < count; i++)
            {
                var anchor = new GameObject("anchor_" + i);
                anchor.transform.SetParent(parent, false);
                anchor.transform.localPosition = new Vector3(i * 200f, 0f, 0f);
                anchors.Add(anchor.transform);
            }
            return anchors;
        }

        private static void SetField(Panel_AbilityMap target, string name, object value)
        {
            typeof(Panel_AbilityMap).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }
    }
}
