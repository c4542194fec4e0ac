using Assets.Script.Cameras;
using Assets.Script.Manager;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using DataTrack;

namespace Assets.Script.UI
{
    /// <summary>
    /// Confirmation popup shown before quitting the game.
    /// </summary>
    public class Panel_AskQuit : UIPanelBase
    {
       

        public Panel_AskQuit()
            : base()
        {

        }

        public override UIPanelType GetPanelType()
        {
            return UIPanelType.AskQuit;
        }

        public override UITimeType GetTimeType()
        {
            return UITimeType.Keep;
        }

        public override void OnShowPanel()
        {
            // Needs a Canvas on the same object. The popup camera is reassigned on every showing.
            Canvas panel = GetComponent<Canvas>();
            panel.worldCamera = CameraControl.Instance.popupCamera;
        }

        public override void OnHidePanel()
        {
            
        }

        /// <summary>
        /// OnClickCancel function: when click cancal, it will close the popup panel.
        /// </summary>
        public void OnClickCancel()
        {
            // Only hides this panel; the game keeps running.
            UIGeneralManager.Instance.ShowPanel(UIPanelType.AskQuit, false, false);         
        }

        /// <summary>
        /// OnClickConfirm function: when ptress confirm, it will quit the game.
        /// </summary>
        public void OnClickConfirm()
        {
            // Application.Quit is ignored when running inside the Unity editor.
            Application.Quit();
        }
    }
}
