/*
 * Wraps a LocalNotificationService, which the constructor creates as the Android implementation.
 * Each forwarded call is guarded against a null service. UpdateAllNotifications rebuilds the
 * schedule: it force-clears everything, then queues a tutorial reminder one hour ahead or a
 * per-scenario reminder twelve hours ahead. It then queues five retention reminders with randomly
 * chosen texts at 1, 2, 3, 6 and 14 days. Serialize saves the service's notifications as key/value
 * pairs. Deserialize writes saved values only into entries the service already holds under the
 * same key.
 */
using Assets.Script.DataFlows;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.Plugin.Utilities;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Assets.Script.Localization;
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;
using UnityEngine;

namespace Assets.Script.Notifications
{
	public class LocalNotificationManager : Singleton<LocalNotificationManager>
	{
	    private enum SaveLoadItem
	    {
	        NOTIFICATIONS
	    }

		/// <summary>
		/// Captured once per rebuild, so every reminder offset is measured from the same instant.
		/// </summary>
		DateTime _timeNow;
	    private string Loc_Tutorial = "LOC_Notification_Tutorial_Unfinished";
	    private string Loc_Retention_1 = "LOC_Notification_Retention_1";
	    private string Loc_Retention_2 = "LOC_Notification_Retention_2";
	    private string Loc_Retention_3 = "LOC_Notification_Retention_3";
	    private string Loc_Retention_4 = "LOC_Notification_Retention_4";
        /// <summary>
        /// These keys are resolved through LocalizationManager when a reminder is queued, so the
        /// text is in the language active at scheduling time.
        /// </summary>
        private string Loc_Scenario1 = "LOC_Notification_Gamplay_Scenario1";
	    private string Loc_Scenario2 = "LOC_Notification_Gamplay_Scenario2";
	    private string Loc_Scenario3 = "LOC_Notification_Gamplay_Scenario3";
	    private string Loc_Scenario4 = "LOC_Notification_Gamplay_Scenario4";
	    private string Loc_Scenario5 = "LOC_Notification_Gamplay_Scenario5";
		
	
		private string loc_retention_random = string.Empty;
		
		public LocalNotificationManager()
		{
			// The Android service is created unconditionally, whatever the platform.
			LocNotify = new AndroidLocalNotificationService();
		}

	    private LocalNotificationService LocNotify { get; set; }

		/// <summary>
		/// 更新本地推送清單(必須先刪除所有清單)
		/// </summary>
		public void UpdateAllNotifications()
		{
            // Everything is cleared with force set before any new reminder is queued, as the
            // summary above requires.
            CleanAll(true);
            _timeNow = DateTime.Now;

		    // Tutorial and scenario reminders are skipped until ScenarioManager is initialized;
		    // retention reminders are queued in every case.
		    if (ScenarioManager.Instance.isInitialized)
		    {
		        // An unfinished tutorial takes precedence: only the tutorial reminder is added,
		        // one hour out.
		        if (!ScenarioManager.Instance.IsTutorialFinished)
		        {
		            Notify(LocalizationManager.Instance.GetText(Loc_Tutorial), _timeNow.AddHours(1),
		                RepeatUnit.None);
		        }
		        else
		        {
		            // Scene types other than the five scenarios add no gameplay reminder.
		            switch (SceneManager.Instance.GetCurrentSceneType)
		            {
		                case ESceneType.SCENARIO1:
		                    Notify(LocalizationManager.Instance.GetText(Loc_Scenario1), _timeNow.AddHours(12),
		                        RepeatUnit.None);
		                    break;
		                case ESceneType.SCENARIO2:
		                    Notify(LocalizationManager.Instance.GetText(Loc_Scenario2), _timeNow.AddHours(12),
		                        RepeatUnit.None);
		                    break;
		                case ESceneType.SCENARIO3:
		                    Notify(LocalizationManager.Instance.GetText(Loc_Scenario3), _timeNow.AddHours(12),
		                        RepeatUnit.None);
		                    break;
		                case ESceneType.SCENARIO4:
		                    Notify(LocalizationManager.Instance.GetText(Loc_Scenario4), _timeNow.AddHours(12),
		                        RepeatUnit.None);
		                    break;
		                case ESceneType.SCENARIO5:
		                    Notify(LocalizationManager.Instance.GetText(Loc_Scenario5), _timeNow.AddHours(12),
		                        RepeatUnit.None);
		                    break;
		            }
                }
		    }

            // Each call draws its own random text, so the five retention reminders may repeat a
            // text.
            Notify(RandomRetentionLocal(), _timeNow.AddDays(1), RepeatUnit.None);
            Notify(RandomRetentionLocal(), _timeNow.AddDays(2), RepeatUnit.None);
            Notify(RandomRetentionLocal(), _timeNow.AddDays(3), RepeatUnit.None);
            Notify(RandomRetentionLocal(), _timeNow.AddDays(6), RepeatUnit.None);
            Notify(RandomRetentionLocal(), _timeNow.AddDays(14), RepeatUnit.None);
        }

	    private string RandomRetentionLocal()
	    {
	        // The integer Range excludes its upper bound, giving 0 to 3, one value per retention
	        // key, so every draw matches a case and the empty default is never returned.
	        int randomV = UnityEngine.Random.Range(0, 4);
	        string locKey = string.Empty;
	        switch (randomV)
	        {
	            case 0:
	                locKey = LocalizationManager.Instance.GetText(Loc_Retention_1);
	                break;
	            case 1:
	                locKey = LocalizationManager.Instance.GetText(Loc_Retention_2);
	                break;
	            case 2:
	                locKey = LocalizationManager.Instance.GetText(Loc_Retention_3);
	                break;
	            case 3:
	                locKey = LocalizationManager.Instance.GetText(Loc_Retention_4);
	                break;
	        }
	        return locKey;
	    }

	    public void RegisterDevice()
		{
			if (LocNotify == null)
			{
				return;
			}

			LocNotify.RegisterDevice();
		}

		public void UnRegisterDevice()
		{
			if (LocNotify == null)
			{
				return;
			}

			LocNotify.UnRegisterDevice();
		}

		public string GetDeficeToken()
		{
			if (LocNotify == null)
			{
				return string.Empty;
			}

			return LocNotify.GetDeviceToken();
		}

		/// <summary>
		/// 排程請使用的推送
		/// </summary>
		public long Notify(string msg, DateTime fireDateTime, RepeatUnit unit = RepeatUnit.None)
		{
			if (LocNotify == null)
			{
				// -1 signals that nothing was scheduled; Clean ignores negative ids.
				return -1;
			}

			return LocNotify.Notify(msg, fireDateTime, unit);
		}

		public void Clean(long notificationID)
		{
			if (LocNotify == null || notificationID < 0)
			{
				return;
			}

			LocNotify.Clean(notificationID);
		}

		public void NotifyAll()
		{
			if (LocNotify == null)
			{
				return;
			}

		    LocNotify.NotifyAll();
		}

		public void CleanAll(bool force = false)
		{
			if (LocNotify == null)
			{
				return;
			}

			LocNotify.CleanAll(force);
		}

	    private string T(SaveLoadItem item)
	    {
	        return ((int) item).ToString();
	    }

	    public Dictionary<string, object> Serialize(SerializationContext context)
	    {
	        if (LocNotify == null)
	        {
	            return null;
	        }

	        var datas = new Dictionary<string, object>();

	        var notificationDatas = new List<object>();
	        foreach (var info in LocNotify.Notifications)
	        {
	            var notificationData = new Dictionary<string,object>();
	            // Each entry is saved as a pair: K holds the service's key and V the serialized
	            // LocalNotificationInfo.
	            notificationData["K"] = info.Key;
                notificationData["V"] = info.Value.Serialize(context);
	            notificationDatas.Add(notificationData);
	        }
	        datas[T(SaveLoadItem.NOTIFICATIONS)] = notificationDatas;

	        return datas;
	    }

	    public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
	    {
	        var notificationDatas = data[T(SaveLoadItem.NOTIFICATIONS)] as List<object>;
	        for (int i = 0; notificationDatas != null && i < notificationDatas.Count; i++)
	        {
	            var notificationData = notificationDatas[i] as Dictionary<string, object>;
	            // Keys are read back as Int32 and used to look up an entry already in the service;
	            // saved entries with no matching key are skipped, and no new entry is added.
	            var id = Convert.ToInt32(notificationData["K"]);
	            LocalNotificationInfo info = null;
	            if (LocNotify.Notifications.TryGetValue(id, out info))
	            {
                    var notificationItemData = new CWDictionary<string, object>(notificationData["V"] as Dictionary<string, object>);
	                info.Deserialize(context, notificationItemData);
	            }
	        }
	    }
    }
}
