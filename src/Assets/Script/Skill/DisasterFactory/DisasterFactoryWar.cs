/*
 * Disaster factory whose only override reports WAR as its disaster type.
 */
namespace Assets.Script.Skill.DisasterFactory
{
    public class DisasterFactoryWar : AbstractDisasterFactory
    {
        protected override EDisasterType DisasterType { get { return EDisasterType.WAR; } }
    }
}
