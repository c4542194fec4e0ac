/*
 * Holds the high-quality flag as a singleton and converts it to and from a save-data dictionary
 * keyed by enum number.
 */
using UnityEngine;
using Assets.Script.Plugin.Utilities;
using Assets.Script.SaveLoad;
using System;

namespace Assets.Script.Manager
{
	public class GlobalSettings : Singleton<GlobalSettings>, ISerializableData{
		//SaveLoadSystem stuff
		private enum SaveLoadItem{
			ISUSEHIGHQUALITY
		}
		/// <summary>
		/// Keys are the enum's integer value as text, so ISUSEHIGHQUALITY, the first member, is
		/// stored under "0"; reordering the enum changes the saved keys.
		/// </summary>
		private string T(SaveLoadItem item){
			return "" + (int)item;
		}

		private bool _IsUseHighQuality = true;

	    public bool IsUseHighQuality
	    {
	        get { return _IsUseHighQuality; }
	        set { _IsUseHighQuality = value; }
	    }

		public GlobalSettings(){

		}

		public System.Collections.Generic.Dictionary<string, object> Serialize(Assets.Script.SaveLoad.SerializationContext context){
			System.Collections.Generic.Dictionary<string, object> data = new System.Collections.Generic.Dictionary<string, object>();

			data[T(SaveLoadItem.ISUSEHIGHQUALITY)] = _IsUseHighQuality;

			return data;
		}

		public void Deserialize(Assets.Script.SaveLoad.SerializationContext context, Assets.Script.Utilities.CWDictionary<string,object> data){
			// Convert.ToBoolean accepts the stored value whether it comes back as a bool or as
			// another convertible form such as the string "True".
			_IsUseHighQuality = Convert.ToBoolean(data[T(SaveLoadItem.ISUSEHIGHQUALITY)]);
		}
	}
}
