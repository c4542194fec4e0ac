using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.Script.Manager;
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;

namespace Assets.Script.Data
{
    /// <summary>
    /// Leo, the opposing character. Its influence in a region is what the region's Leo rumors leave
    /// of it; without influence it is disabled. When hidden it waits ReBirthTime periods to return.
    /// </summary>
    public class CharacterLeo : BaseCharacter
    {
        public int ReBirthTime = 12;

        public LeoState currentState = LeoState.NOT_WORK;
        public int ReBirthTimeCount { get; set; }
        public SourceNode cityObj { get; set; }

        protected override int MovingLimit
        {
            get { return CharacterManager.Instance.LeoMovingLimit; }
        }

        /// <summary>1 minus the leoReduce of the rumors learnt in the region Leo stays in, at least 0.</summary>
        public float Influence
        {
            get
            {
                LearntAbility rumor;
                float reduce = 0f;
                if (AbilityManager.Instance.LearntRumorLeoAbilities.TryGetValue(GetStayRegionId(), out rumor))
                {
                    reduce = rumor.leoReduce;
                }
                return Mathf.Clamp01(1f - reduce);
            }
        }

        public override void Reset()
        {
            currentState = LeoState.NOT_WORK;
            ReBirthTimeCount = 0;
            cityObj = null;
            base.Reset();
        }

        public void OnUpdate(float deltaTime)
        {
            _Move(deltaTime);
            if (!IsTraveling && ActiveState == CharacterState.Active)
            {
                currentState = Influence > 0f ? LeoState.WORK : LeoState.DISABLE;
            }
        }

        protected override void OnArrive()
        {
            cityObj = WorldManager.Instance.GetSourceNode(StaySourceId);
        }

        public override void Hide()
        {
            ReBirthTimeCount = ReBirthTime;
            cityObj = null;
            base.Hide();
        }

        public int GetStayRegionId()
        {
            SourceNode city = WorldManager.Instance.GetSourceNode(StaySourceId);
            return city != null ? city.BelongedRegion.regionId : -1;
        }

        /// <summary>True while Leo is at work in that city.</summary>
        public bool IsLeoTakeEffectOnCity(int cityId)
        {
            return StaySourceId == cityId && !IsTraveling && ActiveState == CharacterState.Active && currentState != LeoState.DISABLE;
        }

        private enum SaveLoadItem
        {
            ACTIVESTATE,
            STAYSOURCEID,
            PRESTAYID,
            MOVINGTIMELEFT,
            REBIRTHTIMECOUNT,
            CURRENTSTATE,
            POSITION,
            TARGETPOSITION,
            ISTRAVELING,
        }

        private string T(SaveLoadItem item) { return ((int)item).ToString(); }

        public Dictionary<string, object> Serialize(SerializationContext context)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict[T(SaveLoadItem.ACTIVESTATE)] = ActiveState;
            dict[T(SaveLoadItem.STAYSOURCEID)] = StaySourceId;
            dict[T(SaveLoadItem.PRESTAYID)] = _preStayId;
            dict[T(SaveLoadItem.MOVINGTIMELEFT)] = MovingTimeLeft;
            dict[T(SaveLoadItem.REBIRTHTIMECOUNT)] = ReBirthTimeCount;
            dict[T(SaveLoadItem.CURRENTSTATE)] = (int)currentState;
            dict[T(SaveLoadItem.POSITION)] = JsonUtility.ToJson(transform.position);
            dict[T(SaveLoadItem.TARGETPOSITION)] = JsonUtility.ToJson(TargetPosition);
            dict[T(SaveLoadItem.ISTRAVELING)] = IsTraveling;
            return dict;
        }

        public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            ActiveState = Convert.ToInt32(data[T(SaveLoadItem.ACTIVESTATE)]);
            StaySourceId = Convert.ToInt32(data[T(SaveLoadItem.STAYSOURCEID)]);
            _preStayId = Convert.ToInt32(data[T(SaveLoadItem.PRESTAYID)]);
            MovingTimeLeft = Convert.ToInt32(data[T(SaveLoadItem.MOVINGTIMELEFT)]);
            ReBirthTimeCount = Convert.ToInt32(data[T(SaveLoadItem.REBIRTHTIMECOUNT)]);
            currentState = (LeoState)Convert.ToInt32(data[T(SaveLoadItem.CURRENTSTATE)]);
            transform.position = (Vector3)JsonUtility.FromJson(data[T(SaveLoadItem.POSITION)] as string, typeof(Vector3));
            TargetPosition = (Vector3)JsonUtility.FromJson(data[T(SaveLoadItem.TARGETPOSITION)] as string, typeof(Vector3));
            IsTraveling = Convert.ToBoolean(data[T(SaveLoadItem.ISTRAVELING)]);
            cityObj = WorldManager.Instance.GetSourceNode(StaySourceId);
            gameObject.SetActive(ActiveState != CharacterState.Hide);
        }
    }
}
