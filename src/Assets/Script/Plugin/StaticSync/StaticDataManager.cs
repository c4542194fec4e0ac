/*
 * Caches static model records in memory, first by model Type and then by integer id. A table
 * arrives in one of two ways. Load stores a ready dictionary for a type. GetStaticDataList builds
 * one on demand from JSON held in PlayerPrefs, finding the type through ModelKeyConfig.Mapper. The
 * typed queries (Filter, Get, Foreach, OrderBy) need the type already present and throw if it is
 * not. The string-keyed lookups go through GetStaticDataList and return null or an empty list
 * instead. After Clear, the next string-keyed lookup rebuilds its table from PlayerPrefs.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;

using Assets.Script.Plugin.Utilities;
using Assets.Script.Plugin.Models;
using Assets.Script.Config;

namespace Assets.Script.Plugin.StaticSync
{
    /// <summary>
    /// static data
    /// </summary>
    public class StaticDataManager : Singleton<StaticDataManager>
    {
        /// <summary>
        /// The outer key is the model Type exactly as given to Load or found by the mapper, and the
        /// inner key is the record id. Typed queries look it up by typeof(T), so a table stored
        /// under a derived type is not found through its base type.
        /// </summary>
        public Dictionary<Type, Dictionary<int, OMFBaseStaticModel>> StaticData =new Dictionary<Type, Dictionary<int, OMFBaseStaticModel>>();

        public StaticDataManager()
        {
            
        }

        public void Init()
        {
        }

        /// <summary>
        /// Replaces any table already stored for t. An empty dictionary is still stored, with only
        /// a warning, so later typed queries on it succeed and return nothing.
        /// </summary>
        public void Load(Type t, Dictionary<int, OMFBaseStaticModel> staticDataList)
        {
            if (staticDataList.Count == 0)
            {
                UnityEngine.Debug.LogWarning( string.Format("There is no static data for type {0}", t.Name) );
            }
            StaticData[t] = staticDataList;
        }

        /// <summary>
        /// Returns a new list in the dictionary's enumeration order. Each stored value is cast to T
        /// while enumerating, so a value of another type stored under typeof(T) would throw
        /// InvalidCastException.
        /// </summary>
        public List<T> Filter<T>(Predicate<T> condition) where T : OMFBaseStaticModel
        {
            Type t = typeof(T);

            if (!StaticData.ContainsKey(t))
            {
                throw new Exception(string.Format("Static Data Manager not contain data of type {0}!!!", t.Name));
            }

            var result = new List<T>();
            foreach (T t1 in StaticData[t].Values)
            {
                if (condition(t1))
                {
                    result.Add(t1);
                }
            }
            return result;
        }

        /// <summary>
        /// Throws when the whole type is absent, but only logs a warning and returns null when the
        /// type is present and the id is not.
        /// </summary>
        public T Get<T>(int id) where T : OMFBaseStaticModel
        {
            Type t = typeof(T);

            if (!StaticData.ContainsKey(t))
            {
                throw new Exception(string.Format("Static Data Manager not contain data of type {0}!!!", t.Name));
            }
            if (!StaticData[t].ContainsKey(id))
            {
                UnityEngine.Debug.LogWarning(
                    string.Format("There is no result of ID: {0} find from data of type: {1}", id.ToString(), t.Name));
                return null;
            }
            var ta = (T)StaticData[t][id];
            return ta;
        }

        /// <summary>
        /// Runs the action once per record in enumeration order. The action must not add or remove
        /// entries in this same table, because changing a Dictionary during enumeration throws
        /// InvalidOperationException.
        /// </summary>
        public void Foreach<T>(Action<T> action) where T : OMFBaseStaticModel
        {
            Type t = typeof(T);

            if (!StaticData.ContainsKey(t))
            {
                throw new Exception(string.Format("Static Data Manager not contain data of type {0}!!!", t.Name));
            }

            foreach (T t1 in StaticData[t].Values)
            {
                action(t1);
            }
        }

        /// <summary>
        /// Copies every record and sorts the copy with List.Sort, which is not stable, so records
        /// the comparison ranks as equal can come out in any order. The stored table itself is left
        /// untouched.
        /// </summary>
        public List<T> OrderBy<T>(Comparison<T> compaire) where T : OMFBaseStaticModel
        {
            Type t = typeof(T);

            if (!StaticData.ContainsKey(t))
            {
                throw new Exception(string.Format("Static Data Manager not contain data of type {0}!!!", t.Name));
            }

            var result = new List<T>();
            foreach (T t1 in StaticData[t].Values)
            {
                result.Add(t1);
            }
            result.Sort(compaire);
            return result;
        }

        public void Clear()
        {
            StaticData.Clear();
        }

        #region Add For Json Parse Model
        /// <summary>
        /// Calls a public static SaveAllData(key, records) on the model type mapped from key.
        /// FlattenHierarchy lets that static method be found on a base class. Returns false when
        /// the key has no type or the call throws. A type that is not an OMFBaseStaticModel is only
        /// logged, and the method still returns true.
        /// </summary>
        private bool SaveStaticModel(string key, Object records)
        {
            var currentModelType = ModelKeyConfig.Mapper.GetValue(key);
            if (currentModelType == null)
            {
                UnityEngine.Debug.LogError("STATIC_MODEL_NOT_DEFINED!!");
                return false;
            }
            try
            {
                if (currentModelType.IsSubclassOf(typeof(OMFBaseStaticModel)))
                {
                    // The target is null because the method is static. An exception thrown inside
                    // SaveAllData arrives wrapped in a TargetInvocationException, so the message
                    // logged below is the wrapper's.
                    currentModelType.InvokeMember("SaveAllData",
                    BindingFlags.InvokeMethod | BindingFlags.FlattenHierarchy | BindingFlags.Static | BindingFlags.Public,
                            null, null, new object[] { key, records });
                }
                else
                {
                    UnityEngine.Debug.Log("error static model class, [" + currentModelType.Name + "]  Not Exist!!");
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log(e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the cached table when one exists. Otherwise it decrypts the PlayerPrefs entry
        /// named modelkey, expects a JSON array of objects, builds one instance per object and keys
        /// each by its Id. Returns null and caches nothing when the key has no mapped type or no
        /// stored text, so a later call tries again.
        /// </summary>
        public Dictionary<int, OMFBaseStaticModel> GetStaticDataList(string modelkey)
        {
            Dictionary<int, OMFBaseStaticModel> dictsModel = null;

            Type currentModelType = ModelKeyConfig.Mapper.GetValue(modelkey);
            if (currentModelType == null)
            {
                UnityEngine.Debug.LogWarning("Static Model Key:[" + modelkey + "] NOT Exist!!!");
                return null;
            }
            this.StaticData.TryGetValue(currentModelType, out dictsModel);
            if (dictsModel == null)
            {
                var sJson = FileUtil.LoadPlayerPrefs(modelkey);

                if (!string.IsNullOrEmpty(sJson))
                {
                    dictsModel = new Dictionary<int, OMFBaseStaticModel>();

                    var json1 = Json.Deserialize(sJson) as List<object>;
                    // Every array element must be a JSON object, or the cast in the foreach
                    // throws. A repeated Id makes Dictionary.Add throw, and then the partly built
                    // table is never cached.
                    foreach (Dictionary<string, object> dict in json1)
                    {
                        // The model type needs a public parameterless constructor; without one
                        // constructInfo is null and Invoke throws a NullReferenceException.
                        var constructInfo = currentModelType.GetConstructor(BindingFlags.Public | BindingFlags.Instance, null, System.Type.EmptyTypes, null);
                        var obj = constructInfo.Invoke(null);

                        var v = obj as OMFBaseStaticModel;
                        if (v != null)
                        {
                            v.Deserialize(dict);
                            dictsModel.Add(v.Id, v);
                        }
                    }
                    // The table is stored only after every record has been built, so a failure
                    // partway leaves StaticData without an entry for this type.
                    this.StaticData.Add(currentModelType, dictsModel);
                }
            }
            return dictsModel;
        }

        /// <summary>
        /// Scans the records in order and reads each one's "Id" property through reflection instead
        /// of using the dictionary key. The long id is compared with the int value, so an id
        /// outside the int range never matches. Returns the first match, or null.
        /// </summary>
        public OMFBaseStaticModel GetStaticDataById(string type, long id)
        {
            var dict = GetStaticDataList(type);
            OMFBaseStaticModel target = null;
            if (dict == null)
            {
                return target;
            }
            foreach (var model in dict.Values)
            {
                PropertyInfo prop = model.GetType().GetProperty("Id");
                if (prop != null)
                {
                    int value = Convert.ToInt32(prop.GetValue(model, null));
                    if (value == id)
                    {
                        target = model;
                        break;
                    }
                }
            }
            return target;
        }

        /// <summary>
        /// Compares values with object.Equals, so the boxed types must match: a property holding
        /// int 5 does not equal a propertyValue of 5L. Records that lack the named property are
        /// skipped. The result is an empty list, never null.
        /// </summary>
        public List<OMFBaseStaticModel> GetStaticDataByProperty(string type, string propertyName, object propertyValue)
        {
            List<OMFBaseStaticModel> result = new List<OMFBaseStaticModel>();
            var dict = GetStaticDataList(type);
            if (dict == null)
            {
                return result;
            }
            foreach (var model in dict.Values)
            {
                PropertyInfo prop = model.GetType().GetProperty(propertyName);
                if (prop != null)
                {
                    object value = prop.GetValue(model, null);
                    if (object.Equals(value, propertyValue))
                    {
                        result.Add(model);
                    }
                }
            }
            return result;
        }
        #endregion
    }
}
