/*
 * Shows a start-region confirm button pinned over a world position. SetPosition creates an empty
 * marker object at that point and places the button at its viewport position. Each Update
 * re-projects the marker, and the button is hidden, faded or shown by the angle at the earth
 * centre between camera and marker, and by screen bounds. OK makes the world's currently selected
 * region the start region and hides the panel; hiding destroys the marker.
 */
using Assets.Script.Cameras;
using Assets.Script.Data;
using Assets.Script.Localization;
using Assets.Script.Manager.General;
using Assets.Script.Manager;
using Assets.Script.Plugin.Utilities;

using UnityEngine;

public class Panel_StartRegionButton : Assets.Script.UI.UIPanelBase
{
    /// <summary>
    /// Marker created by SetPosition; until then _UpdatePosition returns at once.
    /// </summary>
    GameObject _onCreateFlagObj;
    /// <summary>
    /// Last screen point of the marker; an unchanged point skips all work for that frame.
    /// </summary>
    Vector2 _lastLayoutPanelPoint = new Vector2();
    /// <summary>
    /// Panel size cached by SetPosition and used to turn viewport coordinates into anchor offsets.
    /// </summary>
    float _panelWidth;
    float _panelHeight;
    [SerializeField]
    GameObject _buttonObj;

    public GameObject ButtonObj
    {
        get { return _buttonObj; }
    }
    void Update()
    {
        _UpdatePosition();
    }

    public override Assets.Script.UI.UIPanelType GetPanelType()
    {
        return Assets.Script.UI.UIPanelType.Start_Region;
    }
    public override Assets.Script.UI.UITimeType GetTimeType()
    {
        return Assets.Script.UI.UITimeType.Normal;
    }
    public override void OnShowPanel()
    {
        // GetTimeType returns Normal, so no branch changes the game state.
        switch (this.GetTimeType())
        {
            case Assets.Script.UI.UITimeType.StopGame:
                TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_PAUSE);
                break;
            case Assets.Script.UI.UITimeType.StartGame:
                TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_START);
                break;
            case Assets.Script.UI.UITimeType.EndGame:
                TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_END);
                break;
            default:
                break;
        }
    }
    public override void OnHidePanel()
    {
        if (this.GetTimeType() == Assets.Script.UI.UITimeType.StopGame)
        {
            TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);

        }
        Destroy(_onCreateFlagObj);
    }
    /// <summary>
    /// Viewport coordinates run 0 to 1, and the anchor is measured from the panel centre. For
    /// example, viewport x 0.75 on an 800-wide panel gives (0.75 - 0.5) * 800 = 200.
    /// </summary>
    public void SetPosition(Vector3 worldPos)
    {
        _onCreateFlagObj = new GameObject();
        _onCreateFlagObj.transform.position = worldPos;

        Vector3 positionPoint = CameraControl.Instance.targetCamera.WorldToViewportPoint(_onCreateFlagObj.transform.position);
        _panelWidth = GetComponent<RectTransform>().rect.width;
        _panelHeight = GetComponent<RectTransform>().rect.height;
        _buttonObj.GetComponent<RectTransform>().anchoredPosition = new Vector3((positionPoint.x - 0.5f) * _panelWidth, (positionPoint.y - 0.5f) * _panelHeight, 0);
    }

    public void OnClickOK()
    {
        SoundManager.PlaySFX("ui_ingame_start");
        
        // Uses the world's current selection, not the marker's position.
        int selectedRegionID = WorldManager.Instance.GetCurrentSelectRegion();
        Region selectedRegion = WorldManager.Instance.GetRegionDictionary()[selectedRegionID];

        WorldManager.Instance.SetStartRegion(selectedRegion);
        Assets.Script.UI.UIManager.Instance.ShowPanel(GetPanelType(), false);
    }

    bool _UpdatePosition()
    {
        if (_onCreateFlagObj == null)
        {
            return false;
        }

        // Exact equality is used, so any camera move, however small, re-runs the checks.
        Vector2 layoutPanelPoint = CameraControl.Instance.targetCamera.WorldToScreenPoint(_onCreateFlagObj.transform.position);
        if (_lastLayoutPanelPoint == layoutPanelPoint)
        {
            return false;
        }
        _lastLayoutPanelPoint = layoutPanelPoint;

        // The angle between these vectors is measured at the earth centre, from the camera
        // container to the marker.
        Vector3 flagVec = _onCreateFlagObj.transform.position - CameraControl.Instance.EarthCenterPosition;
        Vector3 cameraVec = CameraControl.Instance.cameraContainer.transform.position - CameraControl.Instance.EarthCenterPosition;
        float angleViewCenterFlag = Vector3.Angle(cameraVec, flagVec);
        // Limit shrinks from 82 degrees at MinSize to 67 at MaxSize. With MinSize 30, MaxSize 60
        // and field of view 45: 82 - 0.5 * 15 = 74.5.
        float displayAngle = 82f - (CameraControl.Instance.targetCamera.fieldOfView - CameraControl.Instance.MinSize) / (CameraControl.Instance.MaxSize - CameraControl.Instance.MinSize) * 15f;
        float diffAngle = 10.0f;	

        // Hidden and click-through past the angle limit, more than 40 px beyond the left or right
        // screen edge, or more than 60 px below the bottom; the top edge is not checked.
        if(angleViewCenterFlag > displayAngle || layoutPanelPoint.x > Screen.width + 40 || layoutPanelPoint.x < -40 || layoutPanelPoint.y < -60)
        {
            if (_buttonObj.gameObject != null)
            {
                _buttonObj.GetComponent<CanvasGroup>().alpha = 0.0f;
                _buttonObj.GetComponent<CanvasGroup>().blocksRaycasts = false;
            }
            return false;
        }
        else
        {
            // The last 10 degrees before the limit fade linearly. With a limit of 74.5 and an
            // angle of 70, alpha = 4.5 / 10 = 0.45.
            if(angleViewCenterFlag > displayAngle - diffAngle)
            {
                if (_buttonObj.gameObject != null)
                {
                    _buttonObj.GetComponent<CanvasGroup>().alpha = (displayAngle - angleViewCenterFlag) / diffAngle;
                    _buttonObj.GetComponent<CanvasGroup>().blocksRaycasts = true;
                }
            }
            else
            {
                if (_buttonObj.gameObject != null)
                {
                    _buttonObj.GetComponent<CanvasGroup>().alpha = 1.0f;
                    _buttonObj.GetComponent<CanvasGroup>().blocksRaycasts = true;
                }
            }
        }

        // Position is refreshed only after the visibility checks pass.
        Vector3 positionPoint = CameraControl.Instance.targetCamera.WorldToViewportPoint(_onCreateFlagObj.transform.position);
        _buttonObj.GetComponent<RectTransform>().anchoredPosition = new Vector3((positionPoint.x - 0.5f) * _panelWidth, (positionPoint.y - 0.5f) * _panelHeight, 0);

        // True only when the marker moved and the button is visible; Update ignores the result.
        return true;
    }
}
