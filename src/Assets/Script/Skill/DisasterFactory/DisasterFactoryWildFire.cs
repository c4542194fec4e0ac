/*
 * Disaster factory whose only override reports WILDFIRE as its disaster type.
 */
namespace Assets.Script.Skill.DisasterFactory
{
    public class DisasterFactoryWildFire : AbstractDisasterFactory
    {
        protected override EDisasterType DisasterType { get { return EDisasterType.WILDFIRE; } }
    }
}
