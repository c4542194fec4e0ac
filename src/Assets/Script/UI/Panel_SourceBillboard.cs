/*
 * Keeps a world-space overlay of icons for cities, regions, harbors and Leo characters in step
 * with the game. OnShowPanel builds the icons from WorldManager and CharacterManager data, keyed
 * by source, region or harbor id, and later shows reuse them. Update refreshes each icon every
 * frame, decides whether it shows, and moves icons with an open panel under ButtonContainer.
 * HideSourceIcon sets a flag that makes Update skip all work until ShowSourceIcon or OnShowPanel
 * clears it. OnDisasterSelect and OnDisasterUnselect pause or resume the game and switch icon
 * interactivity together. Region-level icons go through virtual hooks so a subclass can add its
 * own icon sets.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Script.Manager;
using Assets.Script.UI;
using Assets.Script.Data;
using Assets.Script.Cameras;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Models;

namespace Assets.Script.UI
{
    /// <summary>
    /// A panel whose icon collections are filled on the first show and kept across later shows; the
    /// protected collections and hooks are shared with subclasses.
    /// </summary>
    public class Panel_SourceBillboard : UIPanelBase
    {
        //Campaign: Extra property
        //Prefab Link must not be serialized to include these in base
        public LeoIcon LeoIconPrefab;
        public HarborIcon HarborIconPrefab;
        public SourceIcon SourceIconPrefab;
        public GovernmentIcon GovernmentIconPrefab;
        public RequirementIcon RequirementIconPrefab;
        public GameObject RegionContainer;
        public GameObject SourceContainer;
        public GameObject HaborContainer;
        public GameObject LeoContainer;
        public GameObject ButtonContainer; //Stick To Camera
        public GameObject CO2VFXContainer; //Stick To Screen
        public GameObject BlockIndicatorContainer;
        private RequirementIcon requirementIcon;

        /// <summary>
        /// City icons keyed by the source node's m_sourceId, across all regions, so ids must be
        /// unique over the whole map.
        /// </summary>
        protected Dictionary<int, SourceIcon> _SourceIconDictionary = new Dictionary<int, SourceIcon>();
        /// <summary>
        /// One government icon per region, keyed by regionId; the requirement dictionary below uses
        /// the same keys.
        /// </summary>
        protected Dictionary<int, GovernmentIcon> _governmentIconDic = new Dictionary<int, GovernmentIcon>();
        protected Dictionary<int, RequirementIcon> _requirementIconDic = new Dictionary<int, RequirementIcon>();
        /// <summary>
        /// Filled in OnShowPanel from CharacterManager.LeoList and grown by CreateNewLeoIcon;
        /// OnDestroyPanel empties it so the next show rebuilds it.
        /// </summary>
        [HideInInspector]
        protected List<LeoIcon> leoIcons = new List<LeoIcon>();
        /// <summary>
        /// Update looks each key up in WorldManager.harborDatas, so every key here must also exist
        /// there.
        /// </summary>
        protected Dictionary<int, HarborIcon> harborIcons = new Dictionary<int, HarborIcon>(); //Let Leo Know if he enter/leave
        /// <summary>
        /// Update fills this each frame with every visible city icon whose bounds overlap another
        /// visible icon's; 37 is only the starting capacity and the list grows past it if needed.
        /// </summary>
        private List<SourceIcon> _sortedIcons = new List<SourceIcon>(37);
        /// <summary>
        /// Orders city icons by ascending displayIndex.
        /// </summary>
        private SourceIconComparer _sourceIconComparer = new SourceIconComparer();
        private List<SourceIcon> _visibleIcons = new List<SourceIcon>(37); //Only used inside Update() to reduce GC as much as possible.
        /// <summary>
        /// Set to false when the icons are shown. Set to true when HideSourceIcon is called; while true, Update does nothing.
        /// </summary>
        protected bool _IsIconHide;

        public override UIPanelType GetPanelType()
        {
            return UIPanelType.InGame_SourceBillboard;
        }

        /// <summary>
        /// Normal matches none of the cases in OnShowPanel's switch and fails OnHidePanel's
        /// StopGame check, so showing or hiding this panel leaves the game state as it was.
        /// </summary>
        public override UITimeType GetTimeType()
        {
            return UITimeType.Normal;
        }

        void FixedUpdate()
        {
        }

        /// <summary>
        /// Works in a fixed order each frame: city icons, harbor icons, Leo icons, region-level
        /// icons through the virtual hook, and last the overlap pass over the city icons marked
        /// visible this frame.
        /// </summary>
        void Update()
        {
            // Until OnShowPanel has built the city icons, this also skips harbor and Leo icons for
            // that frame.
            if (null == _SourceIconDictionary || _SourceIconDictionary.Count == 0)
                return;

            if (_IsIconHide)
                return;

            // Both lists are reused every frame rather than reallocated; clearing them drops last
            // frame's entries.
            _visibleIcons.Clear();
          
            _sortedIcons.Clear();

            foreach(SourceIcon icon in _SourceIconDictionary.Values)
            {
                // Each icon refreshes itself first, and the checks below then read its needToShow
                // flag and container states.
                icon.UpdateSourceIcon();
                // Before a start region is chosen, icons outside the selected region lose their
                // sprite and needToShow, so only that region's cities can appear.
                if(!WorldManager.Instance.StartRegionChoosed)
                {
                    if(WorldManager.Instance.GetCurrentSelectRegion() != icon.source.BelongedRegion.regionId)
                    {
                        icon.SourceSprite.gameObject.SetActive(false);
                        icon.needToShow = false;
                    }
                }

                //If source is switched off due to distance, but some other buttons turned on it, turn it off from source object.
                //This is caused due to 'Hide Source Icon' for low request. Otherwise unnecessary.
                if(icon.needToShow && !icon.buttonContainer2.activeSelf && !icon.buttonContainer.activeSelf && !icon.iconContainer.activeSelf)
                {
                    icon.needToShow = false;
                }

                // needToShow is matched to the canvas. A hidden canvas is shown only if
                // WorldManager also allows this source, and a shown canvas is hidden once
                // needToShow is false. A needed icon that WorldManager rejects stays hidden, but
                // it still joins the overlap pass below.
                if (icon.needToShow && !icon.IsIconCanvasVisible())
                {
                    if (WorldManager.Instance.ShouldDisplaySourceIcon(icon.source.m_sourceId))
                    {
                        icon.OnShowHideSourceIconCanvas(true);
                    }
                }
                else if (!icon.needToShow && icon.IsIconCanvasVisible())
                    icon.OnShowHideSourceIconCanvas(false);
                if (icon.needToShow)
                {
                    //We can cache this if the source Icons are not changing.
                    RectTransform rectTransform = icon.rectTransform;
                    // Bounds are taken relative to this panel's transform so all icons share one
                    // space and can be compared directly.
                    icon.bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(this.transform, rectTransform);
                    _visibleIcons.Add(icon);                    
                }

                // During a sequence icons keep their current parent; only visibility and bounds
                // are refreshed.
                if (WorldManager.Instance.IsSequenceStart)
                {
                    continue;
                }

                // An active icon with its button, cop or city container open moves under
                // ButtonContainer, and every other icon goes back to SourceContainer. The parent
                // checks avoid calling SetParent when nothing would change.
                if (icon.gameObject.activeSelf && (icon.buttonContainer.activeSelf || icon.copContainer.activeSelf || icon.cityContainer.activeSelf))
                {
                    if (icon.transform.parent != ButtonContainer.transform)
                        icon.transform.SetParent(ButtonContainer.transform);
                    continue;
                }

                if (icon.transform.parent != SourceContainer.transform)
                    icon.transform.SetParent(SourceContainer.transform);


            }

            foreach (HarborIcon icon in harborIcons.Values)
            {
                // The harbor's data is looked up by the icon's id. An inactive harbor hides its
                // icon whatever needToShow says, and UpdateHarborIcon runs only for active
                // harbors. An active harbor matches the GameObject's active state to needToShow.
                if (WorldManager.Instance.harborDatas[icon.id].IsActive)
                {
                    icon.UpdateHarborIcon();

                    if (icon.gameObject.activeSelf == false && icon.needToShow)
                    {
                        icon.gameObject.SetActive(true);
                    }
                    else if (icon.gameObject.activeSelf && icon.needToShow == false)
                    {
                        icon.gameObject.SetActive(false);
                    }
                }
                else
                {
                    if (icon.gameObject.activeSelf)
                        icon.gameObject.SetActive(false);
                }
                    
            }

            // Leo icons whose name panel is open go under ButtonContainer, and the others return
            // under LeoContainer.
            foreach (LeoIcon icon in leoIcons)
            {
                icon.UpdateLeoIcon();

                if (icon.gameObject.activeSelf && icon.panelContainer.activeSelf)//when name panel active
                {
                    if (icon.transform.parent != ButtonContainer.transform)
                        icon.transform.SetParent(ButtonContainer.transform);
                    continue;
                }

                if (icon.transform.parent != LeoContainer.transform)
                    icon.transform.SetParent(LeoContainer.transform);
            }

            // Region-level icons update after cities, harbors and Leos; the Scenario4 subclass
            // also updates its follower icons here.
            _UpdateWorldRequirementIcon();

            // Each visible icon is tested against every other visible icon and is added once, on
            // the first overlap found; the break prevents duplicates. With visible icons A, B and
            // C where only A and B overlap, the list ends as A, B and C is left out. The cost is n
            // squared bounds tests per frame.
            for (int firstIndex = 0; firstIndex < _visibleIcons.Count; firstIndex++)
            {
                SourceIcon firstIcon = _visibleIcons[firstIndex];
                for (int secondIndex = 0; secondIndex < _visibleIcons.Count; secondIndex++)
                {
                    SourceIcon secondIcon = _visibleIcons[secondIndex];
                    if(firstIcon == secondIcon)
                    {
                        continue;
                    }
                    if(secondIcon.bounds.Intersects(firstIcon.bounds))
                    {
                        _sortedIcons.Add(firstIcon);
                        break;
                    }
                }
            }

        }
        
        /// <summary>
        /// Both region-level sets follow one rule: an icon whose panel is open sits under
        /// ButtonContainer, otherwise it returns to RegionContainer.
        /// </summary>
        protected virtual void _UpdateWorldRequirementIcon()
        {
            foreach (GovernmentIcon icon in _governmentIconDic.Values)
            {
                icon.UpdateGAIcon();

                if (icon.gameObject.activeSelf && icon.panelContainer.activeSelf)
                {
                    if (icon.transform.parent != ButtonContainer.transform)
                        icon.transform.SetParent(ButtonContainer.transform);
                }
                else
                {
                    if (icon.transform.parent != RegionContainer.transform)
                        icon.transform.SetParent(RegionContainer.transform);
                }
            }

            foreach (RequirementIcon icon in _requirementIconDic.Values)
            {
                icon.UpdateRRIcon();

                if (icon.gameObject.activeSelf && icon.panelContainer.activeSelf)//when name panel active
                {
                    if (icon.transform.parent != ButtonContainer.transform)
                        icon.transform.SetParent(ButtonContainer.transform);
                }
                else
                {
                    if (icon.transform.parent != RegionContainer.transform)
                        icon.transform.SetParent(RegionContainer.transform);
                }
            }

        }

        /// <summary>
        /// Builds each icon set only while it is empty and otherwise reuses it. After
        /// OnDestroyPanel, the city, harbor and Leo sets are empty, so they are built again.
        /// </summary>
        public override void OnShowPanel()
        {
            this.GetComponent<Canvas>().worldCamera = CameraControl.Instance.earthUICamera;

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

            // One icon per entry in CharacterManager.LeoList, created only while the list is
            // empty. Leos that arrive later go through CreateNewLeoIcon.
            if (leoIcons.Count == 0)
            {
                for (int position = 0; position < CharacterManager.Instance.LeoList.Count; position++)
                {
                    LeoIcon icon = GameObject.Instantiate(LeoIconPrefab) as LeoIcon;
                    icon.transform.SetParent(LeoContainer.transform);
                    icon.LeoObj = CharacterManager.Instance.LeoList[position];
                    icon.billBoard = this;
                    icon.Initialize();
                    leoIcons.Add(icon);
                }
            }

            // A count of zero means a first show or a show after OnDestroyPanel. The region
            // dictionaries are cleared too because OnDestroyPanel leaves them filled; without
            // this, Add would throw on the repeated regionId.
            if (null == _SourceIconDictionary || _SourceIconDictionary.Count == 0)
            {
                _SourceIconDictionary.Clear();
                _governmentIconDic.Clear();
                _requirementIconDic.Clear();
                foreach (Region region in WorldManager.Instance.GetRegionDictionary().Values)
                {
                    GovernmentIcon governmentIcon = GameObject.Instantiate(GovernmentIconPrefab) as GovernmentIcon;
                    governmentIcon.transform.SetParent(RegionContainer.transform);
                    governmentIcon.regionId = region.regionId;
                    governmentIcon.regionObj = null;
                    governmentIcon.Initialize();
                    governmentIcon.gameObject.name = "Government_" + governmentIcon.regionId + "_Icon";
                    _governmentIconDic.Add(region.regionId, governmentIcon);

                    RequirementIcon requirementIcon = GameObject.Instantiate(RequirementIconPrefab) as RequirementIcon;
                    requirementIcon.regionId = region.regionId;
                    requirementIcon.transform.SetParent(RegionContainer.transform);
                    requirementIcon.regionObj = null;
                    requirementIcon.Initialize();
                    requirementIcon.gameObject.name = "Requirement_" + requirementIcon.regionId + "_Icon";
                    _requirementIconDic.Add(region.regionId, requirementIcon);

                    foreach (SourceNode sourceNode in region.sourceNodeDictionary.Values)
                    {
                        SourceIcon icon = GameObject.Instantiate(SourceIconPrefab) as SourceIcon;
                        icon.transform.SetParent(this.SourceContainer.transform);
                        icon.SourceObj = sourceNode.gameObject;
                        icon.gameObject.name = "City_" + sourceNode.m_sourceId + "_Icon";
                        // Add throws if two source nodes, even in different regions, share an
                        // m_sourceId.
                        _SourceIconDictionary.Add(sourceNode.m_sourceId, icon);

                        // The sprite leaves the UI icon and becomes a child of the city's own
                        // object. It is placed ZOffset along local y and turned to face the earth
                        // center, so it follows the city in the 3D scene.
                        icon.SourceSprite.transform.SetParent(icon.SourceObj.transform);
                        icon.SourceSprite.transform.localPosition = new Vector3(0f, icon.ZOffset, 0f);
                        icon.SourceSprite.transform.LookAt(CameraControl.Instance.EarthCenterPosition);
                        icon.Initialize();
                        // The disaster-button listener is attached only when the icon is created.
                        // The reuse branch below does not add it again, so it is never registered
                        // twice.
                        icon.buttonContainer2.GetComponentInChildren<UnityEngine.UI.Button>(true).onClick.AddListener(icon.OnClickDisasterButton);
                    }

                }
            }
            else
            {
                // Reused icons only have Initialize run again.
                foreach (var source in _SourceIconDictionary)
                {
                    source.Value.Initialize();
                }
            }

            // Whichever branch ran, each city canvas is shown or hidden from WorldManager on every
            // show.
            foreach (var source in _SourceIconDictionary.Values)
            {
                bool display = WorldManager.Instance.ShouldDisplaySourceIcon(source.source.m_sourceId);
                source.OnShowHideSourceIconCanvas(display);
            }

            // When empty, a new dictionary is created and filled with one icon per harbor data
            // entry, keyed by its Id.
            if (null == harborIcons || harborIcons.Count == 0)
            {
                harborIcons = new Dictionary<int, HarborIcon>();
                foreach (HarborData data in WorldManager.Instance.harborDatas.Values)
                {
                    HarborIcon icon = GameObject.Instantiate(HarborIconPrefab) as HarborIcon;
                    icon.transform.SetParent(HaborContainer.transform);
                    icon.Initialize(data.Id,data.HarborObj);
                    harborIcons.Add(data.Id, icon);
                }
            }

            // Cleared last, so Update resumes only once every icon set exists.
            _IsIconHide = false;
        }

        /// <summary>
        /// Hides city icons, their world sprites and harbor icons. The flag set first makes Update
        /// return early, so it cannot switch them back on. Leo and region-level icons are left as
        /// they are.
        /// </summary>
        public void HideSourceIcon()
        {
            _IsIconHide = true;

            foreach (SourceIcon source in _SourceIconDictionary.Values)
            {
				source.gameObject.SetActive(false);
				source.SourceSprite.gameObject.SetActive(false);
            }

            foreach(HarborIcon icon in harborIcons.Values)
            {
                icon.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Activates every city icon, sprite and harbor icon regardless of needToShow, and Update
        /// resumes its per-frame checks from the next frame.
        /// </summary>
        public void ShowSourceIcon()
        {
            _IsIconHide = false;

            foreach (SourceIcon source in _SourceIconDictionary.Values)
            {
				source.gameObject.SetActive(true);
				source.SourceSprite.gameObject.SetActive(true);
            }
            foreach (HarborIcon icon in harborIcons.Values)
            {
                icon.gameObject.SetActive(true);
            }

        }

        /// <summary>
        /// Sets the active state of each city icon in the region. A null region does nothing, and a
        /// source id with no icon logs a warning and is skipped instead of throwing.
        /// </summary>
        public void ShowHideIconInRegion(Region region, bool isShow)
        {
            if (null == region)
            {
                return;
            }
            foreach (var pair in region.sourceNodeDictionary)
            {
                SourceIcon sourceIcon = null;
                bool isExist = _SourceIconDictionary.TryGetValue(pair.Value.m_sourceId, out sourceIcon);
                if (false == isExist)
                {
                    Debug.LogWarning("Invalid source id: " + pair.Value.m_sourceId);
                    continue;
                }
				sourceIcon.gameObject.SetActive(isShow);
            }
        }

        /// <summary>
        /// Pauses the game and locks the map: city buttons stop taking input and city icons stop
        /// blocking raycasts. ButtonContainer, with any icons moved under it, is hidden. Leo icons
        /// drop to half alpha and region-level icons lose interactivity. OnDisasterUnselect sets
        /// these values back.
        /// </summary>
        public void OnDisasterSelect()
        {
            TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_PAUSE);

            foreach (SourceIcon source in _SourceIconDictionary.Values)
            {
                // Each city icon needs a CanvasGroup both on its root and on buttonContainer.
                source.buttonContainer.GetComponent<CanvasGroup>().interactable = false;
                source.GetComponent<CanvasGroup>().blocksRaycasts = false;
            }

            ButtonContainer.gameObject.SetActive(false);

            foreach (LeoIcon icon in leoIcons)
            {
                icon.GetComponent<CanvasGroup>().alpha = 0.5f;
                icon.GetComponent<CanvasGroup>().blocksRaycasts = false;
            }
            _SetWorldRequiremtnIcon(false);

            WorldManager.Instance.HideLinkLines();
        }

        /// <summary>
        /// Virtual so a subclass can include its own icons; the value goes straight to each region
        /// icon's CanvasGroup.interactable.
        /// </summary>
        protected virtual void _SetWorldRequiremtnIcon(bool value)
        {
            foreach (GovernmentIcon icon in _governmentIconDic.Values)
            {
                icon.GetComponent<CanvasGroup>().interactable = value;
            }

            foreach (RequirementIcon icon in _requirementIconDic.Values)
            {
                icon.GetComponent<CanvasGroup>().interactable = value;
            }
        }

        public void OnDisasterUnselect()
        {
            // While a sequence is running, the game state and the button containers are left unchanged.
            if (WorldManager.Instance.IsSequenceStart)
            {
                return;
            }

            // The game resumes with GAME_ON, whatever state was held before OnDisasterSelect
            // paused it.
            TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);

            foreach (SourceIcon source in _SourceIconDictionary.Values)
            {
                source.buttonContainer.GetComponent<CanvasGroup>().interactable = true;
                source.GetComponent<CanvasGroup>().blocksRaycasts = true;
            }
            ButtonContainer.gameObject.SetActive(true);

            foreach (LeoIcon icon in leoIcons)
            {
                icon.GetComponent<CanvasGroup>().alpha = 1;
                icon.GetComponent<CanvasGroup>().blocksRaycasts = true;
            }
            _SetWorldRequiremtnIcon(true);

            CharacterManager.Instance.Leo.Show();
        }

        //Campaign: Extra property getter.
        public Dictionary<int, GovernmentIcon> GetGovernmentIconDic { get { return _governmentIconDic; } }
        public Dictionary<int, RequirementIcon> GetRequirementIconDic { get { return _requirementIconDic; } }
        public Dictionary<int, SourceIcon> GetSourceIconDic { get { return _SourceIconDictionary; } }
        /// <summary>
        /// Uses the indexer, so an unknown sourceId throws KeyNotFoundException, whereas
        /// ShowHideIconInRegion uses TryGetValue.
        /// </summary>
        public SourceIcon GetSourceIcon(int sourceId)
        { return _SourceIconDictionary[sourceId]; }


        public override void OnHidePanel()
        {

            if (this.GetTimeType() == UITimeType.StopGame)
            {
                TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
            }
        }

        /// <summary>
        /// City and harbor icons are destroyed at once and their collections cleared. Leo icons get
        /// OnDestroyIcon and the list is emptied. Region icons only get OnDestroyIcon through the
        /// hook. The emptied collections make the next OnShowPanel build them again.
        /// </summary>
        public override void OnDestroyPanel()
        {
            if (this._SourceIconDictionary.Count > 0)
            {
                foreach (SourceIcon source in _SourceIconDictionary.Values)
                {
                    source.OnDestroyIcon();
                    // The dictionary is cleared only after the loop, because changing it while
                    // enumerating its Values would throw.
                    GameObject.DestroyImmediate(source.gameObject);
                }
            }

            foreach (LeoIcon icon in leoIcons)
            {
                icon.OnDestroyIcon();
            }
            leoIcons.Clear();
            _DestroyWorldRequirementIcon();

            foreach (HarborIcon icon in harborIcons.Values)
            {
                GameObject.DestroyImmediate(icon.gameObject);
            }
            harborIcons.Clear();
            _SourceIconDictionary.Clear();
        }

        /// <summary>
        /// Virtual so a subclass can tear down its own icons after these.
        /// </summary>
        protected virtual void _DestroyWorldRequirementIcon()
        {
            foreach (GovernmentIcon icon in _governmentIconDic.Values)
            {
                icon.OnDestroyIcon();
            }

            foreach (RequirementIcon icon in _requirementIconDic.Values)
            {
                icon.OnDestroyIcon();
            }
            //Do Not Clear The Dictionary, because it's filled and will not hand again.
        }

        public Dictionary<int, HarborIcon> GetHarborIconDictionary()
        {
            return harborIcons;
        }

        /// <summary>
        /// This function hides the main panels on the billboard in the game end sequence.
        /// </summary>
        public virtual void HideIconsForGameEnd()
        {
            // City icons with an active shelter effect stay untouched. For the rest, the shelter
            // object, the population animation and the child named damageVfxContainer are hidden,
            // so each icon needs that child.
            foreach (SourceIcon source in _SourceIconDictionary.Values)
            {
                if (false == source.shelterVfx.activeSelf)
                {
                    source.shelterObj.SetActive(false);
                    source.populationAnim.gameObject.SetActive(false);
                    source.transform.FindChild("damageVfxContainer").gameObject.SetActive(false);
                }
            }

            foreach (LeoIcon icon in leoIcons)
            {
                icon.gameObject.SetActive(false);
            }

            foreach (GovernmentIcon gov in _governmentIconDic.Values)
            {
                gov.gameObject.SetActive(false);
            }
            foreach (RequirementIcon gov in _requirementIconDic.Values)
            {
                gov.gameObject.SetActive(false);
            }

        }

        /// <summary>
        /// Virtual so a subclass can close its own popups too. Leo, government and requirement
        /// icons get HidePopup; city and harbor icons are not touched.
        /// </summary>
        public virtual void HideBillboardPopupPanels()
        {
            foreach (LeoIcon icon in leoIcons)
            {
                icon.HidePopup();
            }
            foreach (GovernmentIcon icon in _governmentIconDic.Values)
            {
                icon.HidePopup();
            }
            foreach (RequirementIcon icon in _requirementIconDic.Values)
            {
                icon.HidePopup();
            }
        }

        /// <summary>
        /// Builds a Leo icon the same way OnShowPanel does, for a character added after the list
        /// was built. It does not check whether that character already has an icon.
        /// </summary>
        public void CreateNewLeoIcon(CharacterLeo newLeo)
        {
            LeoIcon icon = GameObject.Instantiate(LeoIconPrefab) as LeoIcon;
            icon.transform.SetParent(LeoContainer.transform);
            icon.LeoObj = newLeo;
            icon.billBoard = this;
            icon.Initialize();
            leoIcons.Add(icon);
        }

        private class SourceIconComparer : IComparer<SourceIcon>
        {
            public int Compare(SourceIcon x, SourceIcon y)
            {
                // int.CompareTo gives negative, zero or positive, so a lower displayIndex sorts
                // first.
                return x.displayIndex.CompareTo(y.displayIndex);
            }
        }
    }
}
