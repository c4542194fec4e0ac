using System.Collections;
using Assets.Script.Cameras;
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
            if (m_booted)
            {
                UIGeneralManager.Instance.UIRoot = ui.transform;
                UIGeneralManager.Instance.UICamera = cam.GetComponent<Camera>();
            }
        }

        /// <summary>
        /// TO BE FILLED BY THE LEAD: the objects of a game scene (MainScene, TutorialScene, Scenario2..7): the UI root,
        /// GameManager and the scene's managers, GameSaveController, SimpleObjectPool...
        /// </summary>
        private void BuildGameScene(string sceneName)
        {
            BuildUIRoot();
        }
    }
}
