/*
 * Keeps per-type pools of prefab instances so objects can be reused instead of being created and
 * destroyed each time. Initialize fills each configured type up to its poolSize by calling
 * SpawnObject repeatedly, then Reset deactivates all of them so they count as free. SpawnObject
 * hands out an inactive pooled object. When every pooled object is active, it instantiates an
 * extra complementary object that is tracked separately. RecycleObject deactivates pooled objects
 * but destroys complementary ones, and Reset destroys any complementary objects still left. Each
 * spawned object is parented under one container, gets its play speed from WorldManager and has
 * its disaster effect quality matched to the global setting.
 */
using System;
using System.Collections.Generic;
using Assets.Script.Manager;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Skill;
using UnityEngine;

namespace Assets.Script.Utilities
{
    /// <summary>
    /// Scene-persistent singleton: the first instance to run Awake becomes Instance, and later
    /// instances destroy their own GameObject.
    /// </summary>
    public class SimpleObjectPool : MonoBehaviour
    {

        /// <summary>
        /// Inspector-editable entry describing one pool: the type it serves, how many instances it
        /// keeps permanently and which prefab is cloned.
        /// </summary>
        [Serializable]
        public class ObjectInfo
        {
            public EPoolObjectType objectType;
            /// <summary>
            /// Cap on permanently pooled instances; spawns beyond it while all of them are active
            /// become complementary objects that are destroyed on recycle.
            /// </summary>
            public int poolSize;
            public GameObject prefab;
        }

        /// <summary>
        /// Set in the inspector; if a type is listed twice, _CreateStartupPool throws on the
        /// duplicate dictionary key.
        /// </summary>
        public List<ObjectInfo> poolList;
        /// <summary>
        /// Common parent for every spawned object; it is created once and kept across Initialize
        /// calls.
        /// </summary>
        private GameObject _poolContainer;

        //缓存池的对象类型字典
        private Dictionary<EPoolObjectType, ObjectInfo> _poolInfoDictionary;
        //缓存池所拥有的对象列表字典
        private Dictionary<EPoolObjectType, List<GameObject>> _pooledObjectDictionary;
        //生成的对象列表字典
        private Dictionary<GameObject, EPoolObjectType> _spawnedObjectDictionary;
        //补充的对象列表字典，不放在缓存池中的对象集
        private Dictionary<EPoolObjectType, List<GameObject>> _complementaryObjectDictionary;
        //对象类型当前索引字典，决定取对象的时候是从哪个对象下标开始遍历搜索
        private Dictionary<EPoolObjectType, int> _currentIndexOfPoolObject;

        private static SimpleObjectPool _instance = null;

        public static SimpleObjectPool Instance
        {
            get
            {
                // Null until some instance has run Awake.
                return _instance;
            }
        }

        void Awake()
        {
            // A second pool, for example from reloading a scene that holds one, removes itself so
            // the persistent instance keeps its pools.
            if (_instance)
            {
                Destroy(gameObject);
                return;
            }

            _instance = this;
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// 在基础场景初始化时创建自动对象池
        /// </summary>
        public void Initialize()
        {
            // Order matters: startup spawning leaves every object active, and Reset then
            // deactivates them so they are free for the first SpawnObject calls.
            _CreateStartupPool();
            Reset();
        }

        public void Reset()
        {
            //将上次战斗补充的对象删除

            if (_complementaryObjectDictionary != null)
            {
                // Complementary objects are never reused, so they are destroyed and dropped from
                // the spawned map so that RecycleObject no longer knows them.
                foreach (var tmpList in _complementaryObjectDictionary.Values)
                {
                    for (var i = 0; i < tmpList.Count; i++)
                    {
                        if (_spawnedObjectDictionary.ContainsKey(tmpList[i]))
                        {
                            _spawnedObjectDictionary.Remove(tmpList[i]);
                        }
                        Destroy(tmpList[i]);
                        tmpList[i] = null;
                    }

                }

                _complementaryObjectDictionary.Clear();

            }


            //初始化缓存池对象设置
            if (_pooledObjectDictionary != null)
            {
                foreach (var tmpList in _pooledObjectDictionary.Values)
                {
                    for (var i = 0; i < tmpList.Count; i++)
                        tmpList[i].SetActive(false); //回收所有对象

                }
            }

            if (_currentIndexOfPoolObject != null)
            {
                // Keys are copied first because assigning through the indexer while enumerating
                // Keys would invalidate the enumerator.
                var pooledObjectTypes = new List<EPoolObjectType>(_currentIndexOfPoolObject.Keys);

                for (var i = 0; i < pooledObjectTypes.Count; i++)
                    _currentIndexOfPoolObject[pooledObjectTypes[i]] = 0; //重置索引
                
            }
            

        }

        void _CheckQualitySetting(GameObject obj, EPoolObjectType type)
        {
            // Only types from CloudDisasterEffect to WindDisasterEffect3 in enum order are
            // checked, so those enum members must stay contiguous; their DisasterBase extra effect
            // follows the high-quality flag.
            if (Singleton<GlobalSettings>.Instance.IsUseHighQuality)
            {
                if (type >= EPoolObjectType.CloudDisasterEffect && type <= EPoolObjectType.WindDisasterEffect3)
                {
                    var disaster = obj.GetComponent<DisasterBase>();

                    if (disaster != null)
                    {
                        disaster.SwitchAdditionalEffect(true);
                    }
                }
            }
            else
            {
                if (type >= EPoolObjectType.CloudDisasterEffect && type <= EPoolObjectType.WindDisasterEffect3)
                {
                    var disaster = obj.GetComponent<DisasterBase>();

                    if (disaster != null)
                    {
                        disaster.SwitchAdditionalEffect(false);
                    }
                }
            }
        }

        /// <summary>
        /// 创建缓冲池(目前是在场景开始的时候)
        /// </summary>
        void _CreateStartupPool()
        {

            //原始容器
            if (_poolContainer == null)
            {
                _poolContainer = new GameObject("Pool Container");
            }

            //初始化链表
            _poolInfoDictionary = new Dictionary<EPoolObjectType, ObjectInfo>();
            // Rebuilding the maps drops earlier bookkeeping, while objects already parented to the
            // reused container stay in the scene.
            _pooledObjectDictionary = new Dictionary<EPoolObjectType, List<GameObject>>();
            _complementaryObjectDictionary = new Dictionary<EPoolObjectType, List<GameObject>>();
            _spawnedObjectDictionary = new Dictionary<GameObject, EPoolObjectType>();
            _currentIndexOfPoolObject = new Dictionary<EPoolObjectType, int>();


            //遍历列表
            for (var i = 0; i < poolList.Count; i++)
            {
                ObjectInfo objectInfo = poolList[i]; //设置对象信息

                _poolInfoDictionary.Add(objectInfo.objectType, objectInfo); //将对象信息添加到对象链表中


                for (var j = 0; j < objectInfo.poolSize; j++)
                {
                    // The first call for a type goes through SpawnObject's branch for unknown
                    // types and creates the list; later calls fill it until its count reaches
                    // poolSize.
                    SpawnObject(objectInfo.objectType);
                }
                // The search index is registered after spawning; the fill-up branch of SpawnObject
                // never reads it.
                _currentIndexOfPoolObject.Add(objectInfo.objectType, 0); //初始化字典取类型时的索引

            }

        }

        /// <summary>
        /// 生成对象
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public GameObject SpawnObject(EPoolObjectType type)
        {


            // A type missing from poolList makes the _poolInfoDictionary lookups throw
            // KeyNotFoundException.
            if (_pooledObjectDictionary.ContainsKey(type))
            {
                //判断池是否已满
                if (_pooledObjectDictionary[type].Count < _poolInfoDictionary[type].poolSize)
                {
                    //还没有达到开始设置的对象个数
                    var spawnableObj = (GameObject)Instantiate(_poolInfoDictionary[type].prefab); //池里没有的时候才生成prefab

                    _pooledObjectDictionary[type].Add(spawnableObj); //添加到池里
                    _spawnedObjectDictionary.Add(spawnableObj, type); //生成的对象记录在spawnedObjectDictionary中
                    spawnableObj.transform.SetParent(_poolContainer.transform); //将对象放到池子容器中
                    // An active object counts as in use; RecycleObject frees it again by
                    // deactivating it.
                    spawnableObj.SetActive(true);

                    WorldManager.Instance.InitializeObjectPlaySpeed(spawnableObj);

                    _CheckQualitySetting(spawnableObj, type);

                    return spawnableObj;
                }
                else
                {
                    // The pool is full, so the search for a free object starts at the stored
                    // index, which Reset sets back to 0.
                    int index = _currentIndexOfPoolObject[type];
                    GameObject spawnableObj = _pooledObjectDictionary[type][index];

                    //池子里有
                    if (!spawnableObj.activeSelf)
                    {
                        //找到可用对象
                        
                        spawnableObj.SetActive(true);
                        WorldManager.Instance.InitializeObjectPlaySpeed(spawnableObj);


                        _CheckQualitySetting(spawnableObj, type);

                        return spawnableObj;
                    }
                    else
                    {

                        // Circular scan from index+1 that wraps to 0 and stops when it reaches
                        // index again. Example: poolSize 3, index 0, objects 0 and 1 active,
                        // object 2 inactive: temp 1 is skipped and temp 2 is returned. If all
                        // three are active, temp reaches 3, wraps to 0 and the loop ends, falling
                        // through to a complementary spawn.
                        int temp = index + 1;
                        while (temp != index)
                        {
                            if (temp >= _poolInfoDictionary[type].poolSize)
                            {
                                temp = 0;
                                // continue re-tests the loop condition, so wrapping onto index
                                // ends the scan.
                                continue;
                            }

                            if (!_pooledObjectDictionary[type][temp].activeSelf)
                            {
                                _pooledObjectDictionary[type][temp].SetActive(true);
                                WorldManager.Instance.InitializeObjectPlaySpeed(_pooledObjectDictionary[type][temp]);


                                _CheckQualitySetting(_pooledObjectDictionary[type][temp], type);

                                return _pooledObjectDictionary[type][temp];
                            }

                            ++temp;
                        }
                        
                    }
                }

            }
            else
            {
                // The first request for a type creates its list with one object; with poolSize 0
                // that object is still kept as pooled.
                var spawnableObj = (GameObject)Instantiate(_poolInfoDictionary[type].prefab); //初始池里没有的时候才生成prefab

                _pooledObjectDictionary[type] = new List<GameObject>(){spawnableObj}; //添加到池里
                _spawnedObjectDictionary.Add(spawnableObj, type); //生成的对象记录在spawnedObjectDictionary中
                spawnableObj.transform.SetParent(_poolContainer.transform); //将对象放到池子容器中
                spawnableObj.SetActive(true);

                WorldManager.Instance.InitializeObjectPlaySpeed(spawnableObj);

                _CheckQualitySetting(spawnableObj, type);

                return spawnableObj;
            }

            //当没有空闲对象的时候,生成新的对象

            var spawnObj = (GameObject)Instantiate(_poolInfoDictionary[type].prefab);
            //先生成一个对象，然后再放到池子容器里面

            spawnObj.transform.SetParent(_poolContainer.transform);
            // Overflow object: parented and tracked like pooled ones but kept in the complementary
            // map, so RecycleObject destroys it instead of keeping it.
            spawnObj.SetActive(true);

            if (_complementaryObjectDictionary.ContainsKey(type))
            {
                _complementaryObjectDictionary[type].Add(spawnObj);
            }
            else
            {
                _complementaryObjectDictionary[type] = new List<GameObject>(){spawnObj};

            }

            _spawnedObjectDictionary.Add(spawnObj, type);

            WorldManager.Instance.InitializeObjectPlaySpeed(spawnObj);

            _CheckQualitySetting(spawnObj, type);

            return spawnObj;
        }

        /// <summary>
        /// 回收对象
        /// </summary>
        /// <param name="obj"></param>
        public void RecycleObject(GameObject obj)
        {

            // Objects this pool never spawned, or ones already untracked, are destroyed with a
            // warning.
            if (!_spawnedObjectDictionary.ContainsKey(obj))
            {
                Debug.LogWarning("Can't find the obj to recycle!");
                Destroy(obj);
                obj = null;
                return;
            }


            EPoolObjectType type = _spawnedObjectDictionary[obj];

            // Complementary objects are destroyed and fully untracked; an emptied list is removed,
            // so the map only holds types that still have extras.
            if (_complementaryObjectDictionary != null && _complementaryObjectDictionary.ContainsKey(type) && _complementaryObjectDictionary[type].Contains(obj))
            {
                _complementaryObjectDictionary[type].Remove(obj);
                if (_complementaryObjectDictionary[type].Count == 0)
                {
                    _complementaryObjectDictionary.Remove(type);
                }
                _spawnedObjectDictionary.Remove(obj);

                Destroy(obj);

                obj = null;
                
            }
            else if (_pooledObjectDictionary != null && _pooledObjectDictionary.ContainsKey(type) && _pooledObjectDictionary[type].Contains(obj))
            {
                // Pooled objects stay in both maps and are only deactivated, which makes them
                // selectable again by SpawnObject.
                obj.SetActive(false); //使用SetActive(false)来回收对象
            }
            else
            {
                // Tracked but found in neither collection: untracked and destroyed like an unknown
                // object.
                Debug.LogWarning("some thing goes wrong here!");
                _spawnedObjectDictionary.Remove(obj);
                Destroy(obj);
                obj = null;
            }


        }
    }
}
