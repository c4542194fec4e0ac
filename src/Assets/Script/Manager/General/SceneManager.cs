/*
 * Drives scene changes through a single instance: LoadScene checks the requested type against a
 * fixed name table, then a coroutine logs tracking events, fades the loading page out, and loads
 * the intermediate loading scene and then the target scene asynchronously while feeding progress
 * to the page. The current scene type becomes LOADING and then the target. The closing fade-in
 * runs from OnLoadingEnd_Coroutine, which starts right away for the title screen and, for other
 * scenes, only when OnScenarioInitialized is called.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

using DataTrack;
using Assets.Script.UI;
using Assets.Script.Plugin.Utilities;

namespace Assets.Script.Manager.General {
    public class SceneManager : MonoBehaviour
    {
        /// <summary>
        /// Maps each scene type to the Unity scene name that gets loaded; filled once in Awake and
        /// not changed anywhere else in this class.
        /// </summary>
        Dictionary<ESceneType, string> m_SceneName = null;
        /// <summary>
        /// Set to LOADING while the intermediate scene is up, and to the requested type once the
        /// target scene finishes loading.
        /// </summary>
        ESceneType _currentSceneType;
        public delegate void onEndFadeOut();
        /// <summary>
        /// Invoked once per load, after the fade-out wait ends and before the loading scene starts
        /// loading.
        /// </summary>
        public onEndFadeOut OnEndFadeOut;

        private static SceneManager _instance = null;
        public static SceneManager Instance
        {
            get
            {
                return _instance;
            }
        }

		/// <summary>
		/// Uses the dictionary indexer, so a type with no entry throws KeyNotFoundException rather
		/// than returning null.
		/// </summary>
		public string GetSceneName(ESceneType type) {
			return m_SceneName[type];
		}

        public ESceneType GetCurrentSceneType {
            get{
                return _currentSceneType;
            }
        }

        private float m_fTranslateToLoadingSceneProgress;
        private float m_fTranslateToTargetSceneProgress;
        private float m_fTargetSceneInstantiationProgress;

        /// <summary>
        /// Weights the two load phases 30/70, e.g. loading scene done (1) and target half loaded
        /// (0.5) gives 0.3 + 0.35 = 0.65; the page bar uses its own 20/80 split.
        /// </summary>
        public float LoadingProgress {
            get {
                return m_fTranslateToLoadingSceneProgress * 0.3f + m_fTranslateToTargetSceneProgress * 0.7f;    
            }
        }

        /// <summary>
        /// A second instance destroys its own GameObject and returns before building the table, so
        /// the first one keeps the instance slot.
        /// </summary>
        private void Awake()
        {
            if (_instance)
            {
                Destroy(gameObject);
                return;
            }

            _instance = this;

            m_SceneName = new Dictionary<ESceneType, string>();
            m_SceneName.Add(ESceneType.TITLE_SCREEN, "StartScene");
            m_SceneName.Add(ESceneType.TUTORIAL, "TutorialScene");
            m_SceneName.Add(ESceneType.SCENARIO1, "MainScene");
            m_SceneName.Add(ESceneType.SCENARIO2, "Scenario2");
            m_SceneName.Add(ESceneType.SCENARIO3, "Scenario3");
            m_SceneName.Add(ESceneType.SCENARIO4, "Scenario4");
            m_SceneName.Add(ESceneType.SCENARIO5, "Scenario5");
            m_SceneName.Add(ESceneType.SCENARIO6, "Scenario6");
            m_SceneName.Add(ESceneType.SCENARIO7, "Scenario7");
            m_SceneName.Add(ESceneType.LOADING, "LoadingScene");
        }

        public void Initialize()
        {
        }

        /// <summary>
        /// An unmapped type returns silently, so no tracking, fade or load happens.
        /// </summary>
        public void LoadScene(ESceneType eSceneType)
        {
            // invalid scene type
            if (!m_SceneName.ContainsKey(eSceneType))
            {                
				return;
            }

            StartCoroutine(LoadScene_Coroutine(eSceneType));
        }

        IEnumerator LoadScene_Coroutine(ESceneType eSceneType)
        {
            // track load scene
            EDataTrackType eTrackType = EDataTrackType.LoadingScene;
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("TargetScene", eSceneType.ToString());
            DataTrackBase.Instance.SetEventLog(eTrackType, data);

            // show loading page
            UIGeneralManager.Instance.ShowPanel(UIPanelType.Loading_Page, true);
            Panel_LoadingPage loadingPage = UIGeneralManager.Instance.GetPanel(UIPanelType.Loading_Page) as Panel_LoadingPage;
            loadingPage.SetProgress(0);

            // fade out UI
            float fFadeOutTime = loadingPage.FadeOut();
            yield return new WaitForSeconds(fFadeOutTime);

            if (OnEndFadeOut != null){
                OnEndFadeOut();
            }

            // reset progress
            loadingPage.ShowProgress(true);
            m_fTranslateToLoadingSceneProgress = 0;
            m_fTranslateToTargetSceneProgress = 0;
            m_fTargetSceneInstantiationProgress = 0;

            // track to load loading scene
            eTrackType = EDataTrackType.LoadingScene;
            data = new Dictionary<string, object>();
            data.Add("LoadScene", "LoadingScene");
            DataTrackBase.Instance.SetEventLog(eTrackType, data);

            // load Loading scene
            AsyncOperation operation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("LoadingScene");
            while (!operation.isDone)
            {
                m_fTranslateToLoadingSceneProgress = operation.progress;
                // This phase fills only the first 20% of the bar; the bar is then set to 1, and
                // the next loop restarts it at 0.2.
                loadingPage.SetProgress(m_fTranslateToLoadingSceneProgress * 0.2f);
                yield return null;
            }
            loadingPage.SetProgress(1);

            _currentSceneType = ESceneType.LOADING;

            // track to load target scene
            eTrackType = EDataTrackType.LoadingScene;
            data = new Dictionary<string, object>();
            data.Add("LoadTargetScene", eSceneType.ToString());
            DataTrackBase.Instance.SetEventLog(eTrackType, data);

            // load target scene
            operation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(m_SceneName[eSceneType]);
            Debug.Log("===DEBUG: loading begin");
            while (true)
            {
                m_fTranslateToTargetSceneProgress = operation.progress;
                // Maps the target load onto the last 80%, e.g. progress 0.5 shows 0.2 + 0.4 = 0.6;
                // isDone is checked after the update, so the last progress value is recorded
                // before the bar is forced to 1.
                loadingPage.SetProgress(0.2f + m_fTranslateToTargetSceneProgress * 0.8f);
                if (operation.isDone)
                {
                    loadingPage.SetProgress(1);
                    break;
                }
                yield return null;
            }
            Debug.Log("DEBUG: loading end===");

            _currentSceneType = eSceneType;

            // track to start loading target scene
            eTrackType = EDataTrackType.LoadingScene;
            data = new Dictionary<string, object>();
            data.Add("LoadScene", "EndLoad");
            DataTrackBase.Instance.SetEventLog(eTrackType, data);

            // Only the title screen closes the loading page here; other scenes keep it up until
            // OnScenarioInitialized starts the same fade-in.
            if(_currentSceneType == ESceneType.TITLE_SCREEN)
            {
                ApplicationMgr.Instance.StartCoroutine(OnLoadingEnd_Coroutine());
            }
        }                

        /// <summary>
        /// Logs a scenario start event only for new games, then starts the closing fade-in on
        /// ApplicationMgr's object either way.
        /// </summary>
        public void OnScenarioInitialized()
        {
            // track scneario start
            if (ScenarioManager.Instance.IsStartNewGame)
            {                                
                // Picks the tracking type by offsetting from ScenarioA by the scenario's integer
                // value, so both enums have to stay in matching order.
                EDataTrackType eTrackType = (EDataTrackType)((int)EDataTrackType.ScenarioA + (int)(ScenarioManager.Instance.CurrentScenarioType));
                Dictionary<EDataTrackType, object> data = new Dictionary<EDataTrackType, object>()
                {
                    {EDataTrackType.ScenarioDifficulty, ScenarioManager.Instance.Difficulty.ToString()},
                    {EDataTrackType.ScenarioEvent, "Start"}
                };
                DataTrackBase.Instance.SetEventLog(eTrackType, data);
            }

            ApplicationMgr.Instance.StartCoroutine(OnLoadingEnd_Coroutine());
        }

        /// <summary>
        /// Splits the fade-in time into two equal waits: the title menu and its sound are set up
        /// halfway through, and the loading page is hidden only after the full duration.
        /// </summary>
        IEnumerator OnLoadingEnd_Coroutine()
        {
            Panel_LoadingPage loadingPage = UIGeneralManager.Instance.GetPanel(UIPanelType.Loading_Page) as Panel_LoadingPage;
            // fade in target scene UI
            float fFadeInTime = loadingPage.FadeIn();            
            yield return new WaitForSeconds(fFadeInTime * 0.5f);

            if (_currentSceneType == ESceneType.TITLE_SCREEN && UIGeneralManager.Instance != null)
            {
                // Passes the scene type's integer value as the level number.
                SoundManager.Instance.HandleLevel((int)_currentSceneType);
                UIGeneralManager.Instance.ShowPanel(UIPanelType.Start_Menu);                
            }
			yield return new WaitForSeconds(fFadeInTime * 0.5f);
            UIGeneralManager.Instance.ShowPanel(UIPanelType.Loading_Page, false);
        }
    }
}
