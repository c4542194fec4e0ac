using Assets.Script.Utilities;

namespace Assets.Script.Skill.DisasterFactory
{
    public class DisasterFactoryWar : AbstractDisasterFactory
    {
        protected override EDisasterType DisasterType { get { return EDisasterType.WAR; } }
        protected override EPoolObjectType PoolType { get { return EPoolObjectType.DISASTER_WAR; } }
    }
}
