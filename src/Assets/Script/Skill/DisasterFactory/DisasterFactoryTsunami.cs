using Assets.Script.Utilities;

namespace Assets.Script.Skill.DisasterFactory
{
    public class DisasterFactoryTsunami : AbstractDisasterFactory
    {
        protected override EDisasterType DisasterType { get { return EDisasterType.TSUNAMI; } }
        protected override EPoolObjectType PoolType { get { return EPoolObjectType.DISASTER_TSUNAMI; } }
    }
}
