using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Script.Notifications
{
    /// <summary>
    /// Local notification service: keeps the table of scheduled notifications by id; a platform service sends them to
    /// the device (NotifyAll) and cancels them there (CleanAll).
    /// </summary>
    public abstract class LocalNotificationService
    {
        protected Dictionary<long, LocalNotificationInfo> notifications = new Dictionary<long, LocalNotificationInfo>();

        public IDictionary<long, LocalNotificationInfo> Notifications
        {
            get { return notifications; }
        }

        public abstract void RegisterDevice();
        public abstract void UnRegisterDevice();
        public abstract string GetDeviceToken();
        protected abstract void Send2Device(int badge, LocalNotificationInfo notificationInfo);
        protected abstract void CleanOnDevice();

        /// <summary>Adds a notification to the table and returns its id (ids count up from 1 within the table).</summary>
        public long Notify(string msg, DateTime fireDateTime, RepeatUnit unit)
        {
            long uid = notifications.Count == 0 ? 1 : notifications.Keys.Max() + 1;
            notifications[uid] = new LocalNotificationInfo(uid, msg, fireDateTime, unit);
            return uid;
        }

        public void Clean(long notificationID)
        {
            notifications.Remove(notificationID);
        }

        /// <summary>Sends every notification in the table to the device, numbered 1, 2, ... as badges.</summary>
        public void NotifyAll()
        {
            int badge = 0;
            foreach (LocalNotificationInfo info in notifications.Values.ToList())
            {
                Send2Device(++badge, info);
            }
        }

        /// <summary>Cancels the table's notifications on the device; force also empties the table.</summary>
        public void CleanAll(bool force)
        {
            CleanOnDevice();
            if (force)
            {
                notifications.Clear();
            }
        }
    }
}
