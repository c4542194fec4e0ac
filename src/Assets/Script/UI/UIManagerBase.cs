using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Script.UI
{
    /// <summary>
    /// Base of the UI managers. A panel is made on its first show: a new object named after its type under UIRoot,
    /// carrying the panel class that answers that type, with the values its prefab would hold (slot lists, numbers,
    /// inactive samples, a label under each button). Show activates it and
    /// calls OnShowPanel; hide calls OnHidePanel and deactivates it; DestroyPanel drops it.
    /// </summary>
    public class UIManagerBase : MonoBehaviour
    {
        private static Dictionary<UIPanelType, Type> s_panelClasses;
        /// <summary>Prefab values: slot lists of buttons or texts, or an object's children (field name, count), and plain values by field name.</summary>
        private static readonly Dictionary<string, int> s_slotLists = new Dictionary<string, int>
        {
            { "scenarioButtonList", 8 }, { "DifficultyButtonList", 3 },
            { "btn_tabs", 7 }, { "bottomContainer", 4 }, { "win_title_box_list", 3 }, { "lose_title_box_list", 3 }, { "win_content_box_list", 3 }, { "lose_content_box_list", 3 },
        };
        private static readonly Dictionary<string, object> s_prefabValues = new Dictionary<string, object>
        {
            { "RPGetEffectSpeed", 800f }, { "mailTo", "mailto:" }, { "url", "support@example.com" },
        };
        /// <summary>Static labels of the prefabs: (field name, localization key).</summary>
        private static readonly Dictionary<string, string> s_labels = new Dictionary<string, string> { { "requirementHintText", "LOC_UI_Ability_Requirement_Hint" } };

        protected Dictionary<UIPanelType, UIPanelBase> allSpawnedPanelList = new Dictionary<UIPanelType, UIPanelBase>();
        protected List<UIPanelBase> activedPanelList = new List<UIPanelBase>();
        [HideInInspector]
        public Transform UIRoot;
        [HideInInspector]
        public Camera UICamera;

        /// <summary>null if the panel has not been made (or was destroyed).</summary>
        public UIPanelBase GetPanel(UIPanelType type)
        {
            UIPanelBase panel;
            if (allSpawnedPanelList != null && allSpawnedPanelList.TryGetValue(type, out panel) && panel != null)
            {
                return panel;
            }
            return null;
        }

        /// <summary>Shows (making it if needed) or hides a panel. reShow runs OnShowPanel again on a panel already shown.</summary>
        public UIPanelBase ShowPanel(UIPanelType type, bool show = true, bool reShow = false)
        {
            UIPanelBase panel = GetPanel(type);
            if (!show)
            {
                if (panel != null && panel.gameObject.activeSelf)
                {
                    activedPanelList.Remove(panel);
                    panel.OnHidePanel();
                    panel.gameObject.SetActive(false);
                }
                return panel;
            }

            if (panel == null)
            {
                panel = CreatePanel(type);
            }
            else if (panel.gameObject.activeSelf && !reShow)
            {
                return panel;
            }
            panel.gameObject.SetActive(true);
            activedPanelList.Remove(panel);
            activedPanelList.Add(panel);
            panel.OnShowPanel();
            return panel;
        }

        public void DestroyPanel(UIPanelType type)
        {
            UIPanelBase panel;
            if (allSpawnedPanelList == null || !allSpawnedPanelList.TryGetValue(type, out panel))
            {
                return;
            }
            allSpawnedPanelList.Remove(type);
            activedPanelList.Remove(panel);
            if (panel != null)
            {
                panel.OnDestroyPanel();
                Destroy(panel.gameObject);
            }
        }

        /// <summary>True while a shown panel wants the game paused, the general manager's panels (settings) included.</summary>
        public bool NeedStopTime()
        {
            return activedPanelList.Exists(p => p != null && p.GetTimeType() == UITimeType.StopGame)
                || (this != UIGeneralManager.Instance && UIGeneralManager.Instance != null && UIGeneralManager.Instance.NeedStopTime());
        }

        protected virtual UIPanelBase CreatePanel(UIPanelType type)
        {
            if (UIRoot == null)
            {
                GameObject ui = GameObject.Find("UI");
                UIRoot = ui != null ? ui.transform : transform;
            }
            var go = new GameObject(type.ToString());
            go.transform.SetParent(UIRoot, false);
            var panel = (UIPanelBase)go.AddComponent(GetPanelClass(type));
            foreach (FieldInfo f in panel.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                int count;
                object value;
                if (s_slotLists.TryGetValue(f.Name, out count) && f.GetValue(panel) is GameObject)
                {
                    for (int i = 0; i < count; i++)
                    {
                        new GameObject(f.Name + "_" + i).transform.SetParent(((GameObject)f.GetValue(panel)).transform, false);
                    }
                }
                else if (s_slotLists.TryGetValue(f.Name, out count))
                {
                    Type element = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.GetGenericArguments()[0];
                    Array slots = Array.CreateInstance(element, count);
                    for (int i = 0; i < count; i++)
                    {
                        var slot = new GameObject(f.Name + "_" + i);
                        slot.transform.SetParent(go.transform, false);
                        slots.SetValue(slot.AddComponent(element), i);
                    }
                    f.SetValue(panel, f.FieldType.IsArray ? slots : Activator.CreateInstance(f.FieldType, slots));
                }
                else if (s_prefabValues.TryGetValue(f.Name, out value) && f.FieldType == value.GetType())
                {
                    f.SetValue(panel, value);
                }
                else if (s_labels.ContainsKey(f.Name) && f.GetValue(panel) is GameObject)
                {
                    ((GameObject)f.GetValue(panel)).AddComponent<Text>().text = Assets.Script.Localization.LocalizationManager.Instance.GetText(s_labels[f.Name]);
                }
                else if (f.Name.EndsWith("Sample") && f.GetValue(panel) is GameObject)
                {
                    ((GameObject)f.GetValue(panel)).SetActive(false);
                }
                else if (f.GetValue(panel) is Button && ((Button)f.GetValue(panel)).GetComponentInChildren<Text>() == null)
                {
                    var label = new GameObject("Text");
                    label.transform.SetParent(((Button)f.GetValue(panel)).transform, false);
                    label.AddComponent<Text>();
                }
            }
            allSpawnedPanelList[type] = panel;
            return panel;
        }

        /// <summary>The panel class for a type: the one with the shortest name among those answering it (variants
        /// such as _Tutorial or _Scenario4 are longer); a derived manager may choose a variant.</summary>
        protected virtual Type GetPanelClass(UIPanelType type)
        {
            if (s_panelClasses == null)
            {
                s_panelClasses = new Dictionary<UIPanelType, Type>();
                foreach (Type t in typeof(UIPanelBase).Assembly.GetTypes())
                {
                    if (t.IsAbstract || !typeof(UIPanelBase).IsAssignableFrom(t)) continue;
                    UIPanelType key = ((UIPanelBase)RuntimeHelpers.GetUninitializedObject(t)).GetPanelType();
                    Type known;
                    if (!s_panelClasses.TryGetValue(key, out known) || t.Name.Length < known.Name.Length)
                    {
                        s_panelClasses[key] = t;
                    }
                }
            }
            return s_panelClasses[type];
        }
    }
}
