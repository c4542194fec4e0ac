using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.ServiceSocial
{
    /// <summary>Achievements on the active social platform.</summary>
    public class AchievementMgr
    {
        private List<string> m_completed = new List<string>();

        /// <summary>The ids completed so far; the platform's list is asked for and replaces it when it arrives.</summary>
        public List<string> LoadAchievements()
        {
            Social.LoadAchievements(achievements =>
            {
                if (achievements != null)
                {
                    m_completed = achievements.Where(a => a.completed).Select(a => a.id).ToList();
                }
            });
            return new List<string>(m_completed);
        }

        public void ReportProgress(string achievementID, double progress)
        {
            Social.ReportProgress(achievementID, progress, success =>
            {
                Debug.Log("Achievement " + achievementID + " " + progress + "%: " + (success ? "reported" : "failed"));
                if (success && progress >= 100 && !m_completed.Contains(achievementID))
                {
                    m_completed.Add(achievementID);
                }
            });
        }

        /// <summary>The platform's achievements page; a user not signed in is asked to sign in first.</summary>
        public void ShowAchievementsUI()
        {
            if (Social.localUser.authenticated) Social.ShowAchievementsUI();
            else SocialManager.Instance.Authenticate(ok => { if (ok) Social.ShowAchievementsUI(); });
        }
    }
}
