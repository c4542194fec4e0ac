using System.Reflection;

namespace Assets.Script.Plugin.Models
{
    /// <summary>Base of the rows read from the scenario CSV sheets: each property reads the column of the same name.</summary>
    public abstract class FEBaseStaticModel : OMFBaseStaticModel
    {
        public void Read(CsvReaderAdapter reader, int lineNumber)
        {
            foreach (PropertyInfo p in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                if (p.PropertyType == typeof(int)) p.SetValue(this, reader.GetInt(p.Name, lineNumber), null);
                else if (p.PropertyType == typeof(float)) p.SetValue(this, reader.GetFloat(p.Name, lineNumber), null);
                else if (p.PropertyType == typeof(short)) p.SetValue(this, reader.GetWord(p.Name, lineNumber), null);
                else if (p.PropertyType == typeof(string)) p.SetValue(this, reader.GetString(p.Name, lineNumber), null);
            }
        }
    }
}
