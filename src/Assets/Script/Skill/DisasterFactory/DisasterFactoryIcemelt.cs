/*
 * Disaster factory whose only override reports SEALEVELRISING, not an icemelt value, as its type.
 */
namespace Assets.Script.Skill.DisasterFactory
{
    public class DisasterFactoryIcemelt : AbstractDisasterFactory
    {
        protected override EDisasterType DisasterType { get { return EDisasterType.SEALEVELRISING; } }
    }
}
