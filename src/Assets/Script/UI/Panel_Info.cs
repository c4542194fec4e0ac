/*
 * Drives a three-page information carousel with region tabs. OnShowPanel pauses the game, resets
 * all scroll state, sizes the content strip to three page widths, and selects the tab of the
 * region currently chosen in WorldManager. Buttons and drags choose a target x position, and
 * Update slides the strip toward it. When the slide ends, ChangeOrder reorders the page siblings
 * so the current page sits in the middle, then snaps the strip back to -1280. This gives endless
 * circular paging with only three children.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Script.UI {
public class Panel_Info : UIPanelBase {
    private const float m_fPageOriginalWidth = 1280f;//the resize width of a page

    /// <summary>
    /// Strip x positions that show the first, second and third child; -1280 (pos2) is the resting
    /// position.
    /// </summary>
    private const int pos1 = 0;
    private const int pos2 = -1280;
    private const int pos3 = -2560;
    private int currentPage = 1; //當前是哪一個分頁
    /// <summary>
    /// Page count used for the modular page arithmetic; adding 1 moves forward and adding 2 moves
    /// back one page, modulo 3.
    /// </summary>
    private int m_nPageNum = 3;
    public Panel_SubInfo1 panel1;
    public Panel_SubInfo2 panel2;
    public Panel_SubInfo3 panel3;
	
	public GameObject topContainer;
	public Button[] btn_tabs;
	public Button btn_close;
    public bool isFindCity = false;
	
	public Assets.Script.Data.Region currentRegion;
	private int currentTab;
	public bool isWorld;
    public GameObject ScrollContent;
    private float posPrev;
    private float posNow;
    private float currentSpeed;
    private bool go = false;
    private float posDest;		public RectTransform contentTran;
    private float posBefore;

    /// <summary>
    /// Target x that Update slides the content toward while m_bContentPosAdjust is set.
    /// </summary>
    private float m_fConentTargetPosX = (-1) * m_fPageOriginalWidth; //接下來要停留的目標
    /// <summary>
    /// Slide speed in units per second; at 3840 a one-page move of 1280 takes about a third of a
    /// second.
    /// </summary>
    public int Pos_Adjust_Speed = 3840;		private bool firstOpen = true;//first time to open panel

    /// <summary>
    /// Index 0-2 of the logical page shown in the middle; ChangeOrder uses it to choose the sibling
    /// order and the bottom indicator.
    /// </summary>
    public int m_nCurrentPageNum = 0; //目前內容的頁碼
    private int m_nPreviousPageNum = 0;//上一個內容的頁碼
    private bool m_bContentPosAdjust;
    private float m_fPrevContentPosX;
    /// <summary>
    /// Horizontal content speed in units per second, measured each frame in Update and read by
    /// OnEndDrag to detect a flick.
    /// </summary>
    private float m_fCurrentScrollVelocity;

	public Text txt_page;
	private int prevPageForOrder;
	

	
	public GameObject bottomContainer;
	private bool isChange;
	public GameObject img_gray;
	private bool isTutorial;

	/// <summary>
	/// True from a tab click until InitialPanel2 finishes; OnClickTab refuses clicks meanwhile so
	/// two coroutines never overlap.
	/// </summary>
	public bool isFirstEnterPanel2 = true;		public bool panel2Initializing = false;
    /// <summary>
    /// A drag released faster than this speed counts as a flick and turns one page regardless of
    /// where the strip stopped.
    /// </summary>
    public float ScrollRectVelocityThreshold = 768;

	// Use this for initialization
	void Start () {
    }

    /// <summary>
    /// The tutorial check must come first, because img_gray shows only in the
    /// tutorial scenario.
    /// </summary>
    public override void OnShowPanel() {
        if (Assets.Script.Manager.General.ScenarioManager.Instance.CurrentScenarioType == Assets.Script.Manager.General.EScenarioType.TUTORIAL) {
            isTutorial = true;
        } else {
            isTutorial = false;
        }
        img_gray.gameObject.SetActive(isTutorial);

		// An ended game keeps its state; otherwise the StopGame time type pauses it while the
		// panel is open.
		if(Assets.Script.Manager.TimeManager.Instance.GetGameState() != Assets.Script.Manager.TimeManager.EGameState.GAME_END)
		{			switch (GetTimeType())
	        {
	            case UITimeType.StopGame:
	                Assets.Script.Manager.TimeManager.Instance.SetGameState(Assets.Script.Manager.TimeManager.EGameState.GAME_PAUSE);
	                break;
	            case UITimeType.StartGame:
	                Assets.Script.Manager.TimeManager.Instance.SetGameState(Assets.Script.Manager.TimeManager.EGameState.GAME_START);
	                break;
	            case UITimeType.EndGame:
	                Assets.Script.Manager.TimeManager.Instance.SetGameState(Assets.Script.Manager.TimeManager.EGameState.GAME_END);
	                break;
	        }
        }

        // Reset sets currentTab to 0 and clears every tab highlight, so the OnClickTab below only
        // has to light the new tab.
        Reset();
        m_nCurrentPageNum = 0;
        m_bContentPosAdjust = false;
        Vector2 sizeDelta = contentTran.sizeDelta;
        // The strip is three page widths wide: 3 × 1280 = 3840.
        sizeDelta.Set(m_fPageOriginalWidth * m_nPageNum, sizeDelta.y);
        contentTran.sizeDelta = sizeDelta;
        Vector2 localPosition = contentTran.localPosition;
        localPosition.Set(-1280f, localPosition.y); ;
        contentTran.localPosition = localPosition;
        // Forces the ChangeOrder call below to reorder the pages even though no page change was
        // recorded.
        firstOpen = true;




        // With no region selected (-1), the World tab (0) opens.
        OnClickTab(Mathf.Max(0, (int)Assets.Script.Manager.WorldManager.Instance.GetCurrentSelectRegion()));


        ChangeOrder();
	}

	    public override void OnHidePanel() {
	        // Resumes play only if this panel paused it and the game has not ended in the
	        // meantime.
	        if(Assets.Script.Manager.TimeManager.Instance.GetGameState() != Assets.Script.Manager.TimeManager.EGameState.GAME_END && GetTimeType() == UITimeType.StopGame){
	            Assets.Script.Manager.TimeManager.Instance.SetGameState(Assets.Script.Manager.TimeManager.EGameState.GAME_ON);
	        }
	    }


	    public override UITimeType GetTimeType(){
	        return UITimeType.StopGame;
	    }

    public override UIPanelType GetPanelType() {
        return UIPanelType.InGame_Info;
    }


	// the city list tabs
    public void OnClickTab(int index) {

        // When isTutorial is set, only tab 1 is accepted. Clicks are also ignored while panel2 is
        // still initializing.
        if((index != 1 && isTutorial) || panel2Initializing){                        return;
        }

        SoundManager.PlaySFX("ui_tab", false, 0f, float.MaxValue, float.MaxValue, default(Vector3), (SoundManager.SongCallBack)null, SoundDuckingSetting.DoNotDuck, 0f, 1f);

		ClickTabVfx(index, currentTab);
		
		currentTab = index;

            // "0" means "World"
            if (index == 0) {
                isWorld = true;
            }
            else {
                isWorld = false;
                currentRegion = Assets.Script.Manager.WorldManager.Instance.GetRegionDictionary()[index];
            }

		panel1.Initialize();

		// panel2 is initialized one frame later by the coroutine, and this flag blocks further tab
		// clicks until then.
		panel2Initializing = true;
		StartCoroutine(InitialPanel2());

		panel3.Initialize();		
		
		//init pos former siblings of the list to the left
		Vector2 sizeDelta = contentTran.localPosition;
        sizeDelta.Set(-1280f, sizeDelta.y); ;
		contentTran.localPosition = sizeDelta;    }

    /// <summary>
    /// Waits one frame, then initializes panel2. Init runs only on the first entry ever, because
    /// Reset never sets isFirstEnterPanel2 back; Initialize runs on every tab click.
    /// </summary>
    IEnumerator InitialPanel2() {
		yield return null;
		if(isFirstEnterPanel2){
			panel2.Init();				
		}
		isFirstEnterPanel2 = false;
        panel2.Initialize();

		panel2Initializing = false;

	}

	// change the color of the tab
	private void ClickTabVfx(int newTab, int oldTab) {

	    btn_tabs[oldTab].transform.FindChild("Text_selected").gameObject.SetActive(false);
		btn_tabs[oldTab].transform.FindChild("Selected_A").gameObject.SetActive(false);

        btn_tabs[newTab].transform.FindChild("Text_selected").gameObject.SetActive(true);
		btn_tabs[newTab].transform.FindChild("Selected_A").gameObject.SetActive(true);

	}
		public void OnClickClose() {
        // panel2's clicked items are saved before the panel hides.
        panel2.SaveClickedItems();

		// The close sound plays only when isFindCity is false.
		if(!isFindCity){
            SoundManager.PlaySFX("ui_close", false, 0f, float.MaxValue, float.MaxValue, default(Vector3), (SoundManager.SongCallBack)null, SoundDuckingSetting.DoNotDuck, 0f, 1f);

		}
        UIManager.Instance.ShowPanel(GetPanelType(), false);
	}



	//左側page按點
	public void OnClickLeft()
    {
        SoundManager.PlaySFX("ui_tab", false, 0f, float.MaxValue, float.MaxValue, default(Vector3), (SoundManager.SongCallBack)null, SoundDuckingSetting.DoNotDuck, 0f, 1f);
        m_bContentPosAdjust = true;
        // Going back one page is +2 mod 3: from page 0 this gives page 2. Target 0 slides the
        // strip right so the left child comes into view.
        m_nCurrentPageNum = (m_nCurrentPageNum + 2) % m_nPageNum;
        m_fConentTargetPosX = 0;

		isChange = true;
    }

	//右側page按點
    public void OnClickRight() 
    {
        SoundManager.PlaySFX("ui_tab", false, 0f, float.MaxValue, float.MaxValue, default(Vector3), (SoundManager.SongCallBack)null, SoundDuckingSetting.DoNotDuck, 0f, 1f);
        m_bContentPosAdjust = true;
        // From page 2 this gives (2 + 1) % 3 = 0. Target -2560 brings the right child into view.
        m_nCurrentPageNum = (m_nCurrentPageNum + 1) % m_nPageNum;
        m_fConentTargetPosX = -2560;
        isChange = true;
		
    }

	//reset all attribute
	private void Reset(){
		currentPage = 1;
		currentTab = 0;
        posPrev = 0;
        posNow = 0;
        currentSpeed = 0;
        go = false;
        posDest = 0;		posBefore = 0;
        m_nPageNum = 3;
        m_nPreviousPageNum = 0;
        m_bContentPosAdjust = false;
        m_fConentTargetPosX = (-1) * m_fPageOriginalWidth;
        m_fPrevContentPosX = 0;
        m_fCurrentScrollVelocity = 0;		prevPageForOrder = 0;
		firstOpen = true;
		isChange = false;
		for(int i = 0 ; i < btn_tabs.Length; i++){
			btn_tabs[i].transform.FindChild("Text_selected").gameObject.SetActive(false);
			btn_tabs[i].transform.FindChild("Selected_A").gameObject.SetActive(false);
		}

	}

	
	// Update is called once per frame
	void Update () { 
		//按左右鍵後，位置會有緩動的效果
        if (m_bContentPosAdjust) {
            float fPosX = contentTran.anchoredPosition.x;
            float fAdjustDis = Time.deltaTime * Pos_Adjust_Speed;
            // The direction comes from comparing the target with the current x. Each frame moves
            // the strip deltaTime × Pos_Adjust_Speed, and it stops exactly on the target once it
            // reaches or passes it.
            if (m_fConentTargetPosX <= fPosX) {
                fPosX = fPosX - fAdjustDis;
                if (fPosX <= m_fConentTargetPosX) {
                    fPosX = m_fConentTargetPosX;
                    m_bContentPosAdjust = false;
                    contentTran.anchoredPosition = new Vector2(-1280f, 0);
                }
            }
            else {
                fPosX = fPosX + fAdjustDis;
                if (fPosX >= m_fConentTargetPosX) {
                    fPosX = m_fConentTargetPosX;
                    m_bContentPosAdjust = false;
                    contentTran.anchoredPosition = new Vector2(-1280f, 0);
                }
            }
            contentTran.anchoredPosition = new Vector2(fPosX, contentTran.anchoredPosition.y);

            // 調整結束之後， 系統將page設為第一個page
            if(!m_bContentPosAdjust){
				ChangeOrder();			}
        }



        float fContentPosX = contentTran.anchoredPosition.x;
        // The speed is worked out from the change in x since the last frame, whether a drag or a
        // slide caused it.
        m_fCurrentScrollVelocity = (fContentPosX - m_fPrevContentPosX) / Time.deltaTime;
        m_fPrevContentPosX = fContentPosX;
    }

    public void OnStartDrag() {
        go = false;
    }
    //=================實現拖拽手感=======================
    public void OnEndDrag() {
        // Chooses a target from the release position in page widths (x / 1280). For example, x =
        // -2200 gives -1.72, which turns to the next page; -1000 gives -0.78, which returns to
        // -1280; -300 gives -0.23, which turns to the previous page.
        float fPosX = contentTran.anchoredPosition.x;
        m_bContentPosAdjust = true;

        float fRelativeDis = fPosX / m_fPageOriginalWidth;
        float fCeil = Mathf.Ceil(fRelativeDis);

        // A flick overrides the position test. A negative speed, meaning the strip moves left,
        // goes to the next page, and a positive one goes to the previous page.
        if (Mathf.Abs(m_fCurrentScrollVelocity) >= ScrollRectVelocityThreshold) {
            SoundManager.PlaySFX("ui_tab", false, 0f, float.MaxValue, float.MaxValue, default(Vector3), (SoundManager.SongCallBack)null, SoundDuckingSetting.DoNotDuck, 0f, 1f);
            m_bContentPosAdjust = true;
            //Handle use force to scroll
            if (m_fCurrentScrollVelocity <= 0) {
                m_nCurrentPageNum = (m_nCurrentPageNum + 1) % m_nPageNum;
                m_fConentTargetPosX = -2560;
            }
            else {
                m_nCurrentPageNum = (m_nCurrentPageNum + 2) % m_nPageNum;
                m_fConentTargetPosX = 0;
            }
            isChange = true;
        }
        else if (fRelativeDis > -2f && fRelativeDis <= -1.5) {
            //回退一页
            m_nCurrentPageNum = (m_nCurrentPageNum + 1) % m_nPageNum;
            m_fConentTargetPosX = -2560;
            isChange = true;
        }
        else if (fRelativeDis > -0.5 && fRelativeDis < 0) {
            //前进一页
            m_nCurrentPageNum = (m_nCurrentPageNum + 2) % m_nPageNum;
            m_fConentTargetPosX = 0;
            isChange = true;

        }
        else if (fRelativeDis > -1.5 && fRelativeDis <= -0.5) {
            //回到原位
            isChange = false;
            m_fConentTargetPosX = -1280;
        }
        else if (fRelativeDis <= -2f) {
            m_nCurrentPageNum = (m_nCurrentPageNum + 1) % m_nPageNum;
            m_fConentTargetPosX = -2560;
            isChange = true;
        }
        else if (fRelativeDis >= 0f) {
            m_nCurrentPageNum = (m_nCurrentPageNum + 2) % m_nPageNum;
            m_fConentTargetPosX = 0;
            isChange = true;        }

    }

	// to check which panel's index is now at the middle, 	// the panel at the middle is the current panel
    void ChangeOrder() {
		// The snap to the middle happens on every call, even when the reordering below is skipped.
		contentTran.anchoredPosition = new Vector2(-1280f, 0);

		// Sibling order changes only on the first show or after a page change, so a drag that
		// springs back keeps its order.
		if(!firstOpen && !isChange)		   return;

        int nCurrentPageNum = Mathf.CeilToInt(m_nCurrentPageNum);

		firstOpen = false;//初次進來會不一樣
		isChange = false;
        // The current page's panel always takes sibling index 1 (middle), the next page index 2
        // (right) and the previous page index 0 (left). For page 0 this means panel3, panel1,
        // panel2.
        switch (nCurrentPageNum) {
            case 0: {
                    panel1.transform.SetSiblingIndex(1);
                    panel2.transform.SetSiblingIndex(2);
                    panel3.transform.SetSiblingIndex(0);
                }
                break;
            case 1: {
                    panel1.transform.SetSiblingIndex(0);
                    panel2.transform.SetSiblingIndex(1);
                    panel3.transform.SetSiblingIndex(2);
                }
                break;
            case 2: {
                    panel1.transform.SetSiblingIndex(2);
                    panel2.transform.SetSiblingIndex(0);
                    panel3.transform.SetSiblingIndex(1);
                }
                // bottomContainer children 1-3 are the page indicators. All are turned off and
                // only child m_nCurrentPageNum + 1 is shown; child 0 is left as it is.
                break;
        }		for(int i = 1 ; i < 4 ; i++){			bottomContainer.transform.GetChild(i).gameObject.SetActive(false);		}		bottomContainer.transform.GetChild(m_nCurrentPageNum + 1).gameObject.SetActive(true);    }
}
}
