using Assets.Script.Utilities;

namespace Assets.Script.Skill.DisasterFactory
{
    public class DisasterFactoryWildFire : AbstractDisasterFactory
    {
        protected override EDisasterType DisasterType { get { return EDisasterType.WILDFIRE; } }
        protected override EPoolObjectType PoolType { get { return EPoolObjectType.DISASTER_WILDFIRE; } }
    }
}
