namespace Assets.Script.Plugin.Models
{
    /// <summary>Money a learnt ability gives its region when a disaster of a type hits a city there.</summary>
    public class DisasterAffectAbilityList : FEBaseStaticModel, IConfigItem
    {
        public int SkillId { get; set; }
        public int AffectDisaster { get; set; }
        public int MoneyProvide { get; set; }
    }
}
