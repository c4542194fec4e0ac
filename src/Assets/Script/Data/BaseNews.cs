namespace Assets.Script.Data
{
    /// <summary>Base of a news item; NeedShowPanel tells whether it opens its panel.</summary>
    public class BaseNews
    {
        public bool NeedShowPanel { get; set; }

        public virtual void Initialize()
        {
            NeedShowPanel = false;
        }
    }
}
