/*
 * Disaster factory whose only override reports HOTAIR as its disaster type.
 */
namespace Assets.Script.Skill.DisasterFactory
{
    public class DisasterFactoryHotAir : AbstractDisasterFactory
    {
        protected override EDisasterType DisasterType { get { return EDisasterType.HOTAIR; } }
    }
}
