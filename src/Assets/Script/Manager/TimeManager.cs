/*
 * Drives the game clock. Each frame, OnUpdate adds up real seconds while the state is GAME_ON.
 * Once a speed-scaled interval has passed, it runs a period update that advances GameTime by one
 * month and ticks the world, region, disaster, character, AI and win/lose managers in a fixed
 * order. TimePlay, TimePause and TimeAccelerate set the speed state and then go through
 * SetGameState, which picks the time factor and raises state and speed change events. That factor
 * sets both the period interval and the per-frame fraction passed to characters. The turn count,
 * game dates and round timing are saved and restored through ISerializableData.
 */
#region

using System;
using System.Collections.Generic;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.SaveLoad;
using Assets.Script.UI;
using Assets.Script.Utilities;
using UnityEngine;

#endregion

namespace Assets.Script.Manager
{
public class TimeManager : MonoBehaviour, ISerializableData
{
    /// <summary>
    /// NONE and GAME_END make OnUpdate do nothing except count played minutes. Every state other
    /// than GAME_ON, GAME_START included, never starts a period.
    /// </summary>
    public enum EGameState
    {
        NONE = -1,
        GAME_START,
        GAME_END,
        GAME_PAUSE,
        GAME_ON,
        LOGIC_PAUSE,

        NUM
    }

    /// <summary>
    /// This state only matters in SetGameState while the state is GAME_ON: NORMAL and PAUSE give
    /// factor 1, and ACCELERATE gives 2 or the debug factor.
    /// </summary>
    public enum EGameSpeedState
    {
        NORMAL,
        ACCELERATE,
        PAUSE
    }

    /// <summary>
    /// The ordinal of each value becomes its save key through T, so reordering or inserting members
    /// changes the keys that older saves were written with.
    /// </summary>
    private enum SaveLoadItem
    {
        GAMETIME,
        GAMEBEGINTIME,
        PASSTURNS,
        STARTTIMEOFTHISROUND,
        PLAYEDTIMEOFTHISROUND
    }

    /// <summary>
    /// Real seconds per period at time factor 1. GetTimeUpdateInterval divides this by the factor,
    /// so at factor 2 a period takes 1 second.
    /// </summary>
    public float UpdateInterval = 2f; // 默认值为2

    public float OneRoundTime = 7f;
    
    private static TimeManager _instance;
    private EGameState       _currentGameState   = EGameState.NONE;
    private EGameSpeedState  _gameSpeedState     = EGameSpeedState.PAUSE;
    private EGameSpeedState _lastGameSpeedState = EGameSpeedState.PAUSE;
    /// <summary>
    /// The speed multiplier: 0 while paused, 1 for normal play or logic pause, and 2 or
    /// DebugTimeFactor while accelerated.
    /// </summary>
    private float            _timeFactor         = 1f;

    public DateTime GameBeginTime;

    public DateTime GameTime;

    // for auto save
    private float _saveDeltaTime;
    /// <summary>
    /// Real seconds accumulated toward the next period.
    /// </summary>
    private float _deltaTime;
    /// <summary>
    /// The fraction of a period that elapsed in this frame, exposed through the deltaTime property.
    /// </summary>
    private float _deltaDay;
    /// <summary>
    /// Takes effect only when isDebugForceTimeFactor is set and this value is larger than the
    /// factor in use when acceleration starts.
    /// </summary>
    public float DebugTimeFactor = 1f;
    public bool isNeedAutoSave = true;

    private float SaveTimeInterval = 20f; // 自动存档周期,20秒

    public bool isDebugForceTimeFactor = false;

    //是否按下暂停键改变游戏暂停状态
    private bool _isManuallyPaused;
    
    //每轮游戏的开始时间
    private string _startTimeOfThisRound = string.Empty;
    
    //每局开始到结束用时
    private double _playedMinutesOfThisRound;
    
    public static TimeManager Instance { get { return _instance; } }
    public bool IsManullyPaused { get { return _isManuallyPaused; } }
    public string StartTimeofThisRound { get { return _startTimeOfThisRound; } }
    public double PlayedMinutesOfThisRound { get { return _playedMinutesOfThisRound; } }

    public void Initialize()
    {
        Reset();
    }

    public void Reset()
    {
        // Both dates start equal, so gameTotalDays stays 0 until the first period moves GameTime
        // forward.
        GameTime      = DateTime.Now;
        GameBeginTime = DateTime.Now;

        _passTurns = 0;

        _currentGameState   = EGameState.GAME_START;
        _gameSpeedState     = EGameSpeedState.PAUSE;
        _lastGameSpeedState = EGameSpeedState.PAUSE;

        _deltaTime     = 0;
        _saveDeltaTime = 0;
        _deltaDay      = 0;

        _timeFactor       = 1;
        _isManuallyPaused = false;

        DebugTimeFactor        = 1;
        isDebugForceTimeFactor = false;

        // The HUD panel may not exist yet, so its time buttons are reset only when it is found.
        var panel = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
        if (panel != null)
        {
            panel.ResetTimeButtonVisualState();
        }
        
        // DateTime.ToString formats this with the current culture.
        _startTimeOfThisRound = DateTime.Now.ToString();
        _playedMinutesOfThisRound = 0;
    }

    public void SetGameState( EGameState gameState )
    {
        var previousState = _currentGameState;
        // Until a start region is chosen, any requested state becomes GAME_PAUSE. After that, a
        // manual pause still overrides the request, so only TimePlay or TimeAccelerate, which
        // clear the flag first, can resume play.
        if (WorldManager.Instance.StartRegionChoosed)
        {
            _currentGameState = _isManuallyPaused ? EGameState.GAME_PAUSE : gameState;
        }
        else
        {
            _currentGameState = EGameState.GAME_PAUSE;
        }

        //状态切换
        if (previousState != _currentGameState)
        {
            // Fires only on a real change, so repeated calls with the same state raise no event.
            EventManager.Instance.DispatchEvent(
                new GameStateChangeEventArgs(previousState, _currentGameState));
        }

        //在状态或加速状态切换时做处理
        if (previousState != _currentGameState || _lastGameSpeedState != _gameSpeedState)
        {
            // The factor is recomputed when the state changes or when _gameSpeedState differs from
            // _lastGameSpeedState. The Time* methods update _lastGameSpeedState only after this
            // call, which is why switching from NORMAL to ACCELERATE while already GAME_ON still
            // changes the speed. Any other state keeps the old factor.
            var previousFactor = 0.0f;
            var currentFactor  = 0.0f;
            switch (_currentGameState)
            {
                    //called when game start
                case EGameState.GAME_ON:
                    SoundManager.UnPause();

                    if (_gameSpeedState == EGameSpeedState.NORMAL)
                    {
                        previousFactor = 1;
                        currentFactor  = _timeFactor;
                    }
                    else if (_gameSpeedState == EGameSpeedState.ACCELERATE)
                    {
                        // The debug factor is used only when forced and larger than the factor
                        // before this switch; otherwise acceleration is a fixed 2.
                        if (DebugTimeFactor > _timeFactor && isDebugForceTimeFactor)
                        {
                            previousFactor = DebugTimeFactor;
                        }
                        else
                        {
                            previousFactor = 2;
                        }

                        currentFactor = _timeFactor;
                    }
                    else
                    {
                        previousFactor = 1;
                        currentFactor  = _timeFactor;
                    }

                    // At this point previousFactor holds the new factor and currentFactor the old
                    // one, so SetGameSpeed receives them in old-then-new order. For example, going
                    // from NORMAL at factor 1 to ACCELERATE stores 2 and raises a speed event from
                    // 1 to 2.
                    _timeFactor = previousFactor;
                    SetGameSpeed(currentFactor, previousFactor);
                    break;

                case EGameState.GAME_PAUSE:
                    SoundManager.Pause();
                    // A factor of 0 makes GetTimeUpdateInterval return infinity, so no period
                    // fires while paused.
                    previousFactor = 0;
                    currentFactor  = _timeFactor;
                    _timeFactor    = previousFactor;
                    SetGameSpeed(currentFactor, previousFactor);
                    break;

                case EGameState.LOGIC_PAUSE:
                    // Logic pause runs at factor 1, but since it is not GAME_ON it still fires no
                    // periods.
                    previousFactor = 1;
                    currentFactor  = _timeFactor;
                    _timeFactor    = previousFactor;
                    SetGameSpeed(currentFactor, previousFactor);
                    break;
            }
        }
    }

    public EGameState GetGameState()
    {
        return _currentGameState;
    }

    public bool IsLogicPause()
    {
        return _currentGameState == EGameState.LOGIC_PAUSE;
    }

    public void SetGameSpeed( float previousFactor, float currentFactor )
    {
        if (previousFactor != currentFactor)
        {
            EventManager.Instance.DispatchEvent(
                new GameSpeedChangeEventArgs(previousFactor, currentFactor));
        }
    }



    public float GetTimeUpdateInterval()
    {
        // Guards the division below. Infinity keeps the threshold test in IsNewPeriodBegins false.
        if(_timeFactor == 0)
           return float.PositiveInfinity;
        return this.UpdateInterval / _timeFactor;
    }

    public void OnUpdate()
    {
        
        // Counted before the state check, so time spent paused or after the game ends still adds
        // to the round's played minutes.
        _playedMinutesOfThisRound += Time.deltaTime / 60;
        if (_currentGameState == EGameState.NONE
            || _currentGameState == EGameState.GAME_END)
        {
            return;
        }
        if (IsNewPeriodBegins())
        {
            OnUpdateDataPerPeriod();
        }

        if( GetGameState() == TimeManager.EGameState.GAME_ON )
        {
            // deltaTime here is the property that returns _deltaDay, the fraction of a period, not
            // Unity's Time.deltaTime.
            CharacterManager.Instance.OnUpdate( deltaTime );
        }
    }



    public void TimeAccelerate()
    {
        // *** 加速 ***
        _isManuallyPaused = false;
        _gameSpeedState   = EGameSpeedState.ACCELERATE;

        SetGameState(EGameState.GAME_ON);
        _lastGameSpeedState = _gameSpeedState;
        
        // A pending disaster button is closed when play resumes or speeds up; pausing leaves it
        // open.
        if(DisasterManager.Instance.IsUIDisasterButtonActive())
            DisasterManager.Instance.ShutDownUIDisasterButton();
    }

    public void TimePause()
    {
        // *** 暂停 ***
        _isManuallyPaused = true;
        _gameSpeedState   = EGameSpeedState.PAUSE;

        SetGameState(EGameState.GAME_PAUSE);
        _lastGameSpeedState = _gameSpeedState;
    }

    public void TimePlay()
    {
        // *** 开始 ***
        _isManuallyPaused = false;
        _gameSpeedState   = EGameSpeedState.NORMAL;

        SetGameState( EGameState.GAME_ON );
        _lastGameSpeedState = _gameSpeedState;
        
        if(DisasterManager.Instance.IsUIDisasterButtonActive())
            DisasterManager.Instance.ShutDownUIDisasterButton();
    }

    private void Awake()
    {
        // A second instance destroys its whole GameObject, and the first one stays as Instance.
        if ( _instance )
        {
            Destroy( gameObject );
            return;
        }
        _instance = this;
    }

    //Check if GameTurns can update
    private bool IsNewPeriodBegins()
    {
        // Outside GAME_ON nothing accumulates and the frame fraction is set to zero, so paused
        // time never counts toward a period.
        if( _currentGameState != EGameState.GAME_ON )
        {
            _deltaDay = 0.0f;
            return false;
        }

        var isPeriodIncreased = false;
        // Example: a 0.02 s frame with UpdateInterval 2 and factor 2 gives 0.02. The interval is
        // then 1 s, about 50 such frames, so the fractions add up to roughly one per period.
        _deltaDay = Time.deltaTime / UpdateInterval * timeFactor;
        _deltaTime += Time.deltaTime;
        _saveDeltaTime +=  Time.deltaTime;

        if( WorldManager.Instance.IsSequenceStart )
        {
            // The save timer is held at zero while a sequence is running.
            _saveDeltaTime = 0;
        }

        if (_deltaTime >= GetTimeUpdateInterval())
        {
            // Reset to zero rather than reduced by the interval, so any time past the threshold is
            // not carried into the next period.
            _deltaTime = 0;
            isPeriodIncreased = true;
        }
        return isPeriodIncreased;
    }

    public void OnUpdateDataFirstTime()
    {
        // Runs the per-period work once without counting a turn or advancing the month.
        _deltaTime = 0f;
        _saveDeltaTime = 0;
        OnUpdateDataPerPeriod( true );
    }

    private void OnUpdateDataPerPeriod( bool firstTime = false )
    {
        if( !firstTime )
        {
            _passTurns++;
            GameTime = GameTime.AddMonths(1);
        }

        // gameTime equals _passTurns, so growth fires on every turn that is a multiple of the
        // interval; an interval of 12 gives turns 12, 24, 36 and so on. The interval must be
        // nonzero, because % by zero throws.
        if (gameTime > 0) //第一个月不计算
        {
            if (gameTime % WorldManager.Instance.PopulationGrowthInterval == 0)
            {
                WorldManager.Instance.PopulationGrowthTimes++;
                WorldManager.Instance.OnUpdateHUDWorldPopulation();
            }
        }
        
        
        // Managers tick in this fixed order. The win/lose check runs after the world, character,
        // AI and dark force updates, so it sees this period's values.
        DisasterSequenceManager.Instance.OnUpdatePerPeriod();
        DisasterManager.Instance.OnUpdate();
        WorldManager.Instance.OnUpdatePerPeriod();

        foreach( var item in WorldManager.Instance.GetRegionDictionary() )
        {
            item.Value.OnUpdatePerPeriod();
        }

        WorldManager.Instance.GetMonth ++;

        {
            CharacterManager.Instance.OnUpdatePerPeriod();
            Assets.Script.AI.AIManager.Instance.GetLeoAI().Tick();
            DisasterManager.Instance.disasterPointManager.OnUpdatePerPeriod();

            DarkForceManager.Instance.OnUpdatePerPeriod();
            WinLoseManager.Instance.CheckGameResult();

            SequenceManager.Instance.OnUpdatePerPeriod();
        }

        OnUpdateVisualEffect();
    }

    private void OnUpdateVisualEffect()
    {
        foreach (var item in WorldManager.Instance.GetRegionDictionary())
        {
            item.Value.UpdateBoundaryVisualEffects();
        }
        
        WorldManager.Instance.CheckAtmosphereHalo();
        WorldManager.Instance.CalcUpLimitTemperatureByPollution();
    }

    #region Save&Load

    public void Deserialize( SerializationContext context, CWDictionary<string, object> data )
    {
        // ToBinary and FromBinary keep the DateTime Kind, and Convert.ToInt64 accepts whichever
        // numeric type the loader boxed.
        GameTime      = DateTime.FromBinary( Convert.ToInt64( data[ T( SaveLoadItem.GAMETIME ) ] ) );
        GameBeginTime = DateTime.FromBinary( Convert.ToInt64( data[ T( SaveLoadItem.GAMEBEGINTIME ) ] ) );
        _passTurns     =Convert.ToInt32( data[ T( SaveLoadItem.PASSTURNS ) ] ); 
        // The as-cast gives null if the stored value is not a string.
        _startTimeOfThisRound = data[T(SaveLoadItem.STARTTIMEOFTHISROUND)] as string;
        _playedMinutesOfThisRound = Convert.ToDouble(data[T(SaveLoadItem.PLAYEDTIMEOFTHISROUND)]);
    }

    public Dictionary<string, object> Serialize( SerializationContext context )
    {
        var result = new Dictionary<string, object>();
        result[ T( SaveLoadItem.GAMETIME ) ] = GameTime.ToBinary();
        result[ T( SaveLoadItem.GAMEBEGINTIME ) ] = GameBeginTime.ToBinary();
        result[ T( SaveLoadItem.PASSTURNS ) ] = _passTurns;
        result[T(SaveLoadItem.STARTTIMEOFTHISROUND)] = _startTimeOfThisRound;
        result[T(SaveLoadItem.PLAYEDTIMEOFTHISROUND)] = _playedMinutesOfThisRound;
        return result;
    }

    private string T( SaveLoadItem item )
    {
        // For example, GAMETIME maps to "0" and PLAYEDTIMEOFTHISROUND maps to "4".
        return ( (int)item ).ToString();
    }

    private int _passTurns;

    public int PassTurns       { get { return _passTurns; } }
    public int gameTime        { get { return _passTurns; } }
    /// <summary>
    /// Whole days between the start date and the current game date, with the fractional part
    /// dropped.
    /// </summary>
    public int gameTotalDays   { get { return (int)(GameTime- GameBeginTime).TotalDays; } }
    public float timeFactor
    {
        get
        {
            return _timeFactor;
        }
        set
        {
            _timeFactor = value;
        }
    }

    public float deltaTime
    {
        get
        {
            return _deltaDay ;
        }
    }

    #endregion
    
}
}
