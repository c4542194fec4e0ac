using Assets.Script.Utilities;

namespace Assets.Script.Skill.DisasterFactory
{
    public class DisasterFactoryHurricane : AbstractDisasterFactory
    {
        protected override EDisasterType DisasterType { get { return EDisasterType.HURRICANE; } }
        protected override EPoolObjectType PoolType { get { return EPoolObjectType.DISASTER_HURRICANE; } }
    }
}
