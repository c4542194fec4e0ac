/*
 * Keeps a single CommonManager across scene loads: the first instance registers and persists, and
 * later copies destroy their whole GameObject.
 */
using DataTrack;
using UnityEngine;
using Assets.Script.Utilities;


namespace Assets.Script.Manager{
	public class CommonManager : MonoBehaviour
	{
		private static CommonManager _instance = null;
		public static CommonManager Instance
		{
			get { return _instance; }
		}
		void Awake()
		{
			if (_instance)
			{
				Destroy(gameObject);
				return;
			}
			_instance = this;
			DontDestroyOnLoad(gameObject);
		}

		void Start()
		{
		}
	}
}
