using System;
using System.Collections.Generic;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using UnityEngine;

namespace Assets.Script.UI
{
    /// <summary>The in-game scene's UI manager: the scenario's panel variants, music connection, start-of-game UI.</summary>
    public class UIManager : UIManagerBase
    {
        public static UIManager Instance;

        public string Loc_Start_Hint_1 = "LOC_UI_Start_Hint_1";
        public string Loc_Start_Hint_2 = "LOC_UI_Start_Hint_2";

        /// <summary>Guards a save-and-quit or language change in progress.</summary>
        public bool IsProcessing { get; set; }

        void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;
        }

        public void Initialize()
        {
            allSpawnedPanelList = new Dictionary<UIPanelType, UIPanelBase>();
            activedPanelList = new List<UIPanelBase>();
            GameObject ui = GameObject.Find("UI") ?? new GameObject("UI");
            UIRoot = ui.transform;
            UICamera = UIRoot.GetComponentInChildren<Camera>();
        }

        public void Reset()
        {
            IsProcessing = false;
        }

        /// <summary>The sprites the in-game panels' prefabs hold: the news pictures and host faces (blue and red, three
        /// each); the city icon's three pollution tiers for each of three sizes, the destroyed one and three backs;
        /// Scenario4's billboard holds its own Leo and requirement icons.</summary>
        protected override UIPanelBase CreatePanel(UIPanelType type)
        {
            UIPanelBase panel = base.CreatePanel(type);
            TutorialScene.Fill(panel);
            Panel_NewsHint newsHint = panel as Panel_NewsHint;
            if (newsHint != null)
            {
                FillSprites(newsHint.backImages, 8, "News");
                FillSprites(newsHint.expressionImages, 6, "Host");
            }
            Panel_NewsSmall newsSmall = panel as Panel_NewsSmall;
            if (newsSmall != null)
            {
                FillSprites(newsSmall.backImages, 8, "News");
            }
            Panel_SourceBillboard billboard = panel as Panel_SourceBillboard;
            if (panel is Panel_SourceBillboard_Scenario4)
            {
                billboard.LeoIconPrefab = Resources.Load<LeoIcon_Scenario4>("UI/LeoIcon_Scenario4");
                billboard.RequirementIconPrefab = Resources.Load<RequirementIcon_Scenario4>("UI/RequirementIcon_Scenario4");
            }
            if (billboard != null)
            {
                FillSprites(billboard.SourceIconPrefab.newSourceIconImg, 13, "SourceIcon");
            }
            InGamePanelPrefabs.Fill(panel);
            return panel;
        }

        private static void FillSprites(List<Sprite> list, int count, string name)
        {
            for (int i = list.Count; i < count; i++)
            {
                list.Add(new Sprite { name = name + "_" + i });
            }
        }

        /// <summary>The scenario's variant of a panel class when there is one (Panel_NewsHint_Scenario1, ..._Tutorial).</summary>
        protected override Type GetPanelClass(UIPanelType type)
        {
            Type panel = base.GetPanelClass(type);
            EScenarioType scenario = ScenarioManager.Instance.CurrentScenarioType;
            string suffix = scenario == EScenarioType.TUTORIAL ? "_Tutorial" : "_Scenario" + (int)scenario;
            Type variant = panel.Assembly.GetType(panel.FullName + suffix);
            return variant != null && typeof(UIPanelBase).IsAssignableFrom(variant) ? variant : panel;
        }

        /// <summary>The in-game music of the current game phase.</summary>
        public SoundConnection GetSoundConnection
        {
            get { return new SoundConnection("mus_phase" + (int)WorldManager.Instance.CurrentGamePhase); }
        }

        /// <summary>Hides the game controls until the start region is chosen.</summary>
        public static void ShowHideUIForGameStart(bool show)
        {
            Panel_InGameHUD hud = Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
            if (hud != null)
            {
                hud.ShowGameControls(show);
            }
        }
    }
}
