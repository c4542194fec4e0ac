using Assets.Script.Utilities;

namespace Assets.Script.Skill.DisasterFactory
{
    public class DisasterFactoryExtremeHot : AbstractDisasterFactory
    {
        protected override EDisasterType DisasterType { get { return EDisasterType.EXTREMEHOT; } }
        protected override EPoolObjectType PoolType { get { return EPoolObjectType.DISASTER_EXTREMEHOT; } }
    }
}
