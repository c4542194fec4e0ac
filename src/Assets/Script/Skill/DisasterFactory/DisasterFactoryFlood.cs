/*
 * Disaster factory whose only override reports FLOOD as its disaster type.
 */
namespace Assets.Script.Skill.DisasterFactory
{
    public class DisasterFactoryFlood : AbstractDisasterFactory
    {
        protected override EDisasterType DisasterType { get { return EDisasterType.FLOOD; } }
    }
}
