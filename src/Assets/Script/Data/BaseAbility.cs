namespace Assets.Script.Data
{
    /// <summary>Common base of the runtime abilities.</summary>
    public class BaseAbility
    {
        public int ID;
    }
}
