/*
 * A scene-wide UI manager reached through the static Instance. Awake keeps the first instance and
 * destroys the object of any later one, Initialize resets the panel collections and finds the UI
 * root and its camera, and the static MessageBox overloads show the pop-up message box panel and
 * fill in its fields. The overloads rely on Instance having been set by Awake.
 */
#region USING_DIRECTIVES

using UnityEngine;

#endregion USING_DIRECTIVES

namespace Assets.Script.UI
{
    public class UIGeneralManager : UIManagerBase
    {
        #region STATIC_MEMBER

        public static UIGeneralManager Instance;
        #endregion STATIC_MEMBER

        #region MEMBER_VAR
        public bool needShowSenario = false;
        #endregion MEMBER_VAR
        /*******************
         * METHOD_GROUP
         *******************/
        void Awake()
        {
            // A second manager destroys its own object and returns, leaving Instance pointing at
            // the first.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;
        }

        // Use this for initialization	
        void Start()
        {
        }

        public void Initialize()
        {
            // Fresh collections replace any panels tracked before, so calling this again forgets
            // them.
            allSpawnedPanelList = new System.Collections.Generic.Dictionary<UIPanelType, UIPanelBase>();
            activedPanelList = new System.Collections.Generic.List<UIPanelBase>();

            UIRoot = GameObject.Find("UI").transform;
            // The first Camera found on the UI root or any of its children.
            UICamera = UIRoot.GetComponentInChildren<Camera>();
        }

        public void Reset()
        {
        }

        public static Panel_PopUpMessageBox MessageBox(string title, string message, EMBButton style, EMBType type, bool modal, bool autoClose)
        {
            var panel = Instance.ShowPanel(UIPanelType.PopUp_MessageBox) as Panel_PopUpMessageBox;
            panel.title = title;
            panel.message = message;
            panel.style = style;
            panel.type = type;
            panel.modal = modal;
            panel.autoClose = autoClose;
            return panel;
        }

        /// <summary>
        /// Shortcut overload that always gives a modal, auto-closing box of type MESSAGE.
        /// </summary>
        public static Panel_PopUpMessageBox MessageBox(string title, string message, EMBButton style)
        {
            var panel = Instance.ShowPanel(UIPanelType.PopUp_MessageBox) as Panel_PopUpMessageBox;
            panel.title = title;
            panel.message = message;
            panel.style = style;
            panel.type = EMBType.MESSAGE;
            panel.modal = true;
            panel.autoClose = true;
            return panel;
        }

        /// <summary>
        /// Leaves title untouched; type is first set to MESSAGE and then overwritten, so the
        /// argument is the final type.
        /// </summary>
        public static Panel_PopUpMessageBox MessageBox(EMBType type, string message, EMBButton style)
        {
            var panel = Instance.ShowPanel(UIPanelType.PopUp_MessageBox) as Panel_PopUpMessageBox;
            panel.message = message;
            panel.style = style;
            panel.type = EMBType.MESSAGE;
            panel.modal = true;
            panel.autoClose = true;

            panel.type = type;
            return panel;
        }
    }
}
