using System.Collections;
using System.Collections.Generic;
using Assets.Script.AI;
using Assets.Script.Cameras;
using Assets.Script.GamePlay.Visual;
using Assets.Script.Skill;
using Assets.Script.UI.VFX;
using Assets.Script.Utilities;
using Assets.Script.Localization;
using Assets.Script.UI;
using Assets.ServiceSocial;
using UnityEngine;
using UnitySceneManager = UnityEngine.SceneManagement.SceneManager;

namespace Assets.Script.Manager.General
{
    /// <summary>
    /// The program's start: a persistent singleton placed in the first scene ("StartScene"). It creates the
    /// persistent managers, boots what the title needs, runs the update check and then loads the title through the
    /// loading page; on every scene load it creates the objects that scene holds. It also hosts global coroutines.
    /// </summary>
    public class ApplicationMgr : MonoBehaviour
    {
        public static ApplicationMgr Instance { get; private set; }

        public string PACKAGE_NAME = "com.example.game";

        private bool m_booted;

        private void Awake()
        {
            if (Instance != null)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;
            DontDestroyOnLoad(gameObject);
            UnitySceneManager.sceneLoaded += (scene, mode) => BuildScene(scene.name);
        }

        private void Start()
        {
            // The persistent managers, in the order the title needs them.
            Add<ScenarioManager>();
            Add<SceneManager>();
            Add<UIGeneralManager>();
            Add<SocialManager>();
            Add<LocalNotificationController>();
            Add<SessionManager>();
            Add<CommonManager>();
            StartCoroutine(Boot());
        }

        /// <summary>In the next frame, once the first scene is in place: boots the title's services, runs the update
        /// check and then loads the title through the loading page.</summary>
        private IEnumerator Boot()
        {
            yield return new WaitForEndOfFrame();
            yield return null;
            BuildScene(UnitySceneManager.GetActiveScene().name);
            UIGeneralManager.Instance.Initialize();
            m_booted = true;

            // The global settings exist before the saves are read, so the global file restores the quality.
            GlobalSettings.GetInstance();
            ScenarioManager.Instance.Initialize();
            LocalizationManager.Instance.LoadData();
            SocialManager.Instance.Initialize();
            RefreshShaderLOD();
            DynamicUpdater.Instance.BeginUpdate(() =>
            {
                // The update may have brought a newer config bundle.
                LocalizationManager.Instance.LoadData();
                SceneManager.Instance.LoadScene(ESceneType.TITLE_SCREEN);
            });
        }

        /// <summary>The back key asks whether to quit (the prompt needs the scene's camera rig).</summary>
        private void Update()
        {
            if (m_booted && Input.GetKeyDown(KeyCode.Escape) && CameraControl.Instance != null)
            {
                UIGeneralManager.Instance.ShowPanel(UIPanelType.AskQuit);
            }
        }

        private T Add<T>() where T : Component
        {
            var go = new GameObject(typeof(T).Name);
            go.transform.SetParent(transform, false);
            return go.AddComponent<T>();
        }

        /// <summary>Applies the graphics quality setting.</summary>
        public void RefreshShaderLOD()
        {
            Shader.globalMaximumLOD = GlobalSettings.Instance.IsUseHighQuality ? 600 : 200;
        }

        private void BuildScene(string sceneName)
        {
            if (sceneName == "StartScene" || sceneName == "LoadingScene" || string.IsNullOrEmpty(sceneName))
            {
                BuildUIRoot();
            }
            else
            {
                BuildGameScene(sceneName);
            }
        }

        /// <summary>The scene's "UI" object with its camera, which UIGeneralManager puts its panels under.</summary>
        private void BuildUIRoot()
        {
            if (GameObject.Find("UI") != null)
            {
                return;
            }
            var ui = new GameObject("UI");
            var cam = new GameObject("UICamera");
            cam.transform.SetParent(ui.transform, false);
            cam.AddComponent<Camera>();
            new GameObject("EventSystem", typeof(UnityEngine.EventSystems.EventSystem), typeof(InputNavigator)).transform.SetParent(ui.transform, false);
            if (m_booted)
            {
                UIGeneralManager.Instance.UIRoot = ui.transform;
                UIGeneralManager.Instance.UICamera = cam.GetComponent<Camera>();
            }
        }

        /// <summary>
        /// The objects a game scene holds: the UI root, GameManager with the table index of its scenario, and the
        /// scene's managers, each scenario's variants in place of their base. GameManager's Start boots them.
        /// </summary>
        private void BuildGameScene(string sceneName)
        {
            BuildUIRoot();
            int scenario = sceneName.StartsWith("Scenario") ? int.Parse(sceneName.Substring(8)) : 1;
            bool tutorial = sceneName == "TutorialScene";
            var scene = new GameObject("Game");

            Add(scene, typeof(EventManager));
            Add(scene, typeof(GameDBViewer));
            var landscapes = (LandscapeManager)Add(scene, typeof(LandscapeManager));
            foreach (var list in new[] { landscapes.m_block_grayscale_list, landscapes.m_block_normal_list, landscapes.m_block_desert_list })
            {
                list.Add(new Material());
            }
            Add(scene, typeof(UIManager));
            Add(scene, tutorial ? typeof(WorldManager_Tutorial) : scenario == 4 ? typeof(WorldManager_Scenario4) : typeof(WorldManager));
            if (tutorial) TutorialScene.Fill((WorldManager_Tutorial)WorldManager.Instance);
            Add(scene, scenario == 2 ? typeof(AbilityManager_Scenario2) : typeof(AbilityManager));
            Add(scene, scenario == 2 ? typeof(DarkForceManager_Scenario2) : typeof(DarkForceManager));
            Add(scene, typeof(TimeManager));
            var disasters = (DisasterManager)Add(scene, scenario == 2 ? typeof(DisasterManager_Scenario2) : scenario == 5 ? typeof(DisasterManager_Scenario5) : typeof(DisasterManager));
            disasters.disasterVFXBgPrefabList = new List<SDisasterVFXBg>();
            foreach (EDisasterType type in System.Enum.GetValues(typeof(EDisasterType)))
            {
                disasters.disasterVFXBgPrefabList.Add(new SDisasterVFXBg { type = type });
            }
            Add(scene, typeof(SequenceManager));
            Add(scene, typeof(NewsManager));
            Add(scene, scenario == 4 ? typeof(CharacterManager_Scenario4) : typeof(CharacterManager));
            Add(scene, typeof(CameraControl));
            Add(scene, tutorial ? typeof(WinLoseManager_Tutorial) : scenario == 5 ? typeof(WinLoseManager_Scenario5) : typeof(WinLoseManager));
            Add(scene, typeof(AIManager));
            Add(scene, typeof(HudVFXCanvas));
            Add(scene, typeof(AudioManager));
            Add(scene, typeof(TutorialManagerTemp));
            Add(scene, typeof(GameSaveController));
            Transform hud = WorldManager.Instance.HUDVFXCanvasObj.transform;
            Add(hud.gameObject, typeof(DisasterDamageVFXManager), "DisasterDamageVFXManager");
            Add(hud.gameObject, typeof(DisasterPointVFXManager), "DisasterPointVFXManager");
            Add(hud.gameObject, scenario == 2 ? typeof(DarkForcePointVFXManager_Scenario2) : typeof(DarkForcePointVFXManager), "DarkForcePointVFXManager");
            Add(hud.gameObject, typeof(DisasterHintVFXManager), "DisasterHintVFXManager");

            var game = (GameManager)Add(scene, typeof(GameManager));
            game.SimpleObjectPrefab.AddComponent<SimpleObjectPool>().poolList = PoolList();
            game.resourcePath = "Common/ScenarioInfo/Scenario" + scenario + ".INFO";
        }

        private static Component Add(GameObject parent, System.Type type, string name = null)
        {
            var go = new GameObject(name ?? type.Name);
            go.transform.SetParent(parent.transform, false);
            return go.AddComponent(type);
        }

        /// <summary>The pooled effects the game spawns, each with the component its spawner reads.</summary>
        private static List<SimpleObjectPool.ObjectInfo> PoolList()
        {
            var list = new List<SimpleObjectPool.ObjectInfo>();
            foreach (EPoolObjectType type in System.Enum.GetValues(typeof(EPoolObjectType)))
            {
                var prefab = Resources.Load<GameObject>("Pool/" + type);
                System.Type component = type == EPoolObjectType.CO2_BUBBLE ? typeof(SourceCO2VFX)
                    : type == EPoolObjectType.DISASTER_HIT ? typeof(DisasterHitVFX)
                    : type == EPoolObjectType.VFX_CITY_DESTROY ? typeof(VFXCityDestroy)
                    : type == EPoolObjectType.MONEY_PACK_RING ? typeof(VFXMoneyPack_Ring)
                    : type.ToString().StartsWith("DISASTER_SPREAD") ? typeof(VFXDisasterSpread) : null;
                if (component != null && prefab.GetComponent(component) == null)
                {
                    prefab.AddComponent(component);
                }
                list.Add(new SimpleObjectPool.ObjectInfo { objectType = type, poolSize = 1, prefab = prefab });
            }
            return list;
        }
    }
}
