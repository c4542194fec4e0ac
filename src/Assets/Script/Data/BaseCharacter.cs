using UnityEngine;
using Assets.Script.Cameras;
using Assets.Script.Manager;

namespace Assets.Script.Data
{
    /// <summary>
    /// A character on the globe. It belongs to a city (StaySourceId, set as soon as it heads there)
    /// and travels to it along the sphere at DistanceFromEarthCenter, spending one move per trip.
    /// </summary>
    public class BaseCharacter : MonoBehaviour
    {
        public float DistanceFromEarthCenter = 65f;

        public int MovingTimeLeft { get; set; }
        public int StaySourceId { get; set; }
        public Vector3 TargetPosition { get; set; }
        /// <summary>CharacterState value: 0 hidden, 1 moving in/preparing, 2 active.</summary>
        public int ActiveState { get; set; }
        public bool IsTraveling { get; protected set; }

        protected virtual int MovingLimit
        {
            get { return CharacterManager.Instance.evilMovingLimit; }
        }

        public virtual void Initialize()
        {
            Reset();
        }

        public virtual void Reset()
        {
            ActiveState = CharacterState.Hide;
            StaySourceId = -1;
            IsTraveling = false;
            MovingTimeLeft = MovingLimit;
            TargetPosition = transform.position;
            gameObject.SetActive(false);
        }

        /// <summary>The city the character is heading for.</summary>
        public void SetPreStayId(int sourceId)
        {
            StaySourceId = sourceId;
        }

        /// <summary>Starts the trip to TargetPosition; being there already counts as arriving.</summary>
        public void RealizePosition()
        {
            IsTraveling = true;
            _Move(0f);
        }

        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }

        public virtual void Show()
        {
            gameObject.SetActive(true);
        }

        protected void _Move(float deltaTime)
        {
            if (!IsTraveling)
            {
                return;
            }
            Vector3 center = CameraControl.Instance.EarthCenterPosition;
            Vector3 pos = transform.position;
            float step = CharacterManager.Instance.characterMoveSpeed * deltaTime;
            if ((TargetPosition - pos).magnitude <= Mathf.Max(step, 0.01f))
            {
                transform.position = TargetPosition;
                IsTraveling = false;
                return;
            }
            pos += (TargetPosition - pos).normalized * step;
            transform.position = center + (pos - center).normalized * DistanceFromEarthCenter;
        }
    }
}
