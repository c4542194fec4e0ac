/*
 * A scenario variant of the character manager that changes only which headline accompanies Leo's
 * appearance.
 */
using UnityEngine;
using Assets.Script.UI;
using Assets.Script.Data;

namespace Assets.Script.Manager
{
    public class CharacterManager_Scenario4 : CharacterManager
    {
        protected override void AddNewsToHistory()
        {
            AddLeoAppToTopNews();
            switch (WorldManager.Instance.PM_LeoActionMode)
            {
                case LeoActionMode.CleanCarbon:
                    {
                        AddLeoActionToTopNews(ELocType.LEO_CLEANING_CARBON);
                        break;
                    }
                case LeoActionMode.Awareness:
                    {
                        AddLeoActionToTopNews(ELocType.LEO_RISING_AWARENESS);
                        break;
                    }
                case LeoActionMode.Lab:
                    {
                        AddLeoActionToTopNews(ELocType.LEO_BUILDING_LAB);
                        break;
                    }
                // Unlike the base class, Terminator mode reports the lab-building headline instead
                // of the rising-awareness one; every other mode matches the base class.
                case LeoActionMode.Terminator:
                    {
                        AddLeoActionToTopNews(ELocType.LEO_BUILDING_LAB);
                        break;
                    }
            }
        }
    }

}
