/*
 * Single entry point for social services. It activates Google Play Games as Unity's Social.Active
 * platform, creates the achievement and leaderboard managers, and adds a CWFacebook component on a
 * child GameObject. Authenticate runs one sign-in at a time: it shows the loading panel, stores
 * the caller's callback and asks the local user to authenticate. ProcessAuthentication hides the
 * panel, shows a network-error box on failure, and clears the callback before invoking it, so it
 * fires once. Update reports an attempt as failed after a timeout, and mBreakAuthenticate then
 * makes the late platform reply be ignored.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;

namespace Assets.ServiceSocial
{
    using UnityEngine;
    using System;
    using Assets.Script.Plugin.Utilities;

    public class SocialManager : MonoBehaviour
    {
        private static SocialManager _instance = null;

        public static SocialManager Instance
        {
            get
            {
                return SocialManager._instance;
            }
        }

        public ISocialPlatform ActivePlatform
        {
            get
            {
                return Social.Active;
            }
        }

        public ILocalUser LocalUser
        {
            get
            {
                return Social.localUser;
            }
        }

        /// <summary>
        /// This stays null until Initialize runs, which CWFacebook's callbacks check before reading
        /// it.
        /// </summary>
        public CWFacebook facebook = null;
        public LeaderboardMgr leaderboard = null;
        public AchievementMgr achievement = null;

        private Action<bool> mAuthenticateCallBack = null;
        private bool mBreakAuthenticate = false;
        private float mAuthStartTime = 0f;

        /// <summary>
        /// A duplicate removes its whole GameObject. No DontDestroyOnLoad call is made here.
        /// </summary>
        private void Awake()
        {
            if (SocialManager._instance)
            {
                GameObject.Destroy(base.gameObject);
                return;
            }

            SocialManager._instance = this;
        }

        public void Initialize()
        {
            PlayGamesClientConfiguration config = new
                PlayGamesClientConfiguration.Builder()
                .Build();
            PlayGamesPlatform.InitializeInstance(config);
            // recommended for debugging:
            PlayGamesPlatform.DebugLogEnabled = true;
            // Activate the Google Play Games platform
            PlayGamesPlatform.Activate();

            this.achievement = new AchievementMgr();
            this.leaderboard = new LeaderboardMgr();

            GameObject facebook = new GameObject();
            facebook.name = "Facebook";
            facebook.transform.SetParent(this.gameObject.transform);
            this.facebook = facebook.AddComponent<CWFacebook>();
            this.facebook.Initialize();

            // This startup sign-in only prints the outcome. It bypasses ProcessAuthentication, so
            // it shows no panel and invokes no callback.
            this.LocalUser.Authenticate((bool o) =>
                {
                    print("Authenticate" + o);
                });
        }

        /// <summary>
        /// Calls made while an attempt is pending return at once, and their callbacks are never
        /// invoked.
        /// </summary>
        public void Authenticate(Action<bool> callBack)
        {
            if (mAuthenticateCallBack != null)
            {
                return;
            }
            Debug.Log("Authenticate Start");

            Assets.Script.UI.UIGeneralManager.Instance.ShowPanel(Assets.Script.UI.UIPanelType.Ingame_loading, true);

            mAuthenticateCallBack = callBack;
            // Clearing the flag lets the reply to this attempt be processed, after an earlier
            // timeout had set it.
            mBreakAuthenticate = false;

            this.LocalUser.Authenticate(ProcessAuthentication);
            // If the platform answers synchronously, ProcessAuthentication has already cleared the
            // callback, so the timeout check in Update never fires.
            mAuthStartTime = Time.time;
        }

        private void Update()
        {
            // After 8 seconds of game time without a result, the attempt is reported as failed.
            // The flag is set only after that call, and only if the callback started no new attempt,
            // because setting it first would make ProcessAuthentication return early and leave the
            // callback pending.
            if (mAuthenticateCallBack != null && Time.time - mAuthStartTime > 8.0f)
            {
                ProcessAuthentication(false);
                if (mAuthenticateCallBack == null)
                {
                    mBreakAuthenticate = true;
                }
            }
        }

        /// <summary>
        /// When the flag is set, the whole reply is dropped: the panel, the message box and the
        /// callback are all skipped.
        /// </summary>
        private void ProcessAuthentication(bool success)
        {
            if (mBreakAuthenticate)
            {
                return;
            }

            Assets.Script.UI.UIGeneralManager.Instance.ShowPanel(Assets.Script.UI.UIPanelType.Ingame_loading, false);

            if (success)
            {
                string p = "Username: " + this.LocalUser.userName
                    + "\nUser ID: " + this.LocalUser.id
                    + "\nIsUnderage: " + this.LocalUser.underage;

                Debug.Log("Authenticate success!! " + p);
            }
            else
            {
                Assets.Script.UI.UIGeneralManager.MessageBox(
                    Assets.Script.UI.EMBType.MESSAGE,
                    Assets.Script.Localization.LocalizationManager.Instance.GetText("LOC_NetworkError"),
                    Assets.Script.UI.EMBButton.OK
                );
                Debug.Log("Authenticate Failed!!");
            }

            if (mAuthenticateCallBack != null)
            {
                // The callback is copied and cleared before the call, so the callback may start a
                // new Authenticate without being refused as still pending.
                Action<bool> t = mAuthenticateCallBack;
                mAuthenticateCallBack = null;

                t(success);
                Debug.Log("Authenticate call back finished");
            }
        }
    }
}
