/*
 * Per-harbor state: pollution points, an active flag, uncollected currency, a coin count and a
 * CO2EffectBehaviour icon added to the harbor object. Initialize must run first, because Reset,
 * Serialize and Deserialize all use that component. Save data is a dictionary keyed by each
 * SaveLoadItem's number as a string, with the effect's own data nested under its key.
 */
using Assets.Script.GamePlay.Visual;
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Assets.Script.Data
{
    public class HarborData
    {
        /// <summary>
        /// Keys are the members' integer values, so reordering or inserting members changes the
        /// keys that existing saves use.
        /// </summary>
        private enum SaveLoadItem
        {
            POLLUTIONPOINT,
            ISACTIVE,
            CO2EFFECTBEHAVIOUR,
            COINCOUNT,
            CURRENCYNOTCOLLECT,
        }
        private int _id;
        private float _pollutionPoint;
        private GameObject _HarborObj;
        private bool _isActive;
        private CO2EffectBehaviour _co2EffectBehaviour;
        public int coinCount;
        public float currencyNotCollect;

        public int Id
        {
            get
            {
                return _id;
            }
        }

        public float PollutionPoint
        {
            get
            {
                return _pollutionPoint;
            }
            set
            {
                _pollutionPoint = value;
            }
        }

        public GameObject HarborObj
        {
            get
            {
                return _HarborObj;
            }
            set
            {
                _HarborObj = value;
            }
        }

        public bool IsActive
        {
            get
            {
                return _isActive;
            }
            set
            {
                _isActive = value;
            }
        }

        public void Initialize(int id, GameObject harborObject)
        {

            _id = id;
            _HarborObj = harborObject;
            // The icon behaviour is created here and belongs to this harbor; it gets the harbor id
            // and the harbor icon type.
            _co2EffectBehaviour = _HarborObj.AddComponent<CO2EffectBehaviour>();
            _co2EffectBehaviour.Initialize(Id, CO2EffectBehaviour.EIconType.HARBON_ICON);
            Reset();
        }

        public void Reset()
        {
            _pollutionPoint = 0.0f;
            _isActive = false;
            _co2EffectBehaviour.Reset();
            coinCount = 0;
            currencyNotCollect = 0;
        }

        public void OnUpdateHarborData(LearntAbility ability, RegionLinkLine linkLine)
        {
            // Active state follows whether the link line is turned on; PollutionPoint is set to
            // zero on either branch.
            IsActive = linkLine.IsTurnedOn;
            if (!IsActive)
            {
                PollutionPoint = 0.0f;
            }
            else
            {
                PollutionPoint = 0.0f;
            }
        }

        private string T(SaveLoadItem item)
        {
            // Example: COINCOUNT has value 3, giving the key "3".
            return ((int)item).ToString();
        }

        public Dictionary<string, object> Serialize(SerializationContext context)
        {
            var data = new Dictionary<string, object>();
            data[T(SaveLoadItem.POLLUTIONPOINT)] = _pollutionPoint;
            data[T(SaveLoadItem.ISACTIVE)] = _isActive;
            data[T(SaveLoadItem.CO2EFFECTBEHAVIOUR)] = _co2EffectBehaviour.Serialize(context);
            data[T(SaveLoadItem.COINCOUNT)] = coinCount;
            data[T(SaveLoadItem.CURRENCYNOTCOLLECT)] = currencyNotCollect;
            return data;
        }

        public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            _pollutionPoint = Convert.ToSingle(data[T(SaveLoadItem.POLLUTIONPOINT)]);
            _isActive = Convert.ToBoolean(data[T(SaveLoadItem.ISACTIVE)]);
            // The nested effect data must be a Dictionary<string, object>; it is wrapped in a
            // CWDictionary before being passed to the component.
            var data_c = new CWDictionary<string, object>(data[T(SaveLoadItem.CO2EFFECTBEHAVIOUR)] as Dictionary<string, object>);
            _co2EffectBehaviour.Deserialize(context, data_c);
            // Convert.ToSingle and ToInt32 accept any convertible numeric type stored under the
            // key, not only float or int.
            currencyNotCollect = Convert.ToSingle(data[T(SaveLoadItem.CURRENCYNOTCOLLECT)]);
            coinCount = Convert.ToInt32(data[T(SaveLoadItem.COINCOUNT)]);
        }
    }

}
