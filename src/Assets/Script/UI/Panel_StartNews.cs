/*
 * Shows the opening news hint when a game starts. On show it formats localized hint 1 with the
 * game year and month, puts the camera into sightseeing mode and sets the game state from the
 * panel's time type. Update fires the hint animation once after timeShowNews seconds. The first OK
 * click switches to hint 2 and swaps Next for Close. The second click makes the region whose link
 * point is nearest the camera the start region, ends sightseeing and hides the panel.
 */
#region
#region

using System;

#endregion

using Assets.Script.Cameras;
using Assets.Script.Manager;
using Assets.Script.Plugin.Utilities;

using UnityEngine;
using UnityEngine.UI;

#endregion

namespace Assets.Script.UI
{
    public class Panel_StartNews : UIPanelBase
    {
        public Animator hintPanelAnimator;

        public Button CloseButton;

        public Button NextButton;

        public Text TutorialText;

        /// <summary>
        /// Delay in seconds before the hint animation; 0 fires it on the first Update.
        /// </summary>
        public float timeShowNews = 0.0f;

        /// <summary>
        /// Set once the animation has fired, which stops the timer until the next show resets it.
        /// </summary>
        private bool _isNewsPopuped;

        /// <summary>
        /// 0 before the first OK click, 1 after it.
        /// </summary>
        private int _sequenceIndex;
        
        private float _timeCount = 0;

        /// <summary>
        /// The check uses &gt;=, so a delay of 0 plays the animation on the first frame.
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
            
            // The key is built from the month number, e.g. March gives "LOC_Month_3". The year,
            // from the "{0:yyyy}" format, fills {0} of hint 1, and the month fills {1}.
            string month = Localization.LocalizationManager.Instance.GetText("LOC_Month_" + TimeManager.Instance.GameTime.Month);
            string year = String.Format("{0:yyyy}", TimeManager.Instance.GameTime);
            TutorialText.text = String.Format(Localization.LocalizationManager.Instance.GetText(UIManager.Instance.Loc_Start_Hint_1), year, month);

            // Resetting these lets each show replay the sequence from its start.
            _sequenceIndex = 0;
            _timeCount = 0f;
            _isNewsPopuped = false;

            if (CameraControl.Instance != null)
            {
                CameraControl.Instance.IsInGame = true;
            }   
            CameraControl.Instance.InSightseeing = true;
            WorldManager.Instance.IsSequenceStart = true;

            // GetTimeType returns StartGame, so only the GAME_START branch runs, and the StopGame
            // check in OnHidePanel never matches.
            switch (this.GetTimeType())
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
            if(this.GetTimeType() == UITimeType.StopGame)
            {
                TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
            }
        }

        public void OnClickNewsButtonOk()
        {
            if (_sequenceIndex == 0)
            {
                SoundManager.PlaySFX("hud_ingame_dialog");

                NextButton.gameObject.SetActive(false);
                CloseButton.gameObject.SetActive(true);

                TutorialText.text = Localization.LocalizationManager.Instance.GetText(UIManager.Instance.Loc_Start_Hint_2);

                _sequenceIndex++;

            }
            else
            {                
                Panel_InGameHUD inGameHUDPanel = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
                Panel_SourceBillboard sourceBillboardPanel = UIManager.Instance.GetPanel(UIPanelType.InGame_SourceBillboard) as Panel_SourceBillboard;
                inGameHUDPanel.ShowStartRegionHint = true;

                // id 0 means no region has been taken yet, so the first region is kept whatever
                // its distance. Later regions replace it only when strictly closer to the camera;
                // for distances 50, 30 and 40 the loop ends on the 30 region.
                int id = 0;
                float distance = -1;
                foreach (Data.Region region in WorldManager.Instance.GetRegionDictionary().Values)
                {
                    float distToTarget = (region.linkPointObject.transform.position - CameraControl.Instance.targetCamera.transform.position).magnitude;
                    if (id == 0 || distToTarget < distance)
                    {
                        distance = distToTarget;
                        id = region.regionId;
                    }
                }

                var proclaimedRegion = WorldManager.Instance.GetRegionDictionary()[id];
                WorldManager.Instance.SetStartRegion(proclaimedRegion);
                CameraControl.Instance.InSightseeing = false;
                WorldManager.Instance.IsSequenceStart = false;
                UIManager.Instance.ShowPanel(GetPanelType(), false);
            }
        }
    }
}
