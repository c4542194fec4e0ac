using System.Collections.Generic;
using Assets.Script.Utilities;

namespace Assets.Script.SaveLoad
{
    /// <summary>A save participant: writes its state to a map and reads it back.</summary>
    public interface ISerializableData
    {
        Dictionary<string, object> Serialize(SerializationContext context);
        void Deserialize(SerializationContext context, CWDictionary<string, object> data);
    }
}
