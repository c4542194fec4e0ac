/*
 * A scene-wide hub for game notifications. The first EventManager to run Awake becomes the static
 * Instance. The class exposes one .NET event per notification kind and one DispatchEvent overload
 * per event-args type, and each overload raises the matching event with the manager as sender.
 * Publishers call Instance.DispatchEvent with a new args object, and subscribers attach with += on
 * Instance. Handlers run synchronously on the caller's thread before DispatchEvent returns.
 * Nothing is queued or remembered, so a notification raised while nobody is subscribed is lost.
 */
using System;
using UnityEngine;

namespace Assets.Script.Manager
{
    public class EventManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first EventManager whose Awake runs; later instances leave it unchanged.
        /// </summary>
        private static EventManager _instance;
        public static EventManager Instance
        {
            get
            {
                // Null until some EventManager has run Awake, so a component reading it from its
                // own Awake may see null, depending on script execution order.
                return _instance;
            }
        }

        public EventManager()
        {
        }
        /// <summary>
        /// These are field-like events, so outside classes can only add or remove handlers with +=
        /// and -=. Raising any of them goes through a DispatchEvent overload below, and every event
        /// declared here has exactly one such overload.
        /// </summary>
        public event EventHandler<ClickOnWorldEventArgs> OnClickWorld;
        public event EventHandler<GamePhaseChangeEventArgs> OnGamePhaseChange;
        public event EventHandler<EarthClickEventArgs> OnClickEarth;
        public event EventHandler<EarthDownEventArgs> OnDownEarth;
        public event EventHandler<EarthUpEventArgs> OnUpEarth;
        public event EventHandler<AbilityGenerateEventArgs> OnAbilityGenerated;
        public event EventHandler<AbilityDegenerateEventArgs> OnAbilityDegenerated;
        public event EventHandler<OnRegionKillArgs> OnRegionKill;
        public event EventHandler<OnRegionAffectedArgs> OnRegionAffected;
        public event EventHandler<LeoAppearEventArgs> OnLeoAppear;
        public event EventHandler<LeoTravelEventArgs> OnLeoTravel;
        public event EventHandler<DisasterBeginEventArgs> OnDisasterBegin;
        public event EventHandler<DisasterEndEventArgs> OnDisasterEnd;
        public event EventHandler<DisasterDamageEventArgs> OnDisasterDamage;
        public event EventHandler<DisasterSequenceEndEventArgs> OnDisasterSequenceEnd;
        /// <summary>
        /// Subscribers must use this member name as spelled. It is raised by the
        /// DisasterSelectedEventArgs overload.
        /// </summary>
        public event EventHandler<DisasterSelectedEventArgs> OnDisasterSeleced;
        public event EventHandler<DisasterMakeDamageEventArgs> OnDisasterMakeDamage;
        public event EventHandler<DarkForcePointIncreasedEventArgs> OnDarkForcePointIncreased;
        public event EventHandler<DisasterPointIncreasedEventArgs> OnDisasterPointIncreased;
        public event EventHandler<DarkForcePointVFXArriveDestEventArgs> OnDarkForceArriveDest;
        public event EventHandler<DisasterPointVFXArriveDestEventArgs> OnDisasterPointArriveDest;
        public event EventHandler<CarbonBarbleGenerateEventArgs> OnCarbonBarbleGenerate;
        public event EventHandler<GameStateChangeEventArgs> OnGameStateChange;
        public event EventHandler<GameSpeedChangeEventArgs> OnGameSpeedChange;
        public event EventHandler<LeoWeakEventArgs> OnLeoWeak;
        public event EventHandler<OnProfitCoinGenerateEventArgs> OnProfitCoinGenerate;
        public event EventHandler<OnDisasterButtonFullArgs> OnDisasterButtonFull;
        public event EventHandler<UIClickEventArgs> OnClickUI;
        public event EventHandler<ScreenClickEventArgs> OnClickScreen;
        public event EventHandler<IconArivedHarborEventArgs> OnIconArrivedHarbor;
        public event EventHandler<AwarenessCountDownBeginEventArgs> OnAwarenessCountDownBegin;
        public event EventHandler<AwarenessCountDownEndEventArgs> OnAwarenessCountDownEnd;


        private void Awake()
        {
            // The comparison uses UnityEngine.Object's == operator, so a previous instance that
            // has been destroyed counts as null and the newcomer takes its place.
            if (_instance != null)
            {
                // Destroys only this duplicate component; the GameObject and its other components
                // stay. GameManager, by contrast, destroys the whole GameObject of a duplicate.
                GameObject.Destroy(this);
            }
            else
            {
                _instance = this;
            }
        }

        public void Initialize()
        {
        }

        public void Reset()
        {
        }

        
        #region Dispatch Event
        /// <summary>
        /// The compile-time type of args picks the overload, so the args class alone decides which
        /// event fires. The null check avoids a NullReferenceException when nobody is subscribed,
        /// and the notification is then dropped. Handlers run in subscription order. If one throws,
        /// the exception leaves DispatchEvent and the later handlers are not called.
        /// </summary>
        public void DispatchEvent(ClickOnWorldEventArgs args)
        {
            if (OnClickWorld != null)
            {
                OnClickWorld(this, args);
            }
        }

        /// <summary>
        /// Phase, state (GameStateChangeEventArgs) and speed (GameSpeedChangeEventArgs) changes are
        /// separate events; a subscriber to one receives none of the others.
        /// </summary>
        public void DispatchEvent(GamePhaseChangeEventArgs args)
        {
            if (OnGamePhaseChange != null)
            {
                OnGamePhaseChange(this, args);
            }
        }

        /// <summary>
        /// Click, down and up on the earth arrive as three independent events. Nothing here orders
        /// them or pairs a down with an up.
        /// </summary>
        public void DispatchEvent(EarthClickEventArgs args)
        {
            if (OnClickEarth != null)
            {
                OnClickEarth(this, args);
            }
        }

        public void DispatchEvent(EarthDownEventArgs args)
        {
            if (OnDownEarth != null)
            {
                OnDownEarth(this, args);
            }
        }

        public void DispatchEvent(EarthUpEventArgs args)
        {
            if (OnUpEarth != null)
            {
                OnUpEarth(this, args);
            }
        }

        public void DispatchEvent(AbilityGenerateEventArgs args)
        {
            if (OnAbilityGenerated != null)
            {
                OnAbilityGenerated(this, args);
            }
        }

        public void DispatchEvent(AbilityDegenerateEventArgs args)
        {
            if (OnAbilityDegenerated != null)
            {
                OnAbilityDegenerated(this, args);
            }
        }

        public void DispatchEvent(OnRegionKillArgs args)
        {
            if (OnRegionKill != null)
            {
                OnRegionKill(this, args);
            }
        }

        public void DispatchEvent(OnRegionAffectedArgs args)
        {
            if (OnRegionAffected != null)
            {
                OnRegionAffected(this, args);
            }
        }

        public void DispatchEvent(LeoAppearEventArgs args)
        {
            if (OnLeoAppear != null)
            {
                OnLeoAppear(this, args);
            }
        }

        public void DispatchEvent(LeoTravelEventArgs args)
        {
            if (OnLeoTravel != null)
            {
                OnLeoTravel(this, args);
            }
        }

        /// <summary>
        /// DisasterBegin and DisasterEnd are not paired by this class. Subscribers that need state
        /// between a begin and its end must keep it themselves.
        /// </summary>
        public void DispatchEvent(DisasterBeginEventArgs args)
        {
            if (OnDisasterBegin != null)
            {
                OnDisasterBegin(this, args);
            }
        }

        public void DispatchEvent(DisasterEndEventArgs args)
        {
            if (OnDisasterEnd != null)
            {
                OnDisasterEnd(this, args);
            }
        }

        /// <summary>
        /// DisasterDamage here and DisasterMakeDamage further down use different args types and
        /// reach different subscriber lists.
        /// </summary>
        public void DispatchEvent(DisasterDamageEventArgs args)
        {
            if (OnDisasterDamage != null)
            {
                OnDisasterDamage(this, args);
            }
        }

        public void DispatchEvent(DisasterSequenceEndEventArgs args)
        {
            if (OnDisasterSequenceEnd != null)
            {
                OnDisasterSequenceEnd(this, args);
            }
        }

        public void DispatchEvent(DisasterSelectedEventArgs args)
        {
            if (OnDisasterSeleced != null)
            {
                OnDisasterSeleced(this, args);
            }
        }

        public void DispatchEvent(DisasterMakeDamageEventArgs args)
        {
            if (OnDisasterMakeDamage != null)
            {
                OnDisasterMakeDamage(this, args);
            }
        }

        public void DispatchEvent(DarkForcePointIncreasedEventArgs args)
        {
            if (OnDarkForcePointIncreased != null)
            {
                OnDarkForcePointIncreased(this, args);
            }
        }

        public void DispatchEvent(DisasterPointIncreasedEventArgs args)
        {
            if (OnDisasterPointIncreased != null)
            {
                OnDisasterPointIncreased(this, args);
            }
        }

        /// <summary>
        /// The two VFX-arrival events are separate from the point-increased events above;
        /// subscribing to DarkForcePointIncreased does not deliver arrivals.
        /// </summary>
        public void DispatchEvent(DarkForcePointVFXArriveDestEventArgs args)
        {
            if (OnDarkForceArriveDest != null)
            {
                OnDarkForceArriveDest(this, args);
            }
        }

        public void DispatchEvent(DisasterPointVFXArriveDestEventArgs args)
        {
            if (OnDisasterPointArriveDest != null)
            {
                OnDisasterPointArriveDest(this, args);
            }
        }

        public void DispatchEvent(CarbonBarbleGenerateEventArgs args)
        {
            if (OnCarbonBarbleGenerate != null)
            {
                OnCarbonBarbleGenerate(this, args);
            }
        }

        public void DispatchEvent(LeoWeakEventArgs args)
        {
            if (OnLeoWeak != null)
            {
                OnLeoWeak(this, args);
            }
        }
        
        public void DispatchEvent(GameStateChangeEventArgs args)
        {
            if (OnGameStateChange != null)
            {
                OnGameStateChange(this, args);
            }
        }

        public void DispatchEvent(GameSpeedChangeEventArgs args)
        {
            if (OnGameSpeedChange != null)
            {
                OnGameSpeedChange(this, args);
            }
        }

        public void DispatchEvent(OnDisasterButtonFullArgs args)
        {
            if (OnDisasterButtonFull != null)
            {
                OnDisasterButtonFull(this, args);
            }
        }

        public void DispatchEvent(OnProfitCoinGenerateEventArgs args)
        {
            if (OnProfitCoinGenerate != null)
            {
                OnProfitCoinGenerate(this, args);
            }
        }

        /// <summary>
        /// UI clicks, screen clicks and world clicks (ClickOnWorldEventArgs) go to three separate
        /// subscriber lists.
        /// </summary>
        public void DispatchEvent(UIClickEventArgs args)
        {
            if (OnClickUI != null)
            {
                OnClickUI(this, args);
            }
        }

        public void DispatchEvent(ScreenClickEventArgs args)
        {
            if (OnClickScreen != null)
            {
                OnClickScreen(this, args);
            }
        }

        public void DispatchEvent(IconArivedHarborEventArgs args)
        {
            if (OnIconArrivedHarbor != null)
            {
                OnIconArrivedHarbor(this, args);
            }
        }

        /// <summary>
        /// Countdown begin and end are separate events with no shared state kept here.
        /// </summary>
        public void DispatchEvent(AwarenessCountDownBeginEventArgs args)
        {
            if (OnAwarenessCountDownBegin != null)
            {
                OnAwarenessCountDownBegin(this, args);
            }
        }

        public void DispatchEvent(AwarenessCountDownEndEventArgs args)
        {
            if (OnAwarenessCountDownEnd != null)
            {
                OnAwarenessCountDownEnd(this, args);
            }
        }
        #endregion Dispatch Event
    }
}
