/*
 * Unity component that clears pending local notifications on start and on resume. On pause it
 * rebuilds the schedule and hands it to the service, but only while ScenarioManager's
 * lastNotifyWarningResult is set. Update only accumulates frame time and resets its timer every 60
 * seconds.
 */
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.Notifications;
using Assets.Script.Plugin.Utilities;
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;
using UnityEngine;

public class LocalNotificationController : MonoBehaviour {

    float _saveDeltaTime;
    float _SaveTimeInterval = 1.0f * 60;		// 多久秒存檔一次

    void Start()
    {
        Singleton<LocalNotificationManager>.Instance.CleanAll();
    } // End of Start

    void Update()
    {
        if (_saveDeltaTime >= _SaveTimeInterval)
        {
    
            _saveDeltaTime = 0.0f;
        }
        else
        {
            _saveDeltaTime += Time.deltaTime;
        } // End of if
    } // End of Update()

    void OnApplicationPause(bool pauseStatus)
    {
        // When lastNotifyWarningResult is false, neither pausing nor resuming touches
        // notifications.
        if (!ScenarioManager.Instance.lastNotifyWarningResult)
            return;
        if (pauseStatus == false)
        {
            Singleton<LocalNotificationManager>.Instance.CleanAll();
        }
        else
        {
            Singleton<LocalNotificationManager>.Instance.UpdateAllNotifications();
            Singleton<LocalNotificationManager>.Instance.NotifyAll();
        }
    } // End of On OnApplicationPause
}
