namespace Assets.Script.Skill.Atomic
{
    /// <summary>Legacy base of HintPopup: a news item that may need its panel shown.</summary>
    public class BaseNews
    {
        public bool NeedShowPanel { get; set; }

        public virtual void Initialize()
        {
        }
    }
}
