/*
 * Disaster factory whose only override reports FAMINE as its disaster type.
 */
namespace Assets.Script.Skill.DisasterFactory
{
    public class DisasterFactoryFamine : AbstractDisasterFactory
    {
        protected override EDisasterType DisasterType { get { return EDisasterType.FAMINE; } }
    }
}
