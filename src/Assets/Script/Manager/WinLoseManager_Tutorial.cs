/*
 * A tutorial variant where the win needs just one destroyed region among WorldManager's unlocked
 * regions. An empty unlock list never wins, and losing follows the base rule.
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
public class WinLoseManager_Tutorial : WinLoseManager
{
    protected override bool _CheckWin()
    {
        bool isAllDestroyed = false;

        for (int i = 0; i < WorldManager.Instance.unlockRegions.Count; ++i)
        {
            int unlockIndex = WorldManager.Instance.unlockRegions[i];
            // Each unlock index must be a key in the region dictionary, or the lookup throws.
            Region unlockRegion = WorldManager.Instance.GetRegionDictionary()[unlockIndex];

            if (unlockRegion.GetRegionDestroyed())
            {
                isAllDestroyed = true;
                break;
            }
        }
        
        return isAllDestroyed;
    }
}
}
