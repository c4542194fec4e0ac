/*
 * Disaster factory whose only override reports SANDSTORM as its disaster type.
 */
namespace Assets.Script.Skill.DisasterFactory
{
    public class DisasterFactorySandstorm : AbstractDisasterFactory
    {
        protected override EDisasterType DisasterType { get { return EDisasterType.SANDSTORM; } }
    }
}
