/*
 * Holds one scheduled local notification: its id, message, fire time and repeat unit. These are
 * set through the constructor and otherwise only by Deserialize. Serialize stores the fire time
 * via DateTime.ToBinary and the unit as a short, under keys formed from SaveLoadItem ordinals.
 * Deserialize reverses each of those conversions.
 */
using System;
using System.Collections.Generic;
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;

namespace Assets.Script.Notifications
{
	public class LocalNotificationInfo
	{
	    private enum SaveLoadItem
	    {
            /// <summary>
            /// The ordinals become save keys ("0" to "3"), so the member order must stay fixed.
            /// </summary>
            UID, MSG, FIREDATETIME, UNIT
	    }

		public LocalNotificationInfo(long uid, string msg,
				DateTime fireDateTime, RepeatUnit unit)
		{
			this.UID = uid;
			this.Msg = msg;
			this.FireDateTime = fireDateTime;
			this.Unit = unit;
		}

		public long UID{
			get;
			private set;
		}

		public string Msg {
			get;
			private set;
		}

		public DateTime FireDateTime {
			get;
			private set;
		}

		public RepeatUnit Unit {
			get;
			private set;
		}

		public override string ToString ()
		{
			return string.Format ("Raise Notification {0} on {1} every {2}" , Msg , FireDateTime.ToString(), Unit);
		}

	    private string T(SaveLoadItem item)
	    {
	        return ((int) item).ToString();
	    }

	    public Dictionary<string, object> Serialize(SerializationContext context)
	    {
	        var datas = new Dictionary<string, object>();

	        datas[T(SaveLoadItem.UID)] = UID;
	        datas[T(SaveLoadItem.MSG)] = Msg;
	        // ToBinary keeps the DateTimeKind, so FromBinary restores local or UTC times as they
	        // were.
	        datas[T(SaveLoadItem.FIREDATETIME)] = FireDateTime.ToBinary();
	        datas[T(SaveLoadItem.UNIT)] = Convert.ToInt16(Unit);

	        return datas;
	    }

	    public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
	    {
	        UID = Convert.ToInt64(data[T(SaveLoadItem.UID)]);
	        Msg = data[T(SaveLoadItem.MSG)].ToString();
	        FireDateTime = DateTime.FromBinary(Convert.ToInt64(data[T(SaveLoadItem.FIREDATETIME)]));
            Unit = (RepeatUnit) Convert.ToInt16(data[T(SaveLoadItem.UNIT)]);
	    }
    }
}
