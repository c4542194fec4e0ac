/*
 * Disaster factory whose only override reports PESTILENCE as its disaster type.
 */
namespace Assets.Script.Skill.DisasterFactory
{
    public class DisasterFactoryPestilence : AbstractDisasterFactory
    {
        protected override EDisasterType DisasterType { get { return EDisasterType.PESTILENCE; } }
    }
}
