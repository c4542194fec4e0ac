/*
 * Runs the ability screen where players learn behaviours with dark force points. The first show
 * creates one icon and one connecting line per ability that has a UI label, placed at preset
 * anchors. Showing the panel starts the HUD fade-out and sets WaitToShow; Update then waits for
 * that fade to finish before fading this panel in. Closing reverses the sequence through
 * WaitToHide. Selecting an icon fills the texts and the action button, and the button learns the
 * ability through AbilityManager, then refreshes all icons, lines and the point total.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.Script.Data;
using Assets.Script.Localization;
using Assets.Script.Manager;
using Assets.Script.Cameras;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Models;
using Assets.Script;

namespace Assets.Script.UI
{

public class Panel_Leo : UIPanelBase {

    public AbilityIcon PrefabIcon;
    public AbilityLine PrefabLine;
    /// <summary>
    /// Anchor transforms indexed by each ability's UiPosition; each one supplies the position and
    /// scale of an icon.
    /// </summary>
    public List<Transform> IconTrans;

    public List<Animation> FadeInAnimations;

    public List<Image> hotColdImgs;
    public List<Text> hotColdTexts;
    public Material GreyMaterial;

    public Button ActiveButton;


    public Button CloseButton;

    public GameObject BehaviourPanel;

    public Text TitleText;
    public Text DescriptionText;
    public Text DescriptionText2;
    public Text DFPText;
    [SerializeField]
    public Color deselectColor;
    [SerializeField]
    public Color normalColor;
    public GameObject DFPIcon;

    public Text PageNameText;

    public int defaultAbilityId = 107;

    /// <summary>
    /// Ability ID to its icon and line. They are filled once by _initialize; an empty icon
    /// dictionary is how OnShowPanel knows initialization is still needed.
    /// </summary>
    private Dictionary<int, AbilityIcon> _behaviourViewDic = new Dictionary<int, AbilityIcon>();
    private Dictionary<int, AbilityLine> _behaviourLineDic = new Dictionary<int, AbilityLine>();

    private AbilityIcon _selectedIcon;

    private bool WaitToShow = false;
    private bool WaitToHide = false;


    public Dictionary<int , AbilityIcon> behaviourAbilityButtons {
        get
        {
            return _behaviourViewDic;
        }

    }

    public bool waitToShow {
        get {
            return WaitToShow;
        }
    }

    public bool waitToHide {
        get
        {
            return WaitToHide;
        }
    }

    public override UIPanelType GetPanelType() {
        return UIPanelType.InGame_Leo;
    }

    public override UITimeType GetTimeType() {
        return UITimeType.StopGame;
    }

    /// <summary>
    /// Both waits poll once per frame and return early until the animation they depend on has
    /// stopped, so each fade starts only after the previous one ends.
    /// </summary>
    void Update()
    {
        if (WaitToShow)
        {
            var HUD = (UIManager.Instance.GetPanel(UIPanelType.InGame_HUD)) as Panel_InGameHUD;
            if (HUD.IsFadeInOutAnimPlaying())
            {
                return;
            }
            this.PlayFadeIn();
            WaitToShow = false;
        }

        if (WaitToHide)
        {
            if (this.IsFadeInOutAnimPlaying())
            {
                return;
            }
            var HUD = (UIManager.Instance.GetPanel(UIPanelType.InGame_HUD)) as Panel_InGameHUD;
            HUD.PlayFadeIn();
            WaitToHide = false;
            // The panel is actually hidden only after its own fade-out and the HUD fade-in have
            // been started.
            UIManager.Instance.ShowPanel(this.GetPanelType(), false);
        }
    }

    public override void OnShowPanel() {

        // Icons are created only on the first show; later shows reuse them.
        if (_behaviourViewDic.Count == 0)
        {
            _initialize();
        }

        // Fade objects are turned off until Update calls PlayFadeIn, after the HUD fade-out.
        foreach(Animation FadeInAnimation in FadeInAnimations)
        {
            FadeInAnimation.gameObject.SetActive(false);
        }
        var HUD = (UIManager.Instance.GetPanel(UIPanelType.InGame_HUD)) as Panel_InGameHUD;
        HUD.PlayFadeOut();
        WaitToShow = true;

        CameraControl.Instance.ShowAbilityPage();
        _RefreshAllDisplay();
        OnIntro();
        _UpddateActiveButton();

        // GetTimeType always returns StopGame, so opening the panel pauses the game.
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

    }

    public override void OnHidePanel() {

        if (GetTimeType() == UITimeType.StopGame){
            TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
        }

        // Builds a one-bit mask for the PollutionFog layer (layer 9 would give 512) and passes it
        // with false for the Earth camera.
        int num = 1 << UnityEngine.LayerMask.NameToLayer("PollutionFog");
        CameraControl.Instance.UpdateCameraCullingMask(num, CameraControl.ECameraType.EarthCamera, false);
    }

    private void _initialize()
    {

        foreach (BaseAbility ability in AbilityManager.Instance.AbilityDictionary.Values)
        {

            // Abilities whose UI data has LabelId 0 get no icon or line.
            if(Singleton<StaticDataManager>.GetInstance().Get<AbilityUIStatic>(ability.ID).LabelId == 0)
            {
                continue;
            }        
            int num = 0;

            num = Singleton<StaticDataManager>.GetInstance().Get<AbilityUIStatic>(ability.ID).UiPosition;
            AbilityIcon AbilityIconInstance = Instantiate(PrefabIcon);
            AbilityIconInstance.ID = ability.ID;
            AbilityIconInstance.name = "AbilityIcon_" + ability.ID;
            AbilityIconInstance.ParentLeo = this;
            AbilityIconInstance.transform.position = IconTrans[num].position;

            AbilityLine AbilityLineInstance = Instantiate(PrefabLine);
            AbilityLineInstance.ID = ability.ID;
            AbilityLineInstance.ParentLeo = this;
            AbilityLineInstance.transform.position = IconTrans[num].position;

            // Dictionary.Add throws if two abilities share an ID.
            _behaviourViewDic.Add(AbilityIconInstance.ID, AbilityIconInstance);
            AbilityIconInstance.transform.SetParent(BehaviourPanel.transform, true);
            AbilityIconInstance.transform.localScale = IconTrans[num].localScale;

            _behaviourLineDic.Add(AbilityLineInstance.ID, AbilityLineInstance);
            AbilityLineInstance.transform.SetParent(BehaviourPanel.transform, true);
            // Sibling index 0 draws the line behind every icon in BehaviourPanel.
            AbilityLineInstance.transform.SetSiblingIndex(0);
            AbilityLineInstance.transform.localScale = new Vector3(1, 1, 1);
            AbilityLineInstance.Initialize();
        }
    }

    public void OnClickClose()
    {
        // Clicks during a running fade are ignored, so close cannot start twice.
        if (this.IsFadeInOutAnimPlaying())
        {
            return;
        }
        this.PlayFadeOut();
        CameraControl.Instance.HideAbilityPage();
        WaitToHide = true;
    }

    /// <summary>
    /// Resets the panel to its default state: no selection, the general behaviour title and
    /// description, no extra text, and default material and normalColor on the hot and cold
    /// elements.
    /// </summary>
    public void OnIntro() {
        _DeselectAllAbilities();
        BehaviourPanel.SetActive(true);
        TitleText.text = LocalizationManager.Instance.GetText("LOC_Ability_Behaviour_Type_Name");
        DescriptionText.text = LocalizationManager.Instance.GetText("LOC_Ability_Behaviour_Type_Description");
        DescriptionText2.text = string.Empty;

        PageNameText.text = LocalizationManager.Instance.GetText("LOC_UI_Ability_Tab_2");

        foreach(Image imagecpm in hotColdImgs){
            imagecpm.material = null;
        }
        foreach(Text textcom in hotColdTexts){
            textcom.color = normalColor;
        }
    }
    /// <summary>
    /// Needs a selected icon. Learnt abilities are removed and unlearnt ones generated, then the
    /// learn animation plays and the display and button are refreshed to show the new points.
    /// </summary>
    public void OnClickActiveButton()
    {
        if(!_HasLearnt(_selectedIcon.ID))
        {
            AbilityManager.Instance.GenerateAbility(_selectedIcon.ID, true);
        }
        else
        {
            AbilityManager.Instance.DegenerateAbility(_selectedIcon.ID);
        }
        if(_behaviourViewDic.ContainsKey(_selectedIcon.ID)){
            _behaviourViewDic[_selectedIcon.ID].PlayAbilityLearnAnim();
        }        _RefreshAllDisplay();
        _UpddateActiveButton();
    }
    public void OnSelectAbility(AbilityIcon AbilityIcon)
    {
        // Only one icon can be selected: all others are cleared first, and then this icon's name,
        // description and explanation texts are loaded.
        _DeselectAllAbilities();
        AbilityIcon.SelectedImg.gameObject.SetActive(true);
        _selectedIcon = AbilityIcon;

        _UpddateActiveButton();

        TitleText.text = LocalizationManager.Instance.GetText(Singleton<StaticDataManager>.GetInstance().Get<AbilityUIStatic>(_selectedIcon.ID).LocName);
        DescriptionText.text = LocalizationManager.Instance.GetText(Singleton<StaticDataManager>.GetInstance().Get<AbilityUIStatic>(_selectedIcon.ID).LocDescription);
        DescriptionText2.text = LocalizationManager.Instance.GetText(Singleton<StaticDataManager>.GetInstance().Get<AbilityUIStatic>(_selectedIcon.ID).LocExplain);
    }

    public bool IsFadeInOutAnimPlaying()
    {
        foreach (Animation FadeInAnimation in FadeInAnimations)
        {
            if (FadeInAnimation.isPlaying)
            {
                return true;
            }
        }
        return false;
    }
    public void PlayFadeIn()
    {
        foreach(Animation FadeInAnimation in FadeInAnimations)
        {
            FadeInAnimation.gameObject.SetActive(true);
            FadeInAnimation.Play();
            foreach (AnimationState state in FadeInAnimation)
            {
                state.speed = 1;
            }
        }
    }

    /// <summary>
    /// Plays the fade-in clips backwards from their last frame, so the same animations serve both
    /// directions.
    /// </summary>
    public void PlayFadeOut()
    {
        foreach (Animation FadeInAnimation in FadeInAnimations)
        {
            FadeInAnimation.gameObject.SetActive(true);
            FadeInAnimation.Play();
            foreach (AnimationState state in FadeInAnimation)
            {
                state.speed = -1;
                state.time = state.length;
            }
        }
    }

    /// <summary>
    /// Returns true only for the BEHAVIOUR type when some icon's selection image is active; any
    /// other type returns false.
    /// </summary>
    public bool IsThereActiveButtonInAbilityTag(AbilityType type)
    {
        if(type == AbilityType.BEHAVIOUR)
        {
            foreach(var icon in _behaviourViewDic.Values)
            {
                if (icon.SelectedImg.gameObject.activeSelf)
                {
                    return true;
                }
            }
        }
        return false;
    }

    private bool _HasLearnt(int abilityId) {
        return AbilityManager.Instance.LearntAbilities.Contains(abilityId);
    }
    /// <summary>
    /// Hides the button when nothing is selected. Otherwise it enables the button only if the
    /// ability can be generated, or degenerated if already learnt, and shows the cost as an
    /// absolute value (-30 shows "30"). It hides the button again when the ability is already
    /// learnt.
    /// </summary>
    private void _UpddateActiveButton() {

        if(_selectedIcon == null)
        {
            ActiveButton.gameObject.SetActive(false);
            return;
        }
        bool flag = false;
        if(!_HasLearnt(_selectedIcon.ID))
        {
            flag = AbilityManager.Instance.CanGenerate(_selectedIcon.ID);
        }else{
            flag = AbilityManager.Instance.CanDegenerate(_selectedIcon.ID);
        }

        ActiveButton.interactable = flag;


        if(flag == true){
            ((Text)ActiveButton.transform.FindChild("CostText").GetComponent<Text>()).color = Color.white;
            ((Text)ActiveButton.transform.FindChild("Cost").GetComponent<Text>()).color = Color.white;
            ((Text)ActiveButton.transform.FindChild("Text").GetComponent<Text>()).color = Color.white;
            ((Image)ActiveButton.transform.FindChild("DarkForceIcon").GetComponent<Image>()).color = Color.white;
        }
        else {
            ((Text)ActiveButton.transform.FindChild("CostText").GetComponent<Text>()).color = new Color(256, 0, 0, 0.5f);
            ((Text)ActiveButton.transform.FindChild("Text").GetComponent<Text>()).color = UnityEngine.Color.grey;
            ((Text)ActiveButton.transform.FindChild("Cost").GetComponent<Text>()).color = UnityEngine.Color.grey;
            ((Image)ActiveButton.transform.FindChild("DarkForceIcon").GetComponent<Image>()).color = UnityEngine.Color.grey;
        }

            if(!_HasLearnt(_selectedIcon.ID))
            {
                ActiveButton.transform.FindChild("Text").GetComponent<Text>().text = LocalizationManager.Instance.GetText("LOC_UI_Ability_Btn_Learn");
            }
            else
            {
                ActiveButton.transform.FindChild("Text").GetComponent<Text>().text = LocalizationManager.Instance.GetText("LOC_UI_Ability_Btn_Degenerate");
            }

            var cost = AbilityManager.Instance.GetCost(_selectedIcon.ID);

            ActiveButton.transform.FindChild("CostText").GetComponent<Text>().text = Mathf.Abs(cost).ToString();

        ActiveButton.gameObject.SetActive(true);
        if (_HasLearnt(_selectedIcon.ID))
        {
            ActiveButton.gameObject.SetActive(false);
        }
    }

    private void _DeselectAllAbilities() {
        foreach (AbilityIcon ability in _behaviourViewDic.Values)
        {
            // Selection is cleared on each icon by setting its flash to 0 and hiding its selection
            // image; _selectedIcon becomes null and the button hides.
            ability.SetFlashAbilityIcon(0f);
            ability.SelectedImg.gameObject.SetActive(false);
        }
        _selectedIcon = null;
        _UpddateActiveButton();
    }
    private void _RefreshAllDisplay()
    {
        foreach (AbilityIcon icon in _behaviourViewDic.Values)
        {
            icon.RefreshDisplay();
        }
        _RefreshLineDisplay();
        
        // Shows the total points, then places DFPIcon 25 units past the end of the text. With the
        // text at x 100 and 180 wide, the icon goes to 305.
        DFPText.text =  LocalizationManager.Instance.GetText("LOC_UI_Ability_Total") +" "+ DarkForceManager.Instance.LeoForcePoints.ToString() ; 
        Vector3 targetPosition = DFPIcon.transform.localPosition;
        targetPosition.x = DFPText.transform.localPosition.x + DFPText.preferredWidth + 25f;
        DFPIcon.transform.localPosition = targetPosition;
    }

    private void _RefreshLineDisplay() {
        foreach (AbilityLine ability in _behaviourLineDic.Values)
        {
            ability.RefreshDisplay();
        }
    }
}
}
