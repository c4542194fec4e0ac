namespace Assets.Script.Plugin.Models
{
    /// <summary>A static table row that fills itself from one CSV body line.</summary>
    public interface IConfigItem
    {
        void Read(CsvReaderAdapter reader, int lineNumber);
    }
}
