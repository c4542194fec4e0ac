using System.Collections.Generic;
using Assets.Script.Plugin.Utilities;

namespace Assets.Script.Manager
{
    /// <summary>The ambience layers of the game: one per skill learnt, cleared when the game ends.</summary>
    public class InternalSoundManager : Singleton<InternalSoundManager>
    {
        private readonly List<int> m_skillAmbience = new List<int>();

        public void AddSkill(int skillId)
        {
            if (!m_skillAmbience.Contains(skillId))
            {
                m_skillAmbience.Add(skillId);
            }
        }

        public void CleanAmb()
        {
            m_skillAmbience.Clear();
        }
    }
}
