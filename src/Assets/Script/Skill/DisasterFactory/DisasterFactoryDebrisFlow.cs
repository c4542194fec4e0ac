/*
 * Disaster factory whose only override reports DEBRISFLOW as its disaster type.
 */
namespace Assets.Script.Skill.DisasterFactory
{
    public class DisasterFactoryDebrisFlow : AbstractDisasterFactory
    {
        protected override EDisasterType DisasterType { get { return EDisasterType.DEBRISFLOW; } }
    }
}
