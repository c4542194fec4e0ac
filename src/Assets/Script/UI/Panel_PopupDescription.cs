/*
 * A description popup that does nothing when shown and raises OnHideDescriptionPanel each time it
 * hides, so subscribers learn when it has closed.
 */
using System;

namespace Assets.Script.UI
{
    /// <summary>Description popup of a map item; tells its owner when it hides.</summary>
    public class Panel_PopupDescription : UIPanelBase
    {
        public event Action OnHideDescriptionPanel;

        public override UIPanelType GetPanelType()
        {
            return UIPanelType.PopUp_Description;
        }

        public override UITimeType GetTimeType()
        {
            return UITimeType.Normal;
        }

        public override void OnShowPanel()
        {
        }

        public override void OnHidePanel()
        {
            // With no subscribers, hiding just does nothing.
            if (OnHideDescriptionPanel != null)
            {
                OnHideDescriptionPanel();
            }
        }
    }
}
