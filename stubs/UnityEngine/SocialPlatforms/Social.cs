// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms (the Unity engine and any game service are not
// available here): the sign-in is refused a second after it is asked for, and achievement and score reports are
// recorded and answered false.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        public static ISocialPlatform Active { get; set; } = new Local();
        public static ILocalUser localUser => Active.localUser;
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => Active.ReportProgress(achievementID, progress, callback);
        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
        public static void LoadAchievements(Action<IAchievement[]> callback) => Active.LoadAchievements(callback);
        public static void ShowAchievementsUI() => Active.ShowAchievementsUI();
        public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile { string userName { get; } string id { get; } }
    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
        bool underage { get; }
    }
    public interface IAchievement { string id { get; set; } double percentCompleted { get; set; } bool completed { get; } }
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        void LoadAchievements(Action<IAchievement[]> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }

    /// <summary>The platform of a device with no game service: nobody is signed in.</summary>
    public class Local : ISocialPlatform
    {
        class User : ILocalUser
        {
            public string userName => "";
            public string id => "0";
            public bool authenticated => false;
            public bool underage => false;
            public void Authenticate(Action<bool> callback) => Refuse(callback, Time.realtimeSinceStartup + 1f);
            // The refusal comes a second later, at the end of a frame, as a device's answer does.
            static void Refuse(Action<bool> callback, float at) => Engine.s_endOfFrame.Add(() =>
            {
                if (Time.realtimeSinceStartup < at) { Refuse(callback, at); return; }
                Debug.Log("Social: sign-in is not available");
                callback?.Invoke(false);
            });
        }

        /// <summary>Every report, achievement progress and score, in order ("progress id 100", "score board 12").</summary>
        public static readonly List<string> Reports = new List<string>();
        readonly User m_user = new User();
        public ILocalUser localUser => m_user;
        public void ReportProgress(string achievementID, double progress, Action<bool> callback) { Reports.Add($"progress {achievementID} {progress}"); callback?.Invoke(false); }
        public void ReportScore(long score, string board, Action<bool> callback) { Reports.Add($"score {board} {score}"); callback?.Invoke(false); }
        public void LoadAchievements(Action<IAchievement[]> callback) => callback?.Invoke(new IAchievement[0]);
        public void ShowAchievementsUI() => Debug.Log("Social: not signed in, no achievements to show");
        public void ShowLeaderboardUI() => Debug.Log("Social: not signed in, no leaderboard to show");
    }
}
