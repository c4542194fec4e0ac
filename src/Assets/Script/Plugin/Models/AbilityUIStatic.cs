/*
 * Holds one display row of an ability, with each property read by name from the CSV column of the
 * same name.
 */
namespace Assets.Script.Plugin.Models
{
    /// <summary>Display row of an ability: texts, map slot, prerequisites, icon.</summary>
    public class AbilityUIStatic : FEBaseStaticModel, IConfigItem
    {
        public string LocName { get; set; }
        public string LocExplain { get; set; }
        public string LocDescription { get; set; }
        public string Icon { get; set; }
        public int UiPosition { get; set; }
        public int LabelId { get; set; }
        /// <summary>
        /// The 01 to 03 suffixes make each prerequisite and direct export slot a separate column,
        /// read one by one.
        /// </summary>
        public int PreRequestAbilityId01 { get; set; }
        public int PreRequestAbilityId02 { get; set; }
        public int PreRequestAbilityId03 { get; set; }
        public int DirectExportId01 { get; set; }
        public int DirectExportId02 { get; set; }
        public int DirectExportId03 { get; set; }
    }
}
