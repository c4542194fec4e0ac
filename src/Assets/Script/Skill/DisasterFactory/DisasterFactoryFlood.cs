using Assets.Script.Utilities;

namespace Assets.Script.Skill.DisasterFactory
{
    public class DisasterFactoryFlood : AbstractDisasterFactory
    {
        protected override EDisasterType DisasterType { get { return EDisasterType.FLOOD; } }
        protected override EPoolObjectType PoolType { get { return EPoolObjectType.DISASTER_FLOOD; } }
    }
}
