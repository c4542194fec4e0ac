// Stand-in for the LumenWorks fast CSV reader (LumenWorks.Framework.IO.Csv; not available here): ',' separated
// records, '"' quoted fields (with "" for a quote, and commas and line breaks inside), unquoted values trimmed of
// spaces and tabs, empty lines and lines starting with '#' skipped, as the original's defaults.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LumenWorks.Framework.IO.Csv
{
    public class CsvReader : IDisposable
    {
        readonly TextReader m_reader;
        readonly bool m_hasHeaders;
        string[] m_headers;
        List<string> m_fields = new List<string>();

        public CsvReader(TextReader reader, bool hasHeaders)
        {
            m_reader = reader ?? throw new ArgumentNullException(nameof(reader));
            m_hasHeaders = hasHeaders;
        }

        public string[] GetFieldHeaders()
        {
            ReadHeaders();
            return m_headers == null ? new string[0] : (string[])m_headers.Clone();
        }

        public string this[int field] => m_fields[field];

        public bool ReadNextRecord()
        {
            ReadHeaders();
            // Record length is not checked here, unlike LumenWorks, which by default raises an
            // error on missing fields.
            return ReadRecord(m_fields);
        }

        void ReadHeaders()
        {
            if (!m_hasHeaders || m_headers != null) return;
            var list = new List<string>();
            m_headers = ReadRecord(list) ? list.ToArray() : new string[0];
        }

        bool ReadRecord(List<string> fields)
        {
            fields.Clear();
            int c = m_reader.Peek();
            while (c == '\r' || c == '\n' || c == '#')
            {
                if (c == '#') m_reader.ReadLine(); else m_reader.Read();
                c = m_reader.Peek();
            }
            if (c < 0) return false;
            var sb = new StringBuilder();
            while (true)
            {
                sb.Clear();
                while ((c = m_reader.Peek()) == ' ' || c == '\t') m_reader.Read();
                if (c == '"')
                {
                    m_reader.Read();
                    while ((c = m_reader.Read()) >= 0)
                    {
                        if (c == '"') { if (m_reader.Peek() == '"') m_reader.Read(); else break; }
                        sb.Append((char)c);
                    }
                    while ((c = m_reader.Peek()) >= 0 && c != ',' && c != '\r' && c != '\n') m_reader.Read();
                    fields.Add(sb.ToString());
                }
                else
                {
                    while ((c = m_reader.Peek()) >= 0 && c != ',' && c != '\r' && c != '\n') sb.Append((char)m_reader.Read());
                    fields.Add(sb.ToString().TrimEnd(' ', '\t'));
                }
                c = m_reader.Read();
                if (c != ',')
                {
                    if (c == '\r' && m_reader.Peek() == '\n') m_reader.Read();
                    return true;
                }
            }
        }

        public void Dispose() => m_reader.Dispose();
    }
}
