/*
 * Leaderboard kinds numbered from 1, three per scenario; LeaderboardMgr sends the member's name as
 * the board id, so renaming one changes its board.
 */
namespace Assets.ServiceSocial
{
    /// <summary>One board per scenario and difficulty: (scenario - 1) * 3 + difficulty.</summary>
    public enum ELeaderboardType
    {
        Scenario1_Easy = 1, Scenario1_Normal, Scenario1_Hard,
        /// <summary>
        /// Scenario2_Normal is 5; Scenario7_Hard is 21.
        /// </summary>
        Scenario2_Easy, Scenario2_Normal, Scenario2_Hard,
        Scenario3_Easy, Scenario3_Normal, Scenario3_Hard,
        Scenario4_Easy, Scenario4_Normal, Scenario4_Hard,
        Scenario5_Easy, Scenario5_Normal, Scenario5_Hard,
        Scenario6_Easy, Scenario6_Normal, Scenario6_Hard,
        Scenario7_Easy, Scenario7_Normal, Scenario7_Hard,
    }
}
