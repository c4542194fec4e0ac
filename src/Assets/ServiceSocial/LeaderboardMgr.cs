using UnityEngine;

namespace Assets.ServiceSocial
{
    /// <summary>Leaderboards on the active social platform; a board's id is its ELeaderboardType name.</summary>
    public class LeaderboardMgr
    {
        public void ReportScore(int score, ELeaderboardType board)
        {
            Social.ReportScore(score, board.ToString(), success =>
            {
                Debug.Log("Score " + score + " on " + board + ": " + (success ? "reported" : "failed"));
            });
        }

        /// <summary>The platform's leaderboard page; a user not signed in is asked to sign in first.</summary>
        public void ShowLeaderboardUI()
        {
            if (Social.localUser.authenticated) Social.ShowLeaderboardUI();
            else SocialManager.Instance.Authenticate(ok => { if (ok) Social.ShowLeaderboardUI(); });
        }
    }
}
