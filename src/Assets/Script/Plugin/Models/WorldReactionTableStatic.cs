/*
 * Holds one row of the world reaction table and fills it from CSV. Read looks up each column by
 * its exact, case-sensitive header name in a CsvReaderAdapter at one body row. Each value is
 * converted by the getter that matches the property type: GetInt, GetString, GetFloat, or GetWord
 * for the short fields. A column missing from the file gives an empty string or 0 rather than an
 * error.
 */
namespace Assets.Script.Plugin.Models
{
    public class WorldReactionTableStatic : FEBaseStaticModel, IConfigItem
    {
        public WorldReactionTableStatic()
        {
        }

        public int WorldReactionType { get; set; }

        public string Modifier { get; set; }

        public int BanFlag { get; set; }

        public int CountdownTurn { get; set; }

        public int ModifyGroup { get; set; }

        public int ShelterRegionId { get; set; }

        public int ReduceCarbonRegionId { get; set; }

        public float CompleteAwareness { get; set; }

        public float TriggerAwareness { get; set; }

        public string LocTitleStart { get; set; }

        public string LocTitleComplete { get; set; }

        public string LocTitleDestroy { get; set; }

        public string LocTitleCancel { get; set; }

        public string LocContentStart { get; set; }

        public string LocContentComplete { get; set; }

        public string LocContentDestroy { get; set; }

        public string LocContentCancel { get; set; }

        public short HostExpressionStart { get; set; }

        public short HostExpressionComplete { get; set; }

        public short HostExpressionDestroy { get; set; }

        public short HostExpressionCancel { get; set; }

        public short PictureStart { get; set; }

        public short PictureStartSmall { get; set; }

        public short PictureComplete { get; set; }

        public short PictureCompleteSmall { get; set; }

        public short PictureDestroy { get; set; }

        public short PictureCancel { get; set; }

        public short PictureCancelSmall { get; set; }

        /// <summary>
        /// nLineNumber is the 0-based index among data rows, with the header excluded, so 0 is the
        /// first line after the header. A non-empty integer cell that is not a whole number, such
        /// as "2.5", makes GetInt throw a FormatException, and the properties assigned before that
        /// column keep their new values. Column names are matched exactly, so a header spelled
        /// "world_reaction_type" in lower case would leave WorldReactionType at 0.
        /// </summary>
        public void Read(CsvReaderAdapter csvReader, int nLineNumber)
        {
            WorldReactionType = csvReader.GetInt("World_Reaction_Type", nLineNumber);
            Modifier = csvReader.GetString("Modifier", nLineNumber);
            BanFlag = csvReader.GetInt("Ban_Flag", nLineNumber);
            CountdownTurn = csvReader.GetInt("Countdown_Turn", nLineNumber);
            ModifyGroup = csvReader.GetInt("Modify_Group", nLineNumber);
            ShelterRegionId = csvReader.GetInt("Shelter_Region_Id", nLineNumber);
            ReduceCarbonRegionId = csvReader.GetInt("Reduce_Carbon_Region_Id", nLineNumber);
            // Parsed with the invariant culture, and unparsable text becomes 0.
            CompleteAwareness = csvReader.GetFloat("Complete_Awareness", nLineNumber);
            TriggerAwareness = csvReader.GetFloat("Trigger_Awareness", nLineNumber);
            LocTitleStart = csvReader.GetString("LOC_TITLE_START", nLineNumber);
            LocTitleComplete = csvReader.GetString("LOC_TITLE_COMPLETE", nLineNumber);
            LocTitleDestroy = csvReader.GetString("LOC_TITLE_DESTROY", nLineNumber);
            LocTitleCancel = csvReader.GetString("LOC_TITLE_CANCEL", nLineNumber);
            LocContentStart = csvReader.GetString("LOC_CONTENT_START", nLineNumber);
            LocContentComplete = csvReader.GetString("LOC_CONTENT_COMPLETE", nLineNumber);
            LocContentDestroy = csvReader.GetString("LOC_CONTENT_DESTROY", nLineNumber);
            LocContentCancel = csvReader.GetString("LOC_CONTENT_CANCEL", nLineNumber);
            // GetWord reads the cell as an int and narrows it to short, keeping only the low 16
            // bits in the default unchecked context. A cell of 40000 becomes -25536, so expression
            // and picture values must stay within -32768..32767.
            HostExpressionStart = csvReader.GetWord("Host_Expression_Start", nLineNumber);
            HostExpressionComplete = csvReader.GetWord("Host_Expression_Complete", nLineNumber);
            HostExpressionDestroy = csvReader.GetWord("Host_Expression_Destroy", nLineNumber);
            HostExpressionCancel = csvReader.GetWord("Host_Expression_Cancel", nLineNumber);
            PictureStart = csvReader.GetWord("Picture_Start", nLineNumber);
            PictureStartSmall = csvReader.GetWord("Picture_Start_Small", nLineNumber);
            PictureComplete = csvReader.GetWord("Picture_Complete", nLineNumber);
            PictureCompleteSmall = csvReader.GetWord("Picture_Complete_Small", nLineNumber);
            PictureDestroy = csvReader.GetWord("Picture_Destroy", nLineNumber);
            PictureCancel = csvReader.GetWord("Picture_Cancel", nLineNumber);
            PictureCancelSmall = csvReader.GetWord("Picture_Cancel_Small", nLineNumber);
        }
    }
}
