/*
 * Disaster factory whose only override reports HURRICANE as its disaster type.
 */
namespace Assets.Script.Skill.DisasterFactory
{
    public class DisasterFactoryHurricane : AbstractDisasterFactory
    {
        protected override EDisasterType DisasterType { get { return EDisasterType.HURRICANE; } }
    }
}
