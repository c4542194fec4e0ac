using UnityEngine;
using Assets.Script.Manager;

namespace Assets.Script.UI
{
    /// <summary>
    /// Region marker for an active GOVERNMENT_ACTION reaction: the requirement marker's twin, shown while such a
    /// reaction affects the region and closed with its success or fail animation.
    /// </summary>
    public class GovernmentIcon : RequirementIcon
    {
        public void UpdateGAIcon()
        {
            UpdateRRIcon();
        }

        protected override bool _CheckRRState()
        {
            WorldReactionData found = WorldManager.Instance.activeReactionList.FindLast(r => r.type == WorldReactionType.GOVERNMENT_ACTION && r.affectRegionId == regionId);
            if (found == null && wData != null)
            {
                if (completeAnim != null)
                {
                    playAnim = true;
                    completeAnim.SetTrigger(wData.result == WorldReactionData.ResultType.SUCCESS ? "success" : "fail");
                }
                StartCoroutine("HideIconContainer");
                HidePopup();
            }
            wData = found;
            if (playAnim)
                _RealizeIconPosition();
            return found != null;
        }
    }
}
