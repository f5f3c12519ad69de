// Stand-in for the CSVReader script the game reads its tables with: a Resources CSV as a list of
// rows, the header's names as keys, each cell an int, a float or a string as its text reads.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public class CSVReader
{
    public static List<Dictionary<string, object>> Read(string file)
    {
        var list = new List<Dictionary<string, object>>();
        TextAsset data = Resources.Load(file) as TextAsset;
        if (data == null) return list;
        List<List<string>> rows = Split(data.text);
        if (rows.Count == 0) return list;
        List<string> header = rows[0];
        for (int r = 1; r < rows.Count; r++)
        {
            if (rows[r].Count == 1 && rows[r][0].Length == 0) continue;
            var entry = new Dictionary<string, object>();
            for (int c = 0; c < header.Count; c++)
                entry[header[c]] = Cell(c < rows[r].Count ? rows[r][c] : string.Empty);
            list.Add(entry);
        }
        return list;
    }

    static object Cell(string text)
    {
        if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) return i;
        if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) return f;
        return text;
    }

    // Comma-separated cells; a quoted cell may hold commas, line breaks and doubled quotes.
    static List<List<string>> Split(string text)
    {
        var rows = new List<List<string>>();
        var row = new List<string>();
        var cell = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < text.Length; i++)
        {
            char ch = text[i];
            if (quoted)
            {
                if (ch == '"' && i + 1 < text.Length && text[i + 1] == '"') { cell.Append('"'); i++; }
                else if (ch == '"') quoted = false;
                else cell.Append(ch);
            }
            else if (ch == '"') quoted = true;
            else if (ch == ',') { row.Add(cell.ToString()); cell.Clear(); }
            else if (ch == '\n' || ch == '\r')
            {
                if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                row.Add(cell.ToString()); cell.Clear();
                rows.Add(row); row = new List<string>();
            }
            else cell.Append(ch);
        }
        if (cell.Length > 0 || row.Count > 0) { row.Add(cell.ToString()); rows.Add(row); }
        return rows;
    }
}
