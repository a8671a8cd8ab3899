// Stands in for NGUI's Localization: reads the Resources "Localization" CSV (KEY,English,Korean).
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
    static Dictionary<string, string[]> table;
    static string[] languages;
    static string current = "English";

    static Localization() { EngineLoop.ResetHooks += () => { table = null; current = "English"; }; }

    public static string language
    {
        get { return current; }
        // Setting the language only stores the name here. NGUI's setter also selects that language
        // and sends OnLocalize to the interface, so labels do not refresh here.
        set { current = value; }
    }

    public static string Get(string key)
    {
        if (key == null) return null;
        Load();
        if (!table.TryGetValue(key, out var row)) return key;
        int col = System.Array.IndexOf(languages, current);
        if (col > 0 && col < row.Length && row[col].Length > 0) return row[col].Replace("\\n", "\n");
        return row.Length > 1 && row[1].Length > 0 ? row[1].Replace("\\n", "\n") : key;
    }

    static void Load()
    {
        if (table != null) return;
        table = new Dictionary<string, string[]>();
        languages = new[] { "KEY", "English" };
        var asset = Resources.Load<TextAsset>("Localization");
        if (asset == null) return;
        bool first = true;
        foreach (var row in Parse(asset.text))
        {
            if (first) { languages = row; first = false; continue; }
            if (row.Length > 0 && row[0].Length > 0) table[row[0]] = row;
        }
    }

    // CSV rows: fields split on commas; a quoted field may hold commas, line breaks and "" for a quote; \n in a text is a line break.
    static IEnumerable<string[]> Parse(string text)
    {
        var fields = new List<string>();
        var sb = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (quoted)
            {
                if (c != '"') sb.Append(c);
                else if (i + 1 < text.Length && text[i + 1] == '"') { sb.Append('"'); i++; }
                else quoted = false;
            }
            else if (c == '"') quoted = true;
            else if (c == ',') { fields.Add(sb.ToString()); sb.Clear(); }
            else if (c == '\n' || c == '\r')
            {
                if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                fields.Add(sb.ToString()); sb.Clear();
                if (fields.Count > 1 || fields[0].Length > 0) yield return fields.ToArray();
                fields.Clear();
            }
            else sb.Append(c);
        }
        fields.Add(sb.ToString());
        if (fields.Count > 1 || fields[0].Length > 0) yield return fields.ToArray();
    }
}
