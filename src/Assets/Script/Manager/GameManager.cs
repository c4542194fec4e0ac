/*
 * Boots and steers a scenario. On Start, a coroutine picks the CSV index file by scenario type and
 * difficulty, loads static data and the object pool, and waits one frame. It then initializes each
 * manager singleton in a fixed order and either starts a new game or loads a save. Every frame,
 * Update drives the camera and the clock through their OnUpdate. NewGame and LoadGame both reset
 * the managers, build state from a fresh or loaded save, rebuild the in-game UI and set
 * WorldManager's game-state flag. EndGame and QuitGame set that flag to END.
 */
using Assets.Script.Cameras;
using Assets.Script.Core;
using Assets.Script.Data;
using Assets.Script.Manager.General;
using Assets.Script.Plugin.DataMasterTool;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Utilities;
using Assets.Script.SaveLoad;
using Assets.Script.TestScripts;
using Assets.Script.UI;
using Assets.Script.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace Assets.Script.Manager
{
    public class GameManager : MonoBehaviour
    {
        #region prefab
        /// <summary>
        /// Instantiated once at the start of _OnInit, before any data is loaded.
        /// </summary>
        public GameObject SimpleObjectPrefab;
        [SerializeField]
        private GameObject DebugCanvasPrefab; //DebugCanvas Prefab!!
        #endregion prefab

        #region public data
        //GS parameter!!
        public String csvInfo_postfix = ".txt";
        /// <summary>
        /// Appended to resourcePath by difficulty, e.g. NORMAL gives
        /// Common/ScenarioInfo/Scenario1.INFO_D2.txt. Tutorials use csvInfo_postfix instead.
        /// </summary>
        public String csvInfo_d1_postfix = "_D1.txt";
        public String csvInfo_d2_postfix = "_D2.txt";
        public String csvInfo_d3_postfix = "_D3.txt";

        public string resourcePath = "Common/ScenarioInfo/Scenario1.INFO";

        public int voteTimePeriod;  //投票時間
        public int rushStagePeriod; //crisis的時間
        public float rushStageThreshold;   //crisis表演的機率
        #endregion public data
        
        private static GameManager m_instance = null;
        public static GameManager instance { get { return m_instance; } }

        private Assets.Script.TestScripts.Test_DebugCanvas _DebugCanvas;
        public Assets.Script.TestScripts.Test_DebugCanvas DebugCanvas
        {
            get
            {
                return _DebugCanvas;
            }
        }

        private void Awake()
        {
            // A duplicate destroys its whole GameObject, so any other components on it go too.
            if (m_instance)
            {
                Destroy(this.gameObject);
            }
            else
                m_instance = this;
        }

        private void Start()
        {
            Initialize();
        }
        
        
        void Update()
        {
            // Start's StartCoroutine runs _OnInit only up to its yield, and the first Update comes
            // before the coroutine resumes. CameraControl and TimeManager therefore get OnUpdate
            // one frame before their Initialize.
            CameraControl.Instance.OnUpdate();
            TimeManager.Instance.OnUpdate();
        }

        public void Initialize()
        {
            StartCoroutine(_OnInit());
        }

        /// <summary>
        /// 載入 CSV Config
        /// </summary>
        private IEnumerator _OnInit()
        {
            GameObject.Instantiate(SimpleObjectPrefab);
            string fileName = resourcePath;

            #region difficulty
            // Tutorials always load the plain .txt index; every other scenario type picks its file
            // by difficulty.
            if (ScenarioManager.Instance.CurrentScenarioType != EScenarioType.TUTORIAL)
            {
                switch (ScenarioManager.Instance.Difficulty)
                {
                    case GameDifficulty.EASY:
                        fileName = fileName + csvInfo_d1_postfix;
                        break;
                    case GameDifficulty.NORMAL:
                        fileName = fileName + csvInfo_d2_postfix;
                        break;
                    case GameDifficulty.HARD:
                        fileName = fileName + csvInfo_d3_postfix;
                        break;
                    default:
                        // An unknown difficulty only logs; fileName keeps no postfix and is loaded
                        // as is.
                        Debug.LogError("No difficulty data input!");
                        break;
                }
            }
            else
            {
                fileName = fileName + csvInfo_postfix;
            }
            #endregion difficulty

            // Static data and the object pool are set up in the same frame as Start; the managers
            // follow after the yield.
            GameDBViewer.Instance.Initialize(fileName); //InitGameDBViewer
            SimpleObjectPool.Instance.Initialize();

            // Waits one frame, so the managers below initialize on the next frame.
            yield return null;

            #region Manager Init
            // The initialization order is fixed here. _Reset uses a different order (CameraControl
            // first) and does not include AIManager.
            UIManager.Instance.Initialize();
            WorldManager.Instance.Initialize();
            AbilityManager.Instance.Initialize();
            DarkForceManager.Instance.Initialize();
            TimeManager.Instance.Initialize();
            DisasterManager.Instance.Initialize();
            SequenceManager.Instance.Initialize();
            NewsManager.Instance.Initialize();
            CharacterManager.Instance.Initialize();
            CameraControl.Instance.Initialize();
            GameSettings.Instance.Initialize();
            DisasterSequenceManager.Instance.Initialize();            
            Assets.Script.AI.AIManager.Instance.Initialize();
            #endregion Manager Init

            #region UI Init
            Intro();

            // Both paths play the same sound connection once the game state is built.
            if (ScenarioManager.Instance.IsStartNewGame)
            {
                NewGame();
                SoundManager.PlayConnection(UIManager.Instance.GetSoundConnection);
            }
            else
            {
                LoadGame();
                SoundManager.PlayConnection(UIManager.Instance.GetSoundConnection);
            }
            
            // Called last, after the new or loaded game is fully set up.
            SceneManager.Instance.OnScenarioInitialized();
            #endregion
        }

        private void _Reset()
        {
            CameraControl.Instance.Reset();
            WorldManager.Instance.Reset();            
            AbilityManager.Instance.Reset();
            DarkForceManager.Instance.Reset();
            UIManager.Instance.Reset();
            TimeManager.Instance.Reset();
            DisasterManager.Instance.Reset();
            SequenceManager.Instance.Reset();
            NewsManager.Instance.Reset();
            CharacterManager.Instance.Reset();
            GameSettings.Instance.Reset();
            DisasterSequenceManager.Instance.Reset();
        }

        public void NewGame()
        {
            // The reset comes first, so the data-track summary, new save and UI are built on
            // cleared managers.
            _Reset();
            DataTrack.DataTrackBase.Instance.GenerateSummaryForNewGame();
            SaveLoadManager.Instance.New(false);
            _ResetGameVisualStates();
            WorldManager.Instance.PM_GameStateFlag = (int)GameStateFlag.START;
            // show title page
            UIManager.Instance.ShowPanel(UIPanelType.Start_News);
            WorldManager.Instance.SwitchSourceIconCanvasBlock(false);
            Play();
        }

        public void Play()
        {

        }

        public void LoadGame()
        {
            _Reset();
            SaveLoadManager.Instance.Load();
            _ResetGameVisualStates();
            // Must follow _ResetGameVisualStates, because it fetches the HUD panel that step
            // shows. The panel is cast with as, so a missing panel leaves null and the HUD call
            // inside throws.
            _LoadUIState();
            // start game                    
            WorldManager.Instance.PM_GameStateFlag = (int)GameStateFlag.GAME;
            Play();

            // Without a chosen start region, the load resumes at the start news panel instead of
            // setting the clock to GAME_ON.
            if (WorldManager.Instance.StartRegionChoosed)
            {
                CameraControl.Instance.SetLoadGamePos();
                TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);

                // Compares the scenario type's underlying value with 0; only that enum member gets
                // the tutorial object panel.
                if ((int)ScenarioManager.Instance.CurrentScenarioType == 0)
                {
                    UIManager.Instance.ShowPanel(UIPanelType.InGame_TutorialObject);
                }
            }
            else
            {
                UIManager.Instance.ShowPanel(UIPanelType.Start_News);
            }
        }

        public void EndGame()
        {
            ScenarioManager.Instance.IsTutorialFinished = true; //在教學可離開選單過或不可存ini檔
            SaveLoadManager.Instance.Save(true);
            WorldManager.Instance.PM_GameStateFlag = (int)GameStateFlag.END;
            TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_END);
        }

        // for PC to quit
        public void QuitGame()
        {
            // Unlike EndGame, quitting does not save and does not change the TimeManager state.
            WorldManager.Instance.PM_GameStateFlag = (int)GameStateFlag.END;
            Intro();
            ScenarioManager.Instance.ExitScenario();
        }
        private void Intro()
        {

        }
        

        #region Reset state
        private void _ResetGameVisualStates()
        {
            // Covers panel types with values 2 through 32, which is 31 types. Types 0, 1 and
            // anything from 33 up are left alone, and types without a live panel are skipped.
            for (int i = 2; i < 33; ++i) //所有遊戲中介面全砍
            {
                var pl =  UIManager.Instance.GetPanel((UIPanelType)i);
                if (pl == null) continue;
                UIManager.Instance.DestroyPanel((UIPanelType)i);
            }

            //靜態UI
            UIManager.Instance.ShowPanel(UIPanelType.InGame_HUD);
            UIManager.Instance.ShowPanel(UIPanelType.InGame_SourceBillboard);
            // Before a start region is chosen, the game-start UI is hidden through UIManager's
            // static helper.
            if (!WorldManager.Instance.StartRegionChoosed) 
            {
                UIManager.ShowHideUIForGameStart(false);
            }

        }
        #endregion Reset state

        private void _LoadUIState()
        {
            // it's aweful to put HUD here, but currently the UI part of
            // game is not stable yet. We will do the organization here
            // after release version 1
            Panel_InGameHUD hudPanel = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
            // Refreshes the HUD temperature bar from WorldManager's upper limit after a load.
            hudPanel.OnUpdateTemperatureBufferBar(WorldManager.Instance.GetUpLimitTemperatureForHUD(), false);
        }
    }
}
