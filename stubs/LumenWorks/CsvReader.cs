// Stand-in for the LumenWorks CSV reader (not served by NuGet): CsvReader(TextReader, bool hasHeaders)
// read as an IDataReader by DataTable.Load. Quoted fields (with "" and line breaks inside) are understood.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text;

namespace LumenWorks.Framework.IO.Csv
{
    public class CsvReader : DbDataReader
    {
        private readonly DataTableReader reader;

        public CsvReader(TextReader textReader, bool hasHeaders)
        {
            var table = new DataTable();
            // The whole input is read and parsed here at construction, unlike the LumenWorks
            // reader, which reads from the TextReader as records are requested.
            var rows = Parse(textReader.ReadToEnd());
            var width = 0;
            foreach (var row in rows) width = Math.Max(width, row.Count);
            for (var i = 0; i < width; i++)
            {
                var name = hasHeaders && rows.Count > 0 && i < rows[0].Count && rows[0][i] != "" ? rows[0][i] : "Column" + i;
                table.Columns.Add(table.Columns.Contains(name) ? name + i : name, typeof(string));
            }
            for (var r = hasHeaders ? 1 : 0; r < rows.Count; r++)
            {
                var values = new object[width];
                // Short rows are padded with empty strings and the column count is the widest
                // row's, whereas LumenWorks by default throws on a record with missing or extra
                // fields.
                for (var i = 0; i < width; i++) values[i] = i < rows[r].Count ? rows[r][i] : "";
                table.Rows.Add(values);
            }
            reader = table.CreateDataReader();
        }

        private static List<List<string>> Parse(string text)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var field = new StringBuilder();
            bool quoted = false, any = false;
            for (var i = 0; i < text.Length; i++)
            {
                var c = text[i];
                if (quoted)
                {
                    if (c != '"') field.Append(c);
                    else if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
                    else quoted = false;
                }
                else if (c == '"') { quoted = true; any = true; }
                else if (c == ',') { row.Add(field.ToString()); field.Clear(); any = true; }
                else if (c == '\r' || c == '\n')
                {
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                    if (any || field.Length > 0) { row.Add(field.ToString()); rows.Add(row); }
                    row = new List<string>(); field.Clear(); any = false;
                }
                else { field.Append(c); any = true; }
            }
            if (any || field.Length > 0) { row.Add(field.ToString()); rows.Add(row); }
            return rows;
        }

        public override int Depth { get { return 0; } }
        public override int FieldCount { get { return reader.FieldCount; } }
        public override bool HasRows { get { return reader.HasRows; } }
        public override bool IsClosed { get { return reader.IsClosed; } }
        public override int RecordsAffected { get { return -1; } }
        public override object this[int ordinal] { get { return reader[ordinal]; } }
        public override object this[string name] { get { return reader[name]; } }
        public override bool Read() { return reader.Read(); }
        public override bool NextResult() { return false; }
        public override DataTable GetSchemaTable() { return reader.GetSchemaTable(); }
        public override string GetName(int ordinal) { return reader.GetName(ordinal); }
        public override int GetOrdinal(string name) { return reader.GetOrdinal(name); }
        public override Type GetFieldType(int ordinal) { return reader.GetFieldType(ordinal); }
        public override string GetDataTypeName(int ordinal) { return reader.GetDataTypeName(ordinal); }
        public override object GetValue(int ordinal) { return reader.GetValue(ordinal); }
        public override int GetValues(object[] values) { return reader.GetValues(values); }
        public override bool IsDBNull(int ordinal) { return reader.IsDBNull(ordinal); }
        public override string GetString(int ordinal) { return reader.GetString(ordinal); }
        public override bool GetBoolean(int ordinal) { return reader.GetBoolean(ordinal); }
        public override byte GetByte(int ordinal) { return reader.GetByte(ordinal); }
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { return reader.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length); }
        public override char GetChar(int ordinal) { return reader.GetChar(ordinal); }
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { return reader.GetChars(ordinal, dataOffset, buffer, bufferOffset, length); }
        public override DateTime GetDateTime(int ordinal) { return reader.GetDateTime(ordinal); }
        public override decimal GetDecimal(int ordinal) { return reader.GetDecimal(ordinal); }
        public override double GetDouble(int ordinal) { return reader.GetDouble(ordinal); }
        public override float GetFloat(int ordinal) { return reader.GetFloat(ordinal); }
        public override Guid GetGuid(int ordinal) { return reader.GetGuid(ordinal); }
        public override short GetInt16(int ordinal) { return reader.GetInt16(ordinal); }
        public override int GetInt32(int ordinal) { return reader.GetInt32(ordinal); }
        public override long GetInt64(int ordinal) { return reader.GetInt64(ordinal); }
        public override IEnumerator GetEnumerator() { return reader.GetEnumerator(); }
        public override void Close() { reader.Close(); }
    }
}
