namespace Assets.Script.Data
{
    /// <summary>How a city emits pollution.</summary>
    public interface IPollutionBehaviour
    {
        void StopAllEmitPollution();
        void SetPollutionFromDeserialze();
    }

    /// <summary>A city's emission: on until the city dies; Region sets the city's pollution from it each month.</summary>
    public class PollutionBehaviourSource : IPollutionBehaviour
    {
        protected int _sourceId;
        public bool IsEmitting = true;

        public PollutionBehaviourSource(int sourceId) { _sourceId = sourceId; }

        public void StopAllEmitPollution() { IsEmitting = false; }

        public void SetPollutionFromDeserialze() { IsEmitting = !Manager.WorldManager.Instance.GetSourceNode(_sourceId).GetIsDestroyed(); }
    }
}
