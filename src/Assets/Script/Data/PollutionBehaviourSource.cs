using Assets.Script.Manager;

namespace Assets.Script.Data
{
    /// <summary>Emission state of one city: it emits until the city is destroyed.</summary>
    public class PollutionBehaviourSource : IPollutionBehaviour
    {
        public int SourceId { get; private set; }
        public bool IsEmitting { get; private set; }

        public PollutionBehaviourSource(int sourceId)
        {
            SourceId = sourceId;
            IsEmitting = true;
        }

        public void StopAllEmitPollution()
        {
            IsEmitting = false;
        }

        /// <summary>After a load the city emits again unless it was saved destroyed.</summary>
        public void SetPollutionFromDeserialze()
        {
            SourceNode city = WorldManager.Instance.GetSourceNode(SourceId);
            IsEmitting = city != null && !city.GetIsDestroyed();
        }
    }
}
