/*
 * Disaster factory whose only override reports RIOT as its disaster type.
 */
namespace Assets.Script.Skill.DisasterFactory
{
    public class DisasterFactoryRiot : AbstractDisasterFactory
    {
        protected override EDisasterType DisasterType { get { return EDisasterType.RIOT; } }
    }
}
