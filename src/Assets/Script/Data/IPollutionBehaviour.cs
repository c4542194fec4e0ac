namespace Assets.Script.Data
{
    /// <summary>How a pollution source emits over time.</summary>
    public interface IPollutionBehaviour
    {
        void StopAllEmitPollution();
        void SetPollutionFromDeserialze();
    }
}
