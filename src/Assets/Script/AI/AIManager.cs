/*
 * Keeps one scene-wide manager that starts the behaviac system and owns Leo's AI agent on a newly
 * created GameObject. Initialize must run before Reset, GetLeoAI, Serialize or Deserialize are
 * useful, because it creates the agent. Leo's saved state is nested under the "m_AI_Leo" key.
 */
using UnityEngine;
using Assets.Script.Utilities;
using System.Collections.Generic;
using Assets.Script.SaveLoad;


namespace Assets.Script.AI
{
	public class AIManager : MonoBehaviour
	{
		// Use behaviac system for AI in this scene
		[HideInInspector]
		public BehaviorSystem behaviacSystem;

		// ---------------------------------------------------

		// AI load result
		protected bool btLoadResult;

		// ---------------------------------------------------

		AI_Leo m_AI_Leo;

		public AIManager ()
		{
		}

        private static AIManager _instance = null;
        public static AIManager Instance
        {
			get  
			{  
				return _instance;
			}  
        }

        /// <summary>
        /// A later duplicate removes only this component, not its GameObject, so the first instance
        /// to wake stays the singleton.
        /// </summary>
        void Awake()
        {
            if (_instance != null)
            {
                Destroy(this);
                return;
            }
            _instance = this;
        }

		public void OnUpdate()
		{
		}

		public void Initialize()
		{
			behaviacSystem = BehaviorSystem.Instance;
			if (behaviacSystem == null)
			{
				Debug.LogError("do not contain behaviac system in the level");
			}
			else
			{
				bool bIsSuccess = behaviacSystem.Init();
				if (!bIsSuccess)
				{
					Debug.LogError("behaviac system init failed");
				}
			}

			// The agent is still created when behaviac setup fails. Its own Initialize already
			// calls Reset, so the Reset below loads the tree a second time.
			GameObject obj = new GameObject();
			obj.AddComponent<AI_Leo>();
			m_AI_Leo = obj.GetComponent<AI_Leo>();
			if (m_AI_Leo != null) {
				m_AI_Leo.Initialize();
			}
			
			Reset();
		}
		
		public void Reset()
		{
			if (m_AI_Leo != null) {
				m_AI_Leo.Reset();
			}
		}

		public AI_Leo GetLeoAI() {
			return m_AI_Leo;
		}
		
		public Dictionary<string, object> Serialize(SerializationContext context)
		{
			var dict = new Dictionary<string, object>();
			
			dict["m_AI_Leo"] = m_AI_Leo.Serialize(context);

			return dict;
		}
		
		public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
		{
			// The nested entry must be a Dictionary<string, object>; any other type becomes null
			// through "as".
			var dict = new CWDictionary<string, object>(data["m_AI_Leo"] as Dictionary<string, object>);
			
			m_AI_Leo.Deserialize(context, dict);
		}

	}
}
