using Assets.Script.Utilities;

namespace Assets.Script.Skill.DisasterFactory
{
    public class DisasterFactorySandstorm : AbstractDisasterFactory
    {
        protected override EDisasterType DisasterType { get { return EDisasterType.SANDSTORM; } }
        protected override EPoolObjectType PoolType { get { return EPoolObjectType.DISASTER_SANDSTORM; } }
    }
}
