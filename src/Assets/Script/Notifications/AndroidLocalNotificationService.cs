/*
 * Schedules and cancels Android local notifications by calling static methods of a Java
 * notification manager class through AndroidJavaClass. Send2Device turns a LocalNotificationInfo
 * into a millisecond delay from now. It passes that delay to SetNotification, together with a
 * localized title, fixed flags, a small icon name, an execute mode and the activity class.
 * CleanOnDevice cancels each notification held in the base class's collection by its UID. Device
 * registration and token lookup do nothing here.
 */
using System;
using Assets.Script.Manager;
using Assets.Script.Manager.Avatar;
using Assets.Script.Plugin.Utilities;
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;
using UnityEngine;
using LocalizationManager = Assets.Script.Localization.LocalizationManager;

namespace Assets.Script.Notifications
{
	public class AndroidLocalNotificationService : LocalNotificationService
	{
		/// <summary>
		/// Passed to Java as its int value; Send2Device always uses ExactAndAllowWhileIdle, which
		/// is 2.
		/// </summary>
		public enum NotificationExecuteMode
		{
			Inexact = 0,
			Exact = 1,
			ExactAndAllowWhileIdle = 2
		}

		static string fullClassName = "net.agasper.unitynotification.UnityNotificationManager";
		static string mainActivityClassName = "com.unity3d.player.UnityPlayerActivity";

	    public AndroidLocalNotificationService() : base()
		{

		}

		public override void RegisterDevice()
		{
			
		}

		public override void UnRegisterDevice()
		{
			
		}

		public override string GetDeviceToken()
		{
			return string.Empty;
		}

		protected override void Send2Device(int badget, LocalNotificationInfo notificationInfo)
		{
			bool mailflag = true;
			bool smsflag = true;
			bool noticeflag = true;

			string mailSubject = string.Empty;

			string title = LocalizationManager.Instance.GetText("LOC_MainMenu_CarbonWarfare");
			string message = notificationInfo.Msg; // Push Message
			var executeMode = NotificationExecuteMode.ExactAndAllowWhileIdle;
			var ID = notificationInfo.UID; // Notification Task No.
			// The delay is measured from the local clock at the time of the call; a fire time
			// already past gives a negative value.
			TimeSpan time = notificationInfo.FireDateTime - DateTime.Now;
			// Whole seconds are taken before scaling, e.g. 90.7 seconds becomes 90000 ms.
			long delayTime = (long)time.TotalSeconds * 1000;

			Color32 color32Title = new Color32(255, 68, 68, 255);

			// Get Class
			using (AndroidJavaClass jc = new AndroidJavaClass(fullClassName))
			if (jc != null)
			{

				// Java receives the UID cast to int; ids outside the int range do not keep their
				// value.
				jc.CallStatic("SetNotification", (int)ID, delayTime, title, message, string.Empty, mailflag ? 1 : 0, smsflag ? 1 : 0,
					noticeflag ? 1 : 0, string.Empty, "notify_icon_small", 0, (int)executeMode, mainActivityClassName
					); 
			}
		}

		protected override void CleanOnDevice()
		{

			AndroidJavaClass jc = new AndroidJavaClass(fullClassName);

			if (notifications.Count == 0)
			{
				Debug.Log("NotificationList is empty.");
			}

			foreach (var notification in notifications.Values)
			{
				if (jc != null)
				{
					var msg = notification.Msg;
					// Cancellation uses the same int cast of the UID as scheduling, so it passes
					// the id that SetNotification was given.
					jc.CallStatic("CancelNotification", (int)notification.UID);
					Debug.Log("Notification {" + msg + "} has been cleaned.");
				}
			}

			jc.Dispose();
		}
	}
}
