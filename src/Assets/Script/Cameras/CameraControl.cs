/*
 * Keeps the earth camera on an orbit around the globe centre, driven by a longitude, latitude and
 * field of view that _Apply turns into transforms each frame. GameManager calls OnUpdate once per
 * frame, which eases an ongoing move started by _MoveTo, spins during sightseeing, or reads drag
 * and tap input, then adds any shake. Public calls such as SetCameraLookAt, ReleaseCamera and the
 * sea level sequences only set move targets and flags that OnUpdate consumes. Serialize writes the
 * three orbit values; Deserialize keeps them in _loaded until SetLoadGamePos applies them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Script.Data;
using Assets.Script.Manager;
using Assets.Script.SaveLoad;
using Assets.Script.Skill;
using Assets.Script.Utilities;

namespace Assets.Script.Cameras
{
    /// <summary>
    /// Orbit camera around the globe: the container sits cameraDistance from the earth centre at the longitude and
    /// latitude, the camera at its origin looking at the centre. A drag turns it, a tap picks the block under the pointer; the
    /// field of view stays between MinSize and MaxSize. Moves to a point are eased over moveTime.
    /// </summary>
    public class CameraControl : MonoBehaviour, ISerializableData
    {
        public enum ECameraType { EarthCamera, EarthUICamera }

        /// <summary>
        /// Set by the first Awake; a later copy destroys its own game object and leaves Instance
        /// unchanged.
        /// </summary>
        public static CameraControl Instance { get; private set; }

        public GameObject cameraContainer;
        public Camera targetCamera, earthUICamera, uiCamera, popupCamera;
        public float MinSize = 20f, MaxSize = 60f;
        public float cameraDistance = 220f, moveTime = 0.6f, dragSpeed = 0.2f, sightseeingSpeed = 6f, dragThreshold = 5f;

        public bool IsInGame { get; set; }
        public bool InSightseeing { get; set; }
        public bool IsInCameraShake { get; private set; }
        public bool IsInCameraOperation { get; private set; }
        public bool IsInTutorialMoving { get; private set; }

        public Vector3 EarthCenterPosition { get { return GameConstConfig.earthcenter; } }
        public Vector3 vectorEarthToCamera { get { return targetCamera.transform.position - EarthCenterPosition; } }

        /// <summary>
        /// The orbit state in degrees; _Apply turns it into the container's rotation and position.
        /// </summary>
        float _longitude, _latitude;
        /// <summary>
        /// The _from and _to values hold both ends of an eased move; _moveProgress runs from 0 to
        /// 1, and at 1 no move is active.
        /// </summary>
        float _fromLongitude, _fromLatitude, _fromSize, _toLongitude, _toLatitude, _toSize, _moveProgress = 1f;
        float _shakeTime;
        /// <summary>
        /// Orbit values from Deserialize, held until SetLoadGamePos; Reset sets them to longitude
        /// 0, latitude 0 and MaxSize.
        /// </summary>
        float[] _loaded;
        bool _abilityPageShown, _dragging, _inSeaLevelSequence;
        Vector3 _pressPosition, _lastMousePosition;

        void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;
            // The chain of this object, container, camera and earth UI camera lets _Apply move
            // only the container and carry both cameras with it.
            cameraContainer.transform.SetParent(transform, false);
            targetCamera.transform.SetParent(cameraContainer.transform, false);
            earthUICamera.transform.SetParent(targetCamera.transform, false);
            _NameForPrecast();
            Reset();
        }

        /// <summary>The scene's camera paths the disaster precast finds: CameraObject/CameraContainer/EarthCamera and SkyCamera, UI/UICamera/earthUICamera.</summary>
        void _NameForPrecast()
        {
            name = "CameraObject";
            // Detached to the scene root so that the path starting at CameraObject resolves from
            // the top.
            transform.SetParent(null, false);
            cameraContainer.name = "CameraContainer";
            targetCamera.name = "EarthCamera";
            new GameObject("SkyCamera", typeof(Camera)).transform.SetParent(cameraContainer.transform, false);
            GameObject ui = GameObject.Find("UI/UICamera");
            if (ui != null)
            {
                new GameObject("earthUICamera", typeof(Camera)).transform.SetParent(ui.transform, false);
            }
        }

        public void Initialize()
        {
            Reset();
        }

        public void Reset()
        {
            IsInGame = InSightseeing = IsInCameraShake = IsInCameraOperation = IsInTutorialMoving = false;
            _abilityPageShown = _dragging = _inSeaLevelSequence = false;
            _moveProgress = 1f;
            _shakeTime = 0;
            _longitude = _latitude = 0;
            targetCamera.fieldOfView = MaxSize;
            // Reset replaces any loaded values, so Deserialize must come after the last Reset for
            // SetLoadGamePos to restore the save.
            _loaded = new[] { 0f, 0f, MaxSize };
            _Apply(Vector3.zero);
        }

        /// <summary>Called by GameManager every frame: moves, shakes, sightseeing and the player's drag, zoom and tap.</summary>
        public void OnUpdate()
        {
            // Only one of the three branches runs per frame: an eased move blocks sightseeing and
            // input until it ends.
            if (_moveProgress < 1f)
            {
                _moveProgress = Mathf.Min(1f, _moveProgress + Time.deltaTime / moveTime);
                // Smoothstep easing: progress 0.25 gives t = 0.0625 × 2.5 = 0.15625, and 0.5 gives
                // 0.5, so the move starts and ends slowly.
                float t = _moveProgress * _moveProgress * (3f - 2f * _moveProgress);
                // The longitude difference is wrapped to -180..180 so the move takes the short
                // way: from 170 to -170, the raw -340 becomes Repeat(-160, 360) - 180 = 20.
                _longitude = _fromLongitude + (Mathf.Repeat(_toLongitude - _fromLongitude + 180f, 360f) - 180f) * t;
                _latitude = Mathf.Lerp(_fromLatitude, _toLatitude, t);
                targetCamera.fieldOfView = Mathf.Lerp(_fromSize, _toSize, t);
                // Both flags are cleared here, so callers that wait on them see the end of the
                // move.
                if (_moveProgress >= 1f) IsInTutorialMoving = IsInCameraOperation = false;
            }
            else if (InSightseeing)
            {
                _longitude += sightseeingSpeed * Time.deltaTime;
            }
            else if (IsInGame && !_abilityPageShown)
            {
                _HandleInput();
            }

            Vector3 shake = Vector3.zero;
            if (_shakeTime > 0)
            {
                _shakeTime -= Time.deltaTime;
                // Offsets the camera inside the container by up to one unit in x and y; offsets
                // don't add up, because _Apply sets localPosition outright.
                shake = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0);
                IsInCameraShake = _shakeTime > 0;
            }
            _Apply(shake);
        }

        void _Apply(Vector3 shake)
        {
            cameraContainer.transform.rotation = Quaternion.Euler(-_latitude, _longitude, 0);
            // Rotating the forward axis by (-latitude, longitude) gives the point cameraDistance
            // from the centre; with both at 0, the container sits on the centre's +z side.
            cameraContainer.transform.position = EarthCenterPosition + cameraContainer.transform.rotation * new Vector3(0, 0, cameraDistance);
            targetCamera.transform.localPosition = shake;
            // Turned 180 degrees about y so the camera looks back along the container's -z, toward
            // the centre.
            targetCamera.transform.localRotation = Quaternion.Euler(0, 180f, 0);
        }

        void _HandleInput()
        {
            Vector3 mouse = Input.mousePosition;
            if (Input.GetMouseButtonDown(0))
            {
                _pressPosition = _lastMousePosition = mouse;
                _dragging = false;
            }
            else if (Input.GetMouseButton(0))
            {
                // A press becomes a drag only after the pointer moves more than dragThreshold
                // pixels from where it went down; once set, it stays set until the next press.
                if ((mouse - _pressPosition).magnitude > dragThreshold) _dragging = true;
                if (_dragging)
                {
                    Vector3 delta = mouse - _lastMousePosition;
                    // Turning per pixel shrinks when zoomed in: with dragSpeed 0.2 and fov 30 of
                    // MaxSize 60, one pixel turns 0.1 degrees.
                    float scale = dragSpeed * targetCamera.fieldOfView / MaxSize;
                    _longitude -= delta.x * scale;
                    // Latitude stays within ±80 so the orbit never reaches a pole.
                    _latitude = Mathf.Clamp(_latitude - delta.y * scale, -80f, 80f);
                }
                _lastMousePosition = mouse;
            }
            else if (Input.GetMouseButtonUp(0) && !_dragging)
            {
                _OnTap(mouse);
            }
        }

        /// <summary>A tap on the globe: the block (and its region) under the pointer is clicked and selected; the globe's body hides the far side.</summary>
        void _OnTap(Vector3 screenPoint)
        {
            RaycastHit hit;
            Ray ray = targetCamera.ScreenPointToRay(screenPoint);
            int mask = 1 << LayerMask.NameToLayer("MapRegion") | 1 << LayerMask.NameToLayer("Sea") | 1 << LayerMask.NameToLayer("Earth");
            // A hit on an object without a Block, such as the globe body, gives a null block and
            // region, so the event carries nulls and the selection is cleared with -1.
            Block block = Physics.Raycast(ray, out hit, Mathf.Infinity, mask) ? hit.transform.GetComponent<Block>() : null;
            Region region = block != null ? block.belongRegion : null;
            EventManager.Instance.DispatchEvent(new EarthClickEventArgs(region, block));
            WorldManager.Instance.SetCurrentSelectRegion(region != null ? region.regionId : -1);
        }

        void _MoveTo(Vector3 position, float size, bool animated)
        {
            // Only the point's direction from the centre matters; it is turned back into longitude
            // and latitude the same way _Apply builds them.
            Vector3 direction = (position - EarthCenterPosition).normalized;
            _fromLongitude = _longitude;
            _fromLatitude = _latitude;
            _fromSize = targetCamera.fieldOfView;
            _toLongitude = Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;
            _toLatitude = Mathf.Clamp(Mathf.Atan2(direction.y, Mathf.Sqrt(direction.x * direction.x + direction.z * direction.z)) * Mathf.Rad2Deg, -80f, 80f);
            // A size outside MinSize..MaxSize is clamped, e.g. 10 becomes 20.
            _toSize = Mathf.Clamp(size, MinSize, MaxSize);
            _moveProgress = animated ? 0f : 1f;
            // Without animation the end values are applied at once and progress stays 1, so
            // OnUpdate does no easing.
            if (!animated)
            {
                _longitude = _toLongitude;
                _latitude = _toLatitude;
                targetCamera.fieldOfView = _toSize;
                _Apply(Vector3.zero);
            }
        }

        /// <summary>Turns the camera to face a point of the globe with the given field of view.</summary>
        public void SetCameraLookAt(Vector3 position, float size, bool animated = true)
        {
            _MoveTo(position, size, animated);
            // The tutorial flag is raised only for an animated move and is cleared when the ease
            // ends.
            IsInTutorialMoving = animated;
        }

        public void SetCameraLookEarthPosition(Vector3 position, float fov)
        {
            _MoveTo(position, fov, true);
            IsInCameraOperation = true;
        }

        /// <summary>Zooms back out to the whole globe.</summary>
        public void ReleaseCamera(bool stopSightseeing = false, bool unlockInput = false)
        {
            if (stopSightseeing) InSightseeing = false;
            if (unlockInput) _abilityPageShown = false;
            // Aiming at the camera's own position keeps the current direction, so only the field
            // of view eases out to MaxSize.
            _MoveTo(targetCamera.transform.position, MaxSize, true);
            IsInCameraOperation = true;
        }

        /// <summary>Back to the saved position after a load.</summary>
        public void SetLoadGamePos()
        {
            // Also turns on input handling in OnUpdate.
            IsInGame = true;
            _longitude = _loaded[0];
            _latitude = _loaded[1];
            targetCamera.fieldOfView = _loaded[2];
            _Apply(Vector3.zero);
        }

        /// <summary>"0" longitude, "1" latitude, "2" zoom (field of view).</summary>
        public Dictionary<string, object> Serialize(SerializationContext context)
        {
            return new Dictionary<string, object> { { "0", _longitude }, { "1", _latitude }, { "2", targetCamera.fieldOfView } };
        }

        public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            // Convert.ToSingle accepts whatever numeric type the stored values come back as.
            _loaded = new[] { System.Convert.ToSingle(data["0"]), System.Convert.ToSingle(data["1"]), System.Convert.ToSingle(data["2"]) };
        }

        public void ShakeScreen(bool isStrong)
        {
            // A strong shake lasts 0.5 seconds and a weak one 0.25; OnUpdate clears
            // IsInCameraShake when the time runs out.
            _shakeTime = isStrong ? 0.5f : 0.25f;
            IsInCameraShake = true;
        }

        public void ShowAbilityPage() { _abilityPageShown = true; }

        public void HideAbilityPage() { _abilityPageShown = false; }

        /// <summary>hide: the mask holds the bits to keep (the others are cleared); else its bits are added.</summary>
        public void UpdateCameraCullingMask(int mask, ECameraType type, bool hide)
        {
            Camera camera = type == ECameraType.EarthCamera ? targetCamera : earthUICamera;
            // With hide, mask 0b0110 on culling 0b1011 gives 0b0010; without hide, the same mask
            // gives 0b1111.
            camera.cullingMask = hide ? camera.cullingMask & mask : camera.cullingMask | mask;
        }

        public DisasterBase StartSeaLevelRisingSequence1() { return _StartSeaLevelRising(1006); }

        public DisasterBase StartSeaLevelRisingSequence2() { return _StartSeaLevelRising(6010); }

        /// <summary>Shows the block, raises the sea there, and ends the world sequence once the camera has arrived.</summary>
        DisasterBase _StartSeaLevelRising(int blockId)
        {
            Block block;
            // Returns null while a sea level sequence is running or when the block id is not in
            // the world.
            if (_inSeaLevelSequence || !WorldManager.Instance.GetBlockDictionary().TryGetValue(blockId, out block)) return null;
            _inSeaLevelSequence = true;
            WorldManager.Instance.IsSequenceStart = true;
            // The move is animated, so IsInTutorialMoving stays true until the camera arrives,
            // which the coroutine waits for.
            SetCameraLookAt(block.transform.position, MinSize);
            DisasterBase disaster = DisasterManager.Instance.CreateDisaster(EDisasterType.SEALEVELRISING, block.transform.position, 0, 1, -1, -1, blockId);
            StartCoroutine(_EndSeaLevelRising());
            return disaster;
        }

        IEnumerator _EndSeaLevelRising()
        {
            while (IsInTutorialMoving) yield return null;
            // After the camera arrives, two more seconds pass before the world sequence flag is
            // released and the next sequence may start.
            yield return new WaitForSeconds(2f);
            WorldManager.Instance.IsSequenceStart = false;
            _inSeaLevelSequence = false;
        }
    }
}
