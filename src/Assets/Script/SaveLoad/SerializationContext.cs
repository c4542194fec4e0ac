namespace Assets.Script.SaveLoad
{
    /// <summary>Passed through every Serialize/Deserialize call of one save or load.</summary>
    public class SerializationContext
    {
    }
}
