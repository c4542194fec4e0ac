/*
 * Drives the dialog shown during the update check and download. Each Show method first calls Reset
 * to hide every state section and both buttons, then enables its own section. The Ask methods
 * enable the confirm and cancel buttons and store a callback, which the click handlers call with
 * true or false. While the Updating section is active, Update writes the downloader's progress as
 * a percentage. Hiding the panel destroys it.
 */
using Assets.Script.Localization;
using Assets.Script.Plugin.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Script.UI
{
    public class Panel_DynamicUpdate : UIPanelBase
    {
        public GameObject CheckingUpdate;
        public GameObject AskUpdate;
        public Text FileSize;
        public GameObject AskAppUpdate;
        public GameObject Updating;
        public Text UpdatingProgress;
        public GameObject AskRetry;
        public GameObject Box;
        public Button CancelButton;
        public Button ConfirmButton;

        /// <summary>
        /// Set only by the Ask methods and kept after a click, so a later click reuses it until
        /// another Ask call replaces it.
        /// </summary>
        private System.Action<bool> m_clickCallBack;

        public override UIPanelType GetPanelType()
        {
            return UIPanelType.Dynamic_Update;
        }

        public override UITimeType GetTimeType()
        {
            return UITimeType.StopGame;
        }

        public override void OnShowPanel()
        {
            Reset();
        }

        public override void OnHidePanel()
        {
            // Hiding destroys the panel through UIGeneralManager, so the next show gets a fresh
            // instance.
            UIGeneralManager.Instance.DestroyPanel(GetPanelType());
        }

        /// <summary>
        /// Leaves Box and FileSize untouched and does not clear the stored callback.
        /// </summary>
        public void Reset()
        {
            CheckingUpdate.SetActive(false);
            AskUpdate.SetActive(false);
            AskAppUpdate.SetActive(false);
            Updating.SetActive(false);
            UpdatingProgress.gameObject.SetActive(false);
            AskRetry.SetActive(false);
            CancelButton.gameObject.SetActive(false);
            ConfirmButton.gameObject.SetActive(false);
        }

        public void End()
        {
            Reset();
            // Unlike Reset, End also hides the outer Box container.
            Box.SetActive(false);
        }

        private void Update()
        {
            if (Updating.activeSelf)
            {
                float progress = Singleton<DynamicUpdater>.Instance.DownloadProgress;
                // Casting truncates, so a progress of 0.456 shows 45%.
                UpdatingProgress.text = string.Format("{0}%", (int)(progress * 100));
            }
        }

        public void ShowCheckingUpdate()
        {
            Reset();
            CheckingUpdate.SetActive(true);
        }

        public void ShowAskUpdate(string fileSize, System.Action<bool> callBack)
        {
            Reset();
            AskUpdate.SetActive(true);
            // The caller-supplied size string fills the localized format's placeholder.
            FileSize.text = string.Format(LocalizationManager.Instance.GetText("LOC_Update_Patch_Size"), fileSize);
            CancelButton.gameObject.SetActive(true);
            ConfirmButton.gameObject.SetActive(true);
            m_clickCallBack = callBack;
        }

        public void ShowAskAppUpdate(System.Action<bool> callBack)
        {
            Reset();
            AskAppUpdate.SetActive(true);
            var text = AskAppUpdate.GetComponent<Text>();
            var desc = LocalizationManager.Instance.GetText("LOC_Update_BigPatch_Description");
            var ggp = LocalizationManager.Instance.GetText("LOC_Update_BigPatch_GooglePlay");
            // The localized store name is inserted into the localized description.
            text.text = string.Format(desc, ggp);
            CancelButton.gameObject.SetActive(true);
            ConfirmButton.gameObject.SetActive(true);
            m_clickCallBack = callBack;
        }

        public void ShowUpdating()
        {
            Reset();
            Updating.SetActive(true);
            UpdatingProgress.gameObject.SetActive(true);
        }

        public void ShowAskRetry(System.Action<bool> callBack)
        {
            Reset();
            AskRetry.SetActive(true);
            CancelButton.gameObject.SetActive(true);
            ConfirmButton.gameObject.SetActive(true);
            m_clickCallBack = callBack;
        }

        public void OnClickConfirm()
        {
            // Reset runs before the callback, so a callback that shows the next state, such as
            // ShowUpdating, is not hidden again afterwards.
            Reset();
            if (m_clickCallBack != null) m_clickCallBack(true);
        }

        public void OnClickCancel()
        {
            Reset();
            if (m_clickCallBack != null) m_clickCallBack(false);
        }
    }
}
