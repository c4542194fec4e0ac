using UnityEngine;

namespace Assets.Script.UI
{
    /// <summary>Base of every panel: its type, its effect on game time, and what it does when shown, hidden and destroyed.</summary>
    public abstract class UIPanelBase : MonoBehaviour
    {
        public abstract UIPanelType GetPanelType();
        public abstract UITimeType GetTimeType();
        public abstract void OnShowPanel();
        public abstract void OnHidePanel();

        /// <summary>Called by the manager just before the panel is destroyed.</summary>
        public virtual void OnDestroyPanel()
        {
        }
    }
}
