/*
 * Disaster factory whose only override reports DROUGHT as its disaster type.
 */
namespace Assets.Script.Skill.DisasterFactory
{
    public class DisasterFactoryDrought : AbstractDisasterFactory
    {
        protected override EDisasterType DisasterType { get { return EDisasterType.DROUGHT; } }
    }
}
