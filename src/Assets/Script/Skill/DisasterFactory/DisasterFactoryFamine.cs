using Assets.Script.Utilities;

namespace Assets.Script.Skill.DisasterFactory
{
    public class DisasterFactoryFamine : AbstractDisasterFactory
    {
        protected override EDisasterType DisasterType { get { return EDisasterType.FAMINE; } }
        protected override EPoolObjectType PoolType { get { return EPoolObjectType.DISASTER_FAMINE; } }
    }
}
