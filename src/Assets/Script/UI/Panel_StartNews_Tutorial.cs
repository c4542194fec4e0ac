/*
 * Tutorial version of the opening news hint: the same timed animation and two-step text as the
 * regular start news panel. It reports Start_News as its panel type and hides itself under that
 * type. Each step logs a tutorial event to DataTrackBase with a step id (201 on show, 202 on the
 * first click, 203 on the second) and the turns passed. On the second click it does not pick the
 * nearest region: it uses region 1, points the camera at it and makes it the start region. It then
 * opens InGame_TutorialObject before hiding itself.
 */
#region

using System.Collections.Generic;

using Assets.Script.Cameras;
using Assets.Script.Data;
using Assets.Script.Localization;
using Assets.Script.Manager;
using Assets.Script.Plugin.Utilities;

using DataTrack;

using UnityEngine;
using UnityEngine.UI;

#endregion

namespace Assets.Script.UI
{
    public class Panel_StartNews_Tutorial : UIPanelBase
    {
        public Animator hintPanelAnimator;

        public Button CloseButton;

        public Button NextButton;

        public Text TutorialText;

        /// <summary>
        /// Delay in seconds before the hint animation plays; 0 plays it on the first Update.
        /// </summary>
        public float timeShowNews = 0.0f;

        /// <summary>
        /// Set once the animation fires; OnShowPanel clears it so each show plays once.
        /// </summary>
        private bool _isNewsPopuped;

        /// <summary>
        /// 0 before the first OK click and 1 after it; it picks which branch OnClickNewsButtonOk
        /// runs.
        /// </summary>
        private int _sequenceIndex;

        private float _timeCount = 0;

        /// <summary>
        /// Counts only until the animation fires; the &gt;= test means a zero delay plays it at
        /// once.
        /// </summary>
        private void Update()
        {
            if (!_isNewsPopuped)
            {
                _timeCount += Time.deltaTime;
                if (_timeCount >= timeShowNews)
                {
                    SoundManager.PlaySFX("hud_ingame_dialog");

                    hintPanelAnimator.SetTrigger("Play");
                    _timeCount = 0;
                    _isNewsPopuped = true;
                }
            }
        }

        public override UIPanelType GetPanelType()
        {
            return UIPanelType.Start_News;
        }

        public override UITimeType GetTimeType()
        {
            return UITimeType.StartGame;
        }

        public override void OnShowPanel()
        {
            NextButton.gameObject.SetActive(true);
            CloseButton.gameObject.SetActive(false);

            // The month key comes from the month number, e.g. 7 gives "LOC_Month_7". The year from
            // "{0:yyyy}" fills {0} of hint 1, and the month fills {1}.
            string month = LocalizationManager.Instance.GetText("LOC_Month_" + TimeManager.Instance.GameTime.Month);
            string year = string.Format("{0:yyyy}", TimeManager.Instance.GameTime);
            TutorialText.text = string.Format(LocalizationManager.Instance.GetText(UIManager.Instance.Loc_Start_Hint_1), year, month);

            _sequenceIndex = 0;
            _timeCount = 0f;
            _isNewsPopuped = false;

            if (CameraControl.Instance != null)
            {
                CameraControl.Instance.IsInGame = true;
            }
            CameraControl.Instance.InSightseeing = true;
            WorldManager.Instance.IsSequenceStart = true;

            // Step 201 is logged each time the panel is shown, together with the turn count.
            Dictionary<EDataTrackType, object> val = new Dictionary<EDataTrackType, object>();
            val.Add(EDataTrackType.Tutorial_Step_ID, 201);
            val.Add(EDataTrackType.gameTurnNumber, TimeManager.Instance.PassTurns);
            DataTrackBase.Instance.SetEventLog(EDataTrackType.tutorial, val);

            // GetTimeType returns StartGame, so only GAME_START is set here, and OnHidePanel
            // changes no state.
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
                default:
                    break;
            }
        }

        public override void OnHidePanel()
        {
            if (GetTimeType() == UITimeType.StopGame)
            {
                TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
            }
        }

        /// <summary>
        /// Two clicks finish the sequence: the first shows hint 2 and swaps Next for Close, the
        /// second commits the start region.
        /// </summary>
        public void OnClickNewsButtonOk()
        {
            if (_sequenceIndex == 0)
            {
                SoundManager.PlaySFX("hud_ingame_dialog");

                NextButton.gameObject.SetActive(false);
                CloseButton.gameObject.SetActive(true);

                TutorialText.text = LocalizationManager.Instance.GetText(UIManager.Instance.Loc_Start_Hint_2);

                _sequenceIndex++;

                Dictionary<EDataTrackType, object> val = new Dictionary<EDataTrackType, object>();
                val.Add(EDataTrackType.Tutorial_Step_ID, 202);
                val.Add(EDataTrackType.gameTurnNumber, TimeManager.Instance.PassTurns);
                DataTrackBase.Instance.SetEventLog(EDataTrackType.tutorial, val);
            }
            else
            {
                Panel_InGameHUD inGameHUDPanel = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
                inGameHUDPanel.ShowStartRegionHint = true;

                // The tutorial always starts in region 1. Its link point also aims the camera, at
                // CameraControl.MaxSize.
                int id = 1;
                Region proclaimedRegion = WorldManager.Instance.GetRegionDictionary()[id];
                Vector3 position = WorldManager.Instance.GetRegionDictionary()[1].linkPointObject.transform.position;
                CameraControl.Instance.SetCameraLookAt(position, CameraControl.Instance.MaxSize, false);

                CameraControl.Instance.InSightseeing = false;
                WorldManager.Instance.IsSequenceStart = false;
                // Step 203 is logged before the start region is set, so its turn count is read
                // before SetStartRegion runs.
                Dictionary<EDataTrackType, object> val = new Dictionary<EDataTrackType, object>();
                val.Add(EDataTrackType.Tutorial_Step_ID, 203);
                val.Add(EDataTrackType.gameTurnNumber, TimeManager.Instance.PassTurns);
                DataTrackBase.Instance.SetEventLog(EDataTrackType.tutorial, val);
                WorldManager.Instance.SetStartRegion(proclaimedRegion);

                // The tutorial object panel is opened before this panel hides.
                UIManager.Instance.ShowPanel(UIPanelType.InGame_TutorialObject);
                UIManager.Instance.ShowPanel(GetPanelType(), false);
            }
        }
    }
}
