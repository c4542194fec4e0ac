/*
 * Runs an in-game rating prompt: the player picks one to five stars, and after a short delay a
 * follow-up panel opens. Three stars or fewer open one follow-up panel and four or five open the
 * other. The rating button, the network button and the later button each record the outcome and
 * time in ScenarioManager and save it. Each then hides this panel and either ends the tutorial on
 * the result popup, if that popup exists, or quits the game. The star count and the chosen action
 * are each logged through DataTrackBase.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.Localization;
using Assets.Script.SaveLoad;
using Assets.Script.Plugin.Utilities;
using DataTrack;

namespace Assets.Script.UI
{
    public class Panel_RatingPanel : UIPanelBase
    {
        /// <summary>
        /// Kept as a public field, so a value set in the Inspector replaces this initializer.
        /// </summary>
        public string APP_STORE_ADDRESS = "itms-apps://ax.itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?type=Purple+Software&id={0}";
        /// <summary>
        /// The {0} placeholder is filled with ApplicationMgr.Instance.PACKAGE_NAME in
        /// OnClickRating.
        /// </summary>
        public string PLAY_STORE_ADDRESS = "http://play.google.com/store/apps/details?id={0}";
        GameObject starIcon_1;
        GameObject starIcon_2;
        GameObject starIcon_3;
        GameObject starIcon_4;
        GameObject starIcon_5;

        GameObject ratingPanel;
        GameObject confirmPanel_type1;
        GameObject confirmPanel_type2;

        /// <summary>
        /// Last star count chosen in OnClickStars, read later by the countdown coroutine.
        /// </summary>
        int rateResult;
        /// <summary>
        /// Held so a second star click can cancel the pending countdown and restart it.
        /// </summary>
        Coroutine countDownCoroutine;

        public override UIPanelType GetPanelType()
        {
            return UIPanelType.InGame_Rating;
        }

        public override UITimeType GetTimeType()
        {
            return UITimeType.StopGame;
        }

        #region Private
        private void Awake()
        {
            // The lookups depend on these exact child names; if one is missing, FindChild returns
            // null and the .gameObject access throws.
            ratingPanel = transform.FindChild("ratingPanel").gameObject;
            confirmPanel_type1 = transform.FindChild("confirmPanel_type1").gameObject;
            confirmPanel_type2 = transform.FindChild("confirmPanel_type2").gameObject;

            // Only the red overlay inside each star slot is toggled, so a star reads as lit when
            // its overlay is active.
            starIcon_1 = ratingPanel.transform.FindChild("img_star_1/img_red_star").gameObject;
            starIcon_2 = ratingPanel.transform.FindChild("img_star_2/img_red_star").gameObject;
            starIcon_3 = ratingPanel.transform.FindChild("img_star_3/img_red_star").gameObject;
            starIcon_4 = ratingPanel.transform.FindChild("img_star_4/img_red_star").gameObject;
            starIcon_5 = ratingPanel.transform.FindChild("img_star_5/img_red_star").gameObject;
        }

        /// <summary>
        /// Runs on every showing, so a reopened panel starts with no stars lit and only the rating
        /// panel visible.
        /// </summary>
        public override void OnShowPanel()
        {
            //將星星都隱藏起來
            starIcon_1.SetActive(false);
            starIcon_2.SetActive(false);
            starIcon_3.SetActive(false);
            starIcon_4.SetActive(false);
            starIcon_5.SetActive(false);

            //面板開啟時，顯示評分面板並將兩個確認面板隱藏起來
            ratingPanel.SetActive(true);
            confirmPanel_type1.SetActive(false);
            confirmPanel_type2.SetActive(false);
        }

        public override void OnHidePanel()
        {

        }

        #region button Click
        /// <summary>
        /// Lights stars 1 through index and turns off the rest; for example, index 3 lights the
        /// first three. Any other index leaves the stars as they were, but it is still stored and
        /// still starts the countdown.
        /// </summary>
        public void OnClickStars(int index)
        {
            switch (index)
            {
                case 1:
                    starIcon_1.SetActive(true);
                    starIcon_2.SetActive(false);
                    starIcon_3.SetActive(false);
                    starIcon_4.SetActive(false);
                    starIcon_5.SetActive(false);
                    break;
                case 2:
                    starIcon_1.SetActive(true);
                    starIcon_2.SetActive(true);
                    starIcon_3.SetActive(false);
                    starIcon_4.SetActive(false);
                    starIcon_5.SetActive(false);
                    break;
                case 3:
                    starIcon_1.SetActive(true);
                    starIcon_2.SetActive(true);
                    starIcon_3.SetActive(true);
                    starIcon_4.SetActive(false);
                    starIcon_5.SetActive(false);
                    break;
                case 4:
                    starIcon_1.SetActive(true);
                    starIcon_2.SetActive(true);
                    starIcon_3.SetActive(true);
                    starIcon_4.SetActive(true);
                    starIcon_5.SetActive(false);
                    break;
                case 5:
                    starIcon_1.SetActive(true);
                    starIcon_2.SetActive(true);
                    starIcon_3.SetActive(true);
                    starIcon_4.SetActive(true);
                    starIcon_5.SetActive(true);
                    break;
            }

            rateResult = index;

            // Restarting the timer means the follow-up panel appears 0.9 s after the latest click,
            // not the first one.
            if (countDownCoroutine != null)
            {
                StopCoroutine(countDownCoroutine);
            }
            countDownCoroutine = StartCoroutine(CoundDownWhenAfterRate());
        }

        IEnumerator CoundDownWhenAfterRate()
        {
            // WaitForSeconds uses scaled time, so the delay depends on the time scale in effect
            // while this panel is open.
            yield return new WaitForSeconds(0.9f);

            ratingPanel.SetActive(false);

            // With 3 stars the type1 panel opens; with 4 the type2 panel opens.
            if (rateResult <= 3)
            {
                confirmPanel_type1.SetActive(true);
            }
            else {
                confirmPanel_type2.SetActive(true);
            }

            //寫入評分資訊
            Dictionary<EDataTrackType, object> dataDic = new Dictionary<EDataTrackType, object>();
            // The event is logged once per completed countdown, so clicks cancelled by a newer
            // click are not recorded.
            dataDic.Add(EDataTrackType.ratingStars, rateResult);
            DataTrackBase.Instance.SetEventLog(EDataTrackType.Rating, dataDic);

            yield return null;
        }

        public void OnClickRating()
        {
            // The choice and time are saved before the store URL is opened, so they are already
            // written if the app loses focus to the store page.
            ScenarioManager.Instance.lastRatingResult = true;
            ScenarioManager.Instance.lastRatingTime = System.DateTime.Now;
            SaveLoadManager.Instance.Save();

            Application.OpenURL(string.Format(PLAY_STORE_ADDRESS, ApplicationMgr.Instance.PACKAGE_NAME));

            //寫入確認資訊
            Dictionary<EDataTrackType, object> dataDic = new Dictionary<EDataTrackType, object>();
            // The value 0 is only a payload; the key shows which follow-up action the player took.
            dataDic.Add(EDataTrackType.ratingAppStoreReview, 0);
            DataTrackBase.Instance.SetEventLog(EDataTrackType.Rating, dataDic);

            // Calls ShowPanel with false for this panel before deciding how to leave the result
            // flow.
            UIManager.Instance.ShowPanel(GetPanelType(), false);

            // If a result popup panel exists, it is told to end the tutorial. Otherwise ShowPanel
            // is called with false for that popup type and the game is quit.
            Panel_ResultPopup resultPopup = UIManager.Instance.GetPanel(UIPanelType.InGame_ResultPopup) as Panel_ResultPopup;
            if (resultPopup != null)
            {
                resultPopup.EndTutorial();
            }
            else
            {
                UIManager.Instance.ShowPanel(UIPanelType.InGame_ResultPopup, false);

                GameManager.instance.QuitGame();
            }
        }

        /// <summary>
        /// Follows the same steps as OnClickRating, except that no URL is opened and the logged key
        /// is ratingEmailReview.
        /// </summary>
        public void OnClickNetwork()
        {
            ScenarioManager.Instance.lastRatingResult = true;
            ScenarioManager.Instance.lastRatingTime = System.DateTime.Now;
            SaveLoadManager.Instance.Save();

            //寫入確認資訊
            Dictionary<EDataTrackType, object> dataDic = new Dictionary<EDataTrackType, object>();
            dataDic.Add(EDataTrackType.ratingEmailReview, 0);
            DataTrackBase.Instance.SetEventLog(EDataTrackType.Rating, dataDic);

            UIManager.Instance.ShowPanel(GetPanelType(), false);

            Panel_ResultPopup resultPopup = UIManager.Instance.GetPanel(UIPanelType.InGame_ResultPopup) as Panel_ResultPopup;
            if (resultPopup != null)
            {
                resultPopup.EndTutorial();
            }
            else
            {
                UIManager.Instance.ShowPanel(UIPanelType.InGame_ResultPopup, false);

                GameManager.instance.QuitGame();
            }

        }

        /// <summary>
        /// Stores false as the rating result, with the current time, and logs no tracking event; it
        /// then leaves the same way as the other two buttons.
        /// </summary>
        public void OnClickLater()
        {
            ScenarioManager.Instance.lastRatingResult = false;
            ScenarioManager.Instance.lastRatingTime = System.DateTime.Now;
            SaveLoadManager.Instance.Save();

            UIManager.Instance.ShowPanel(GetPanelType(), false);

            Panel_ResultPopup resultPopup = UIManager.Instance.GetPanel(UIPanelType.InGame_ResultPopup) as Panel_ResultPopup;
            if (resultPopup != null)
            {
                resultPopup.EndTutorial();
            }
            else
            {
                UIManager.Instance.ShowPanel(UIPanelType.InGame_ResultPopup, false);

                GameManager.instance.QuitGame();
            }

        }


        #endregion
        #endregion
    }
}
