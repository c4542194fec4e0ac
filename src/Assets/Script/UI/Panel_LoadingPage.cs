/*
 * Shows the full-screen loading page with a tip text and a progress bar. OnShowPanel stops sound
 * effects, moves the page to the scene root and marks it DontDestroyOnLoad so it survives scene
 * changes. It also turns its Animator off until FadeOut turns it back on. FadeIn and FadeOut each
 * return the fixed value 1.2.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Script.Manager;

namespace Assets.Script.UI {
public class Panel_LoadingPage : UIPanelBase {
    public Text text_tip;
    public GameObject progress;
    public Text text_progress;
    public Image image_fillAmount;
    public RawImage image_capture;
    private int index;
    private float count;
    public Text loadingStr;

    public override UIPanelType GetPanelType() {
		return UIPanelType.Loading_Page;
	}
	public override UITimeType GetTimeType() {
		return UITimeType.Keep;
	}

    // Update is called once per frame
    void Update() {
    }

    public void OnUpdateTipText(string tipText) {
        text_tip.text = tipText;
    }

    public void ShowProgress(bool bShow) {
        progress.SetActive(bShow);
    }

    /// <summary>
    /// Takes progress as a fraction from 0 to 1. For 0.456 the label shows "45%", because the cast
    /// truncates, and the bar fills to 0.456.
    /// </summary>
    public void SetProgress(float fProgress) {
        text_progress.text = string.Format("{0}%", (int)(fProgress * 100));
		image_fillAmount.fillAmount = fProgress;
    }

    public override void OnShowPanel(){
        SoundManager.StopSFX(); 
        loadingStr.text = Assets.Script.Localization.LocalizationManager.Instance.GetText("LOC_Loading");

        // GetTimeType returns Keep, which matches no case here, so the game state is left as it
        // is.
        switch (GetTimeType())
        {
            case UITimeType.StopGame:
                {
                    TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_PAUSE);
                }
                break;
            case UITimeType.StartGame:
                {
                    TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_START);
                }
                break;
            case UITimeType.EndGame:
                {
                    TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_END);
                }
                break;
        }

		index = 0;
		count = 0f;
        // The page is detached from its UI parent, because DontDestroyOnLoad applies only to root
        // objects.
        this.transform.SetParent(null);
        GameObject.DontDestroyOnLoad(this.gameObject);
        this.GetComponent<Animator>().enabled = false;
    }

    public float FadeOut()
    {
        Animator animator = this.GetComponent<Animator>();
        animator.enabled = true;
        return 1.2f;
    }
    public float FadeIn()
    {
        Animator animator = this.GetComponent<Animator>();
        animator.SetTrigger("FadeIn");
        return 1.2f;
    }

    public override void OnHidePanel(){
    }
}
}
