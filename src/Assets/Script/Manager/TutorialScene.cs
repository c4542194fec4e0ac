using System.Collections.Generic;
using Assets.Script.UI;

namespace Assets.Script.Manager
{
    /// <summary>What TutorialScene's inspector holds: the one playable region (1), the disaster tutorial's block,
    /// the cities that get a bubble at the phase change, and the city the fog tutorial frames in each region.</summary>
    public static class TutorialScene
    {
        public static void Fill(WorldManager_Tutorial world)
        {
            world.unlockRegions = new List<int> { 1 };
            world.TutorialDisasterBlockCandidates = new List<int> { 1001 };
            world.phaseChangeBubbleCityList = new List<int> { 101, 102, 103 };
            world.phaseChangeBubbleToken = 5;
        }

        public static void Fill(UIPanelBase panel)
        {
            Panel_NewsHint_Tutorial news = panel as Panel_NewsHint_Tutorial;
            if (news != null)
            {
                news.FocusFogCity = new List<int> { 0, 101, 201, 301, 401, 501, 601 };
            }
        }
    }
}
