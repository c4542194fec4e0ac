/*
 * Controls the CO2 bubble for one city or harbor icon. Each period, OnUpdatePerPeriod takes the
 * source's pollution points. When the points are positive, it creates or turns on an idle bubble
 * that is taken from the pool once and parented to the icon on the billboard panel. The points are
 * then added up, scaled and capped. Once the capped value reaches the level-1 threshold, a cloud
 * appears, an event is sent, and a timer starts that collects the bubble automatically. Collecting
 * adds the value to the disaster meter and clears it. Reset or Deserialize must run first, because
 * they load the global table that the thresholds come from.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Assets.Script.Manager;
using Assets.Script.Utilities;
using Assets.Script.Data;
using Assets.Script.UI;
using Assets.Script.UI.VFX;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Plugin.Models;
using Assets.Script.SaveLoad;

namespace Assets.Script.GamePlay.Visual {    	
	public class CO2EffectBehaviour : MonoBehaviour {
		/// <summary>
		/// offset for easy adjustment 
		/// </summary>        
        [HideInInspector]
        public float _PollutionModifier = 0.01f;
        /// <summary>
        /// Raw running total of the pollution points given to OnUpdateBubbleCloud. It is not capped
        /// and is cleared only on collection.
        /// </summary>
        private float _onCollectPollutionPointsFloat = 0f;
        /// <summary>
        /// The scaled value, capped at the level-3 bubble threshold. This is the amount added to
        /// the meter on collection.
        /// </summary>
        private float _onCollectPollutionPoints = 0f;
        public float OnCollectPollutionPoints
        {
            get
            {
                return this._onCollectPollutionPoints;
            }

            set
            {
                this._onCollectPollutionPoints = value;
            }
        }

        private EIconType _iconType = EIconType.NONE;
		/// <summary>
		/// Counts qualifying periods since the last collection. It is reset to 0 by Reset and
		/// OnClickCO2VFX and is saved with the rest of the state.
		/// </summary>
		private int _CO2ShowTimeCount = 0;
		private SourceCO2VFX _co2VFX;

        // variables -> initialzie.
        private int _iconId;

        // variable -> static table.
        private GlobalTableStatic global;

        public SourceCO2VFX CO2VFX {
            get {
                return _co2VFX;
            }
        }

        /// <summary>
        /// The id is a key into the billboard panel's city or harbor icon dictionary and into the
        /// matching source or harbor data.
        /// </summary>
        public void Initialize(int iconId, EIconType iconType) {
            _iconId = iconId;
            _iconType = iconType;
        }

        /// <summary>
        /// Reset method.
        /// </summary>
        public void Reset() {
            _CO2ShowTimeCount = 0;
            global = StaticDataManager.Instance.Get<GlobalTableStatic>(WorldManager.Instance.GlobalTableReadLine);
        }

        public void OnUpdatePerPeriod(int pollutionPoints) {            
            _OnUpdateBubbleIdle(pollutionPoints);
            OnUpdateBubbleCloud(pollutionPoints);
        }

        /// <summary>
        /// The bubble object is created only the first time points are positive. The click handler
        /// is attached only then, so it is subscribed once.
        /// </summary>
        private void _OnUpdateBubbleIdle(int pollutionPoints) {
            if (pollutionPoints > 0) {
                if (_co2VFX == null) {
                    // Instantiate co2 object and pre-initialize.
                    GameObject CO2Obj = SimpleObjectPool.Instance.SpawnObject(EPoolObjectType.CO2_BUBBLE);
                    CO2Obj.transform.position = Vector3.zero;
                    WorldManager.Instance.InitializeObjectPlaySpeed(CO2Obj);
                    Panel_SourceBillboard temp = UIManager.Instance.GetPanel(UIPanelType.InGame_SourceBillboard) as Panel_SourceBillboard;
                    if (_iconType == EIconType.CITY_ICON) {
                        SourceIcon tempSourceIcon = temp.GetSourceIconDic[_iconId];
                        // Passing false keeps the bubble's local transform relative to the icon
                        // instead of its world position.
                        CO2Obj.transform.SetParent(tempSourceIcon.icon.transform, false);
                        _co2VFX = CO2Obj.GetComponent<SourceCO2VFX>();
                        _co2VFX.Initialize(WorldManager.Instance.GetSourceNode(_iconId).gameObject, this, _iconType, _iconId);
                        _co2VFX.onClickCO2Vfx += OnClickCO2VFX;
                        
                    } else if (_iconType == EIconType.HARBON_ICON) {
                        HarborIcon tempHarborIcon = temp.GetHarborIconDictionary()[_iconId];
                        CO2Obj.transform.SetParent(tempHarborIcon.icon.transform, false);
                        _co2VFX = CO2Obj.GetComponent<SourceCO2VFX>();
                        _co2VFX.Initialize(WorldManager.Instance.harborDatas[_iconId].HarborObj, this, _iconType, _iconId);
                        _co2VFX.onClickCO2Vfx += OnClickCO2VFX;
                    } else {
                        // For an unknown icon type, the method returns before any VFX exists, so
                        // later calls will try to create it again.
                        Debug.LogErrorFormat("Unexpected icon type '{0}' in CO2EffectBehaviour", _iconType.ToString());
                        return;
                    }                    
                }
                if (_co2VFX != null && !_co2VFX.IsBubbleIdleOn) {
                    _co2VFX.bubbleIdleAnimator.SetBool("IsBubbleIdle", true);
                    _co2VFX.IsBubbleIdleOn = true;
                }
                // The button is turned on every positive period, but it is turned off only when
                // the idle bubble was on.
                _co2VFX.TrunOnOffCO2Button(true);
            } else{                
                if (_co2VFX != null && _co2VFX.IsBubbleIdleOn) {
                    _co2VFX.bubbleIdleAnimator.SetBool("IsBubbleIdle", false);
                    _co2VFX.IsBubbleIdleOn = false;
                    _co2VFX.TrunOnOffCO2Button(false);
                }
            }
        }

        /// <summary>
        /// Update the bubbles of CO2.
        /// </summary>
        /// <param name="pollutionPoints"> CO2 formed pollution points per second </param>
        public void OnUpdateBubbleCloud(int pollutionPoints) {
            // Nothing builds up until the disaster button is shown and the world temperature has
            // reached the disaster bar threshold.
            if (!SequenceManager.Instance.IsDisasterButtonShow || WorldManager.Instance.WorldTemperature < WorldManager.Instance.DisasterBarShowTemperature) {
                return;
            }
            if (_CO2ShowTimeCount >= 0) {
                _CO2ShowTimeCount += 1;
            }
            _onCollectPollutionPointsFloat += pollutionPoints;
            _onCollectPollutionPoints = _onCollectPollutionPointsFloat * _PollutionModifier;
            // Only the scaled value is capped. The raw total keeps growing, so once it is past the
            // cap, more points do not raise the value that can be collected.
            _onCollectPollutionPoints = _onCollectPollutionPoints > global.Lv3PollutionBubble ? global.Lv3PollutionBubble : _onCollectPollutionPoints;

            if (_onCollectPollutionPoints >= global.Lv1PollutionBubble) {
                // The sound, the cloud animation and the event happen only when the cloud turns
                // on, not on every period above the threshold.
                if (_co2VFX != null && !_co2VFX.IsBubbleCloudOn) {

                    SoundManager.PlayCoinFireSFX(ESFXType.CARBON);

                    _co2VFX.bubbleCloudAnimator.SetBool("IsBubbleCloud", true);
                    _co2VFX.UpdateCloudVFXAlpha(_co2VFX.GetBelongIconAlpha());
                    _co2VFX.IsBubbleCloudOn = true;

                    EventManager.Instance.DispatchEvent(new CarbonBarbleGenerateEventArgs(_iconId));
                }
                if (_co2VFX != null) {
                    // A value of -1 means the collect timer has not started. It is set on the
                    // first qualifying period, and this class never sets it back to -1.
                    if (_co2VFX.StartCanCollectGameTime == -1) {
                        _co2VFX.StartCanCollectGameTime = TimeManager.Instance.gameTime;
                    }
                    // When more game time than co2BubbleCollectTime has passed since the timer
                    // started, the bubble is collected through the VFX's own click path without
                    // the player.
                    if (_co2VFX.StartCanCollectGameTime != -1 && TimeManager.Instance.gameTime - _co2VFX.StartCanCollectGameTime > WorldManager.Instance.co2BubbleCollectTime) {
                        _co2VFX.OnClickVFX();
                    }
                }                

            } else {
                if (_co2VFX != null && _co2VFX.IsBubbleCloudOn) {
                    _co2VFX.bubbleCloudAnimator.SetBool("IsBubbleCloud", false);
                    _co2VFX.IsBubbleCloudOn = false;
                }
            }
        }

        /// <summary>
        /// CO2 VFX Click -> increase the disastroymeter by adding co2 points.
        /// </summary>
        public void OnClickCO2VFX() {
            
            // The capped value is added before both totals are zeroed, so the meter gets exactly
            // what was shown.
            DisasterManager.Instance.disasterPointManager.Increase(_onCollectPollutionPoints);
            _onCollectPollutionPointsFloat = 0;
            _onCollectPollutionPoints = 0f;

            _CO2ShowTimeCount = 0;
            _co2VFX.PlayBubbleExplosionVFX(true);
            _co2VFX.UpdateCloudVFXAlpha(0);
            _co2VFX.bubbleCloudAnimator.SetBool("IsBubbleCloud", false);
            _co2VFX.IsBubbleCloudOn = false;
        }
        
        /// <summary>
        /// Save keys are these values written as integer strings, "0" to "2". Reordering the enum
        /// would change the keys in save data.
        /// </summary>
        private enum SaveLoadItem {
            CO2SHOWTIMECOUNT,
            ONCOLLECTPOLLUTIONPOINTS,
            ONCOLLECTPOLLUTIONPOINTSFLOAT,
        }
        private string T(SaveLoadItem item) {
            return ((int)item).ToString();
        }
        
        public Dictionary<string, object> Serialize(SerializationContext context) {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data[T(SaveLoadItem.CO2SHOWTIMECOUNT)] = _CO2ShowTimeCount;
            data[T(SaveLoadItem.ONCOLLECTPOLLUTIONPOINTS)] = _onCollectPollutionPoints;
            data[T(SaveLoadItem.ONCOLLECTPOLLUTIONPOINTSFLOAT)] = _onCollectPollutionPointsFloat;
            return data;
        }
        /// <summary>
        /// The global table is reloaded here because a loaded object may skip Reset. Convert
        /// accepts any stored number type.
        /// </summary>
        public void Deserialize(SerializationContext context, CWDictionary<string, object> data) {
            global = StaticDataManager.Instance.Get<GlobalTableStatic>(WorldManager.Instance.GlobalTableReadLine);
            _CO2ShowTimeCount = Convert.ToInt32(data[T(SaveLoadItem.CO2SHOWTIMECOUNT)]);
            _onCollectPollutionPoints = Convert.ToSingle(data[T(SaveLoadItem.ONCOLLECTPOLLUTIONPOINTS)]);
            _onCollectPollutionPointsFloat = Convert.ToSingle(data[T(SaveLoadItem.ONCOLLECTPOLLUTIONPOINTSFLOAT)]);
        }

        /// <summary>
        /// Only CITY_ICON and HARBON_ICON are handled when creating the bubble. Any other value
        /// logs an error.
        /// </summary>
        public enum EIconType {
            NONE = -1,
            CITY_ICON = 0,
            HARBON_ICON = 1,
            SUM = 2,
        }
    }
}
