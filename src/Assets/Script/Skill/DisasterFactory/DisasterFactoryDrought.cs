using Assets.Script.Utilities;

namespace Assets.Script.Skill.DisasterFactory
{
    public class DisasterFactoryDrought : AbstractDisasterFactory
    {
        protected override EDisasterType DisasterType { get { return EDisasterType.DROUGHT; } }
        protected override EPoolObjectType PoolType { get { return EPoolObjectType.DISASTER_DROUGHT; } }
    }
}
