using Assets.Script.Utilities;

namespace Assets.Script.Skill.DisasterFactory
{
    public class DisasterFactoryPestilence : AbstractDisasterFactory
    {
        protected override EDisasterType DisasterType { get { return EDisasterType.PESTILENCE; } }
        protected override EPoolObjectType PoolType { get { return EPoolObjectType.DISASTER_PESTILENCE; } }
    }
}
