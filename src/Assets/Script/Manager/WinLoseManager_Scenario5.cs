/*
 * A scenario variant that reverses the base rules: reaching WinDarkForcePoints dark force points
 * wins, and destroying every region loses. LoseBecauseDestroyCity records which lose path fired so
 * the result text can tell them apart. The base research lose check is tested first.
 */
using Assets.Script.Data;
using Assets.Script.Localization;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.UI;
using DataTrack;
using UnityEngine;
using Assets.Script.Utilities;

namespace Assets.Script.Manager
{
public class WinLoseManager_Scenario5 : WinLoseManager
{
    public bool LoseBecauseDestroyCity;
    [SerializeField]
    public int WinDarkForcePoints = 5000; 

    public override int GetDFP()
    {
        return WinDarkForcePoints;
    }

    public override string GetWinLoseDescription()
    {
        if ( IsWin )
        {
            return LocalizationManager.Instance.GetText("LOC_ResultPage_Content_Win_Scenario4");
        }

        return LocalizationManager.Instance.GetText( LoseBecauseDestroyCity ?
                        "LOC_ResultPage_Content_Lose_Scenario4_2" :
                        "LOC_ResultPage_Content_Lose_Scenario4_1");
    }

    protected override bool _CheckLose()
    {
        if (base._CheckLose())
        {
            // Assigned only when a lose path fires; otherwise it keeps its last value.
            LoseBecauseDestroyCity = false;
            return true;
        }

        bool isAllDestroyed = true;
        foreach (var region in WorldManager.Instance.GetRegionDictionary().Values)
        {
            if (!region.GetRegionDestroyed())
            {

                isAllDestroyed = false;
                break;
            }
        }
        if (isAllDestroyed)
        {
            LoseBecauseDestroyCity = true;
        }

        return isAllDestroyed;
    }

    protected override bool _CheckWin()
    {
        // Checked before the lose test in CheckGameResult, so reaching the threshold wins even if
        // every region fell in that same period.
        if (DarkForceManager.Instance.DarkForcePoints >= WinDarkForcePoints)
        {
            return true;
        }
        return false;
    }
}
}
