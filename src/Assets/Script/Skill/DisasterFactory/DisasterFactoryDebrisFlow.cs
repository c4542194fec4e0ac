using Assets.Script.Utilities;

namespace Assets.Script.Skill.DisasterFactory
{
    public class DisasterFactoryDebrisFlow : AbstractDisasterFactory
    {
        protected override EDisasterType DisasterType { get { return EDisasterType.DEBRISFLOW; } }
        protected override EPoolObjectType PoolType { get { return EPoolObjectType.DISASTER_DEBRISFLOW; } }
    }
}
