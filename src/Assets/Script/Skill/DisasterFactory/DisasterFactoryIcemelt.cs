using Assets.Script.Utilities;

namespace Assets.Script.Skill.DisasterFactory
{
    public class DisasterFactoryIcemelt : AbstractDisasterFactory
    {
        protected override EDisasterType DisasterType { get { return EDisasterType.SEALEVELRISING; } }
        protected override EPoolObjectType PoolType { get { return EPoolObjectType.DISASTER_SEALEVELRISING; } }
    }
}
