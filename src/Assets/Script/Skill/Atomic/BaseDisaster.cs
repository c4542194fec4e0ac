namespace Assets.Script.Skill.Atomic
{
    /// <summary>Legacy base of DisasterRandom and DisasterSuper.</summary>
    public class BaseDisaster
    {
        public virtual void Initialize()
        {
        }
    }
}
