/*
 * Disaster factory whose only override reports EXTREMEHOT as its disaster type.
 */
namespace Assets.Script.Skill.DisasterFactory
{
    public class DisasterFactoryExtremeHot : AbstractDisasterFactory
    {
        protected override EDisasterType DisasterType { get { return EDisasterType.EXTREMEHOT; } }
    }
}
