using Assets.Script.Utilities;

namespace Assets.Script.Skill.DisasterFactory
{
    public class DisasterFactoryRiot : AbstractDisasterFactory
    {
        protected override EDisasterType DisasterType { get { return EDisasterType.RIOT; } }
        protected override EPoolObjectType PoolType { get { return EPoolObjectType.DISASTER_RIOT; } }
    }
}
