/*
 * Saves the game when the application is sent to the background. It skips the save while a scene
 * is loading or absent, when the game state does not call for a save, and while a sequence is
 * running.
 */
using Assets.Script.Core;
using Assets.Script.Cameras;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.SaveLoad;
using UnityEngine;

public class GameSaveController : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (SceneManager.Instance.GetCurrentSceneType == ESceneType.LOADING || SceneManager.Instance.GetCurrentSceneType == ESceneType.NONE)
            return;

        #region Check Game State 
        // Continues only if isNeedAutoSave is set or the state is NONE or GAME_END. For example,
        // state GAME_ON with no auto-save flag returns here.
        if (!TimeManager.Instance.isNeedAutoSave &&
            TimeManager.Instance.GetGameState() != TimeManager.EGameState.NONE &&
            TimeManager.Instance.GetGameState() != TimeManager.EGameState.GAME_END)
            return;
        #endregion Check Game State

        #region Data and UI Check
        if (WorldManager.Instance.IsSequenceStart == true)//各種介面互動中，跳到後台不存
            return;
        #endregion Data and UI Check

        // Unity passes true when the app pauses and false when it resumes; only the pause saves.
        if (pauseStatus)
        {
            SaveLoadManager.Instance.Save();
        }
    }

    void OnApplicationQuit()
    {
    }

}
