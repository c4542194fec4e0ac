using Assets.Script.Utilities;

namespace Assets.Script.Skill.DisasterFactory
{
    public class DisasterFactoryHotAir : AbstractDisasterFactory
    {
        protected override EDisasterType DisasterType { get { return EDisasterType.HOTAIR; } }
        protected override EPoolObjectType PoolType { get { return EPoolObjectType.DISASTER_HOTAIR; } }
    }
}
