/*
 * A scene singleton that takes part in save and load without storing anything: Serialize returns
 * an empty dictionary and Deserialize ignores its input. In Awake, a second instance destroys its
 * GameObject, so the first one stays as Instance.
 */
using UnityEngine;
using Assets.Script.Data;
using UnityEngine.UI;
using Assets.Script.Utilities;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using Assets.Script.SaveLoad;

namespace Assets.Script.Manager
{
public class TutorialManagerTemp : MonoBehaviour, ISerializableData
{
    static TutorialManagerTemp _instance = null;
    public static TutorialManagerTemp Instance {
        get {
                return _instance;
         }
    }

    void Awake()
    {
        if (_instance)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;
    }

    #region Save&Load
    public Dictionary<string, object> Serialize(SerializationContext context)
    {
        var result = new Dictionary<string, object>();
        return result;
    }

    public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
    {
    }
    #endregion

}
}
