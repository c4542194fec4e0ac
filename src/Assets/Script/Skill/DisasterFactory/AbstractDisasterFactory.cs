using System.Collections.Generic;
using UnityEngine;
using Assets.Script.Manager;
using Assets.Script.Utilities;

namespace Assets.Script.Skill.DisasterFactory
{
    /// <summary>
    /// Creates the disasters of one type from the object pool and keeps them by instance id until they stop.
    /// </summary>
    public abstract class AbstractDisasterFactory
    {
        public Dictionary<int, DisasterBase> createdDisasterDic = new Dictionary<int, DisasterBase>();

        protected abstract EDisasterType DisasterType { get; }

        /// <summary>
        /// Spawns the pooled prefab of the type (pool entry DISASTER_&lt;type&gt;, or a bare disaster
        /// object when the pool has no such kind) at pos on the disaster root, facing the earth
        /// centre, and builds it for the phase.
        /// </summary>
        public virtual DisasterBase OnCreateDisaster(int phase, Vector3 pos, Vector3 normal)
        {
            EPoolObjectType poolType;
            GameObject go = System.Enum.TryParse("DISASTER_" + DisasterType, out poolType)
                ? SimpleObjectPool.Instance.SpawnObject(poolType)
                : new GameObject(DisasterType.ToString(), typeof(DisasterBase));
            go.transform.SetParent(DisasterManager.Instance.DisasterRoot, true);
            go.transform.position = pos;
            go.transform.LookAt(pos - normal);
            DisasterBase disaster = go.GetComponent<DisasterBase>();
            disaster.createStage = phase;
            disaster.OnConstruct(DisasterType);
            disaster.lifeTime = DisasterManager.Instance.GetDisasterLifeTime(DisasterType, phase);
            disaster.InitialLifeTime = disaster.lifeTime;
            disaster.enhanced = false;
            createdDisasterDic[disaster.GetInstanceID()] = disaster;
            return disaster;
        }

        public virtual void OnDestroyDisaster(DisasterBase disaster)
        {
            disaster.OnStop();
            createdDisasterDic.Remove(disaster.GetInstanceID());
        }

        public void OnDestroyAllDisasters()
        {
            foreach (DisasterBase disaster in new List<DisasterBase>(createdDisasterDic.Values))
            {
                OnDestroyDisaster(disaster);
            }
            createdDisasterDic.Clear();
        }
    }
}
