// Stand-in for the Google Play Games plug-in (GooglePlayGames, GooglePlayGames.BasicApi; not available here): once
// activated it is the Social platform, on which nobody is ever signed in.
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : UnityEngine.SocialPlatforms.Local
    {
        static PlayGamesPlatform s_instance;
        public static bool DebugLogEnabled { get; set; }
        public static PlayGamesPlatform Instance => s_instance ?? (s_instance = new PlayGamesPlatform());
        public static void InitializeInstance(PlayGamesClientConfiguration configuration) => s_instance = new PlayGamesPlatform();
        public static PlayGamesPlatform Activate() { Social.Active = Instance; return Instance; }
    }
}
