/*
 * Loads an entire CSV, from a file path or from text, through LumenWorks CsvReader with a header
 * row. It keeps a map from header name to column index and every data row as a string array. The
 * typed getters find a cell by column name and 0-based data row, then convert it. A column missing
 * from the header yields an empty string, and from that 0 or false, instead of an error.
 */
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using LumenWorks.Framework.IO.Csv;

public class CsvReaderAdapter
{
    /// <summary>
    /// Maps each header name to its column index using the default case-sensitive string
    /// comparison. A repeated header name makes the constructor throw.
    /// </summary>
    private Dictionary<string, int> m_Headers;
    /// <summary>
    /// Holds one array per data row, each exactly as long as the header. Index 0 is the first line
    /// after the header.
    /// </summary>
    private List<string[]> m_Body;

    /// <summary>
    /// With bIsFilePath false, str is parsed as CSV text rather than a path. The file is opened
    /// with FileShare.ReadWrite, so another process can keep it open for writing while it is read.
    /// </summary>
    public CsvReaderAdapter(string str, bool bIsFilePath = true)
    {

        m_Headers = new Dictionary<string, int>();
        m_Body = new List<string[]>();

        if (bIsFilePath)
        {
            FileStream fs = new FileStream(
                str, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            StreamReader sr = new StreamReader(fs);

            using (CsvReader csv = new CsvReader(sr, true))
            {
                string[] saHeaders = csv.GetFieldHeaders();
                for (int i = 0; i < saHeaders.Length; i++)
                {
                    m_Headers.Add(saHeaders[i], i);
                }
                while (csv.ReadNextRecord())
                {
                    string[] value = new string[saHeaders.Length];
                    for (int i = 0; i < value.Length; i++)
                    {
                        value[i] = csv[i];
                    }
                    m_Body.Add(value);
                }
            }

            sr.Close();
            fs.Close();
        }
        else
        {
            StringReader sr = new StringReader(str);

            using (CsvReader csv = new CsvReader(sr, true))
            {
                string[] saHeaders = csv.GetFieldHeaders();
                for (int i = 0; i < saHeaders.Length; i++)
                {
                    m_Headers.Add(saHeaders[i], i);
                }
                while (csv.ReadNextRecord())
                {
                    string[] value = new string[saHeaders.Length];
                    for (int i = 0; i < value.Length; i++)
                    {
                        value[i] = csv[i];
                    }
                    m_Body.Add(value);
                }
            }
            sr.Close();
        }
    }

    /// <summary>
    /// Not assigned in this class; it stays null until a caller sets it.
    /// </summary>
    public string Name { get; set; }

    public int BodyLineCount
    {
        get { return m_Body.Count; }
    }

    /// <summary>
    /// Returns an empty string for an unknown column or a null cell. A row index outside
    /// 0..BodyLineCount-1 throws ArgumentOutOfRangeException.
    /// </summary>
    public string GetString(string strFieldName, int nBodyLineNumber)
    {
        if (!m_Headers.ContainsKey(strFieldName))
        {
            return string.Empty;
        }
        int nColumn = m_Headers[strFieldName];
        string strValue = m_Body[nBodyLineNumber][nColumn];
        return null == strValue ? string.Empty : strValue;
    }

    /// <summary>
    /// Uses int.Parse with the current culture, so "2.5" or "abc" throws a FormatException, while a
    /// cell of only spaces gives 0.
    /// </summary>
    public int GetInt(string strFieldName, int nBodyLineNumber)
    {
        string strValue = this.GetString(strFieldName, nBodyLineNumber);
        int nValue = 0;
        // Parses the cell as a whole integer, so "305" gives 305 and "-7" gives -7. An empty cell
        // gives 0.
        if (strValue.Trim().Length > 0)
        {
            nValue = int.Parse(strValue);
        }
        return nValue;
    }

    /// <summary>
    /// Narrows the int to short: 70000 becomes 4464 in the default unchecked context.
    /// </summary>
    public short GetWord(string strFieldName, int nBodyLineNumber)
    {
        int nValue = this.GetInt(strFieldName, nBodyLineNumber);
        return (short)nValue;
    }

    /// <summary>
    /// Keeps only the low 8 bits: 300 becomes 44 and -1 becomes 255.
    /// </summary>
    public byte GetByte(string strFieldName, int nBodyLineNumber)
    {
        int nValue = this.GetInt(strFieldName, nBodyLineNumber);
        return (byte)nValue;
    }

    /// <summary>
    /// TryParse leaves fValue at 0 when it fails, and thousands separators are allowed, so
    /// "1,234.5" gives 1234.5.
    /// </summary>
    public float GetFloat(string strFieldName, int nBodyLineNumber)
    {
        string strValue = this.GetString(strFieldName, nBodyLineNumber);
        float fValue = 0;
        float.TryParse(strValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out fValue);
        return fValue;
    }

    /// <summary>
    /// Only an empty cell or exactly "0" is false; "false", "no" and " 0" all return true.
    /// </summary>
    public bool GetBool(string strFieldName, int nBodyLineNumber)
    {
        string strValue = this.GetString(strFieldName, nBodyLineNumber);
        if (string.IsNullOrEmpty(strValue) || strValue == "0")
        {
            return false;
        }
        else
        {
            return true;
        }
    }

}
