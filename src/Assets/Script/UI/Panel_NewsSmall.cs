/*
 * Shows a small news popup that closes itself after a set time. A caller fills it through
 * SetLayout, which sets the texts, background and backboard and triggers the Play animation, while
 * OnShowPanel records the game time at which it appeared. FixedUpdate and OnClick share one way
 * out: each sets isHideAnimPlayed, stops clicks on clickArea, triggers the Close animation and
 * starts WaitToHide, which after one second asks UIManager to hide the panel. OnShowPanel clears
 * isHideAnimPlayed and cancels any pending WaitToHide, so each showing gets a fresh countdown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Assets.Script.Manager;

namespace Assets.Script.UI
{
    public class Panel_NewsSmall : UIPanelBase
    {
        public Image NewsBackboard;
        public Sprite backboardEvil;
        public Sprite backboardGood;
        public Text TextNewsTitle;
        public Text TextNewsContent;
        public Animator smallnewsAnim;
        public Image BackgroundImage;
        public List<Sprite> backImages;
        /// <summary>
        /// Game time captured in OnShowPanel, from which FixedUpdate measures how long the panel
        /// has been visible.
        /// </summary>
        [HideInInspector]
        public int showGameTime;
        [HideInInspector]
        public int minLastTime;
        /// <summary>
        /// Elapsed game time after which FixedUpdate starts the close. SetLayout sets it,
        /// defaulting to 5.
        /// </summary>
        [HideInInspector]
        public int maxLastTime;
        [HideInInspector]
        public bool isShow;
        /// <summary>
        /// Set once a close has begun, so FixedUpdate does not trigger the Close animation again or
        /// start a second WaitToHide. OnShowPanel clears it.
        /// </summary>
        private bool isHideAnimPlayed = false;
        public CanvasGroup clickArea;

        /// <summary>
        /// 重载此方法返回UI编号
        /// </summary>
        /// <returns></returns>
        public override UIPanelType GetPanelType()
        {
            return UIPanelType.InGame_NewsSmall;
        }
        /// <summary>
        /// 重载此方法，返回时间状态
        /// </summary>
        /// <returns></returns>
        public override UITimeType GetTimeType()
        {
            return UITimeType.Keep;
        }
        /// <summary>
        /// 页面生成时要做的播放动画等事务请写在这里
        /// </summary>
        public override void OnShowPanel()
        {
            SoundManager.PlaySFX("hud_ingame_popup_small");
			showGameTime = TimeManager.Instance.gameTime;
            isShow = true;
            isHideAnimPlayed = false;
            clickArea.blocksRaycasts = true;
            
            // GetTimeType returns Keep, so none of these cases match and the game state is left as
            // it is.
            switch (GetTimeType())
            {
                case UITimeType.StopGame:
                    TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_PAUSE);
                    break;
                case UITimeType.StartGame:
                    TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_START);
                    break;
                case UITimeType.EndGame:
                    TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_END);
                    break;
            }

            // Cancels a WaitToHide left from an earlier showing, so its delayed hide cannot close
            // the panel that was just shown.
            StopAllCoroutines();
		}
        /// <summary>
        /// 页面销毁前做的动画等事务请写在这里
        /// </summary>
        public override void OnHidePanel()
        {
            if (GetTimeType() == UITimeType.StopGame)
            {
                TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
            }
            isShow = false;
        }

        /// <summary>
        /// 更改页面样式
        /// </summary>
        /// <param name="title">标题</param>
        /// <param name="content">正文</param>
        /// <param name="pictureId">背景图ID</param>
        /// <param name="maxLastTime">显示的时间上限</param>
        /// <param name="minLastTime">显示的时间下限</param>
        /// <param name="style">样式</param>
        public void SetLayout (string title,
            string content,
            int pictureId,
            int maxLastTime = 5,
            int minLastTime = 1,
            int style = 0)
        {
            TextNewsTitle.text = title;
            TextNewsContent.text = content;
            this.maxLastTime = maxLastTime;
            this.minLastTime = minLastTime;

            // pictureId indexes backImages directly, and an empty slot falls back to the first
            // sprite in the list.
            if (backImages[pictureId] != null)
            {
                BackgroundImage.sprite = backImages[pictureId];
            }
            else
            {
                BackgroundImage.sprite = backImages[0];
            }
            // Style 0 uses the evil backboard and 1 the good one. Any other value keeps whatever
            // sprite is already assigned.
            switch (style)
            {
                case 0:
                    NewsBackboard.sprite = backboardEvil;
                    break;
                case 1:
                    NewsBackboard.sprite = backboardGood;
                    break;
                default:
                    break;
            }

            smallnewsAnim.SetTrigger("Play");

        }

        private void FixedUpdate()
        {
            //如果显示时间超过上限，执行退出
            if (!isHideAnimPlayed && TimeManager.Instance.gameTime - showGameTime >= maxLastTime)
            {
                isHideAnimPlayed = true;
                clickArea.blocksRaycasts = false;
                smallnewsAnim.SetTrigger("Close");
                StartCoroutine(WaitToHide());
            }
        }

        /// <summary>
        /// 点击退出。
        /// </summary>
        public void OnClick()
        {
            isHideAnimPlayed = true;
            // Turning off raycasts on clickArea stops another click from starting a second close
            // while the animation plays.
            clickArea.blocksRaycasts = false;
            smallnewsAnim.SetTrigger("Close");
            StartCoroutine(WaitToHide());

        }

        /// <summary>
        /// 隐藏。
        /// </summary>
        /// <returns></returns>
        private IEnumerator WaitToHide()
        {
            SoundManager.PlaySFX("hud_ingame_popdown_small");
            // The one-second wait gives the Close animation time to play before the panel is
            // hidden.
            yield return new WaitForSeconds(1f);
            showGameTime = 0;
            UIManager.Instance.ShowPanel(GetPanelType(), false);
        }
    }
}
