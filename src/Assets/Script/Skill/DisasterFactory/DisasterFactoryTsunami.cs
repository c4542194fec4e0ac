/*
 * Disaster factory whose only override reports TSUNAMI as its disaster type.
 */
namespace Assets.Script.Skill.DisasterFactory
{
    public class DisasterFactoryTsunami : AbstractDisasterFactory
    {
        protected override EDisasterType DisasterType { get { return EDisasterType.TSUNAMI; } }
    }
}
