using System;
using System.Collections.Generic;
using System.Reflection;
using Assets.Script.Manager;
using Assets.Script.Plugin.Utilities;
using UnityEngine;

/// <summary>Reads config text files out of the config bundle "config.ab" (shipped or downloaded copy).</summary>
public class ConfigLoader : Singleton<ConfigLoader>
{
    public const string BUNDLE = "config.ab";

    /// <summary>The text of the file at relativePath in the bundle, or null when it is absent.</summary>
    public string LoadConfig(string relativePath)
    {
        AssetBundle ab = ResourceManager.Instance.LoadAssetBundle(BUNDLE);
        if (ab == null)
        {
            Debug.LogError("Config bundle not found: " + BUNDLE);
            return null;
        }
        TextAsset asset = ab.LoadAsset<TextAsset>(relativePath);
        string text = asset != null ? asset.text : null;
        ResourceManager.Instance.UnLoadAssetBundle(ab);
        if (text == null)
        {
            Debug.LogError("Config not found: " + relativePath);
        }
        return text;
    }

    /// <summary>
    /// Rows of a CSV config (header line of column names, comma-separated, no quotes) as T objects whose public
    /// fields are named after the columns; an int[] column holds ';'-separated numbers.
    /// </summary>
    public List<T> LoadTable<T>(string relativePath) where T : new()
    {
        var rows = new List<T>();
        string text = LoadConfig(relativePath);
        if (text == null)
        {
            return rows;
        }
        string[] lines = text.Replace("\r", "").Split('\n');
        string[] header = lines[0].Split(',');
        for (int l = 1; l < lines.Length; l++)
        {
            if (lines[l].Trim().Length == 0) continue;
            string[] cells = lines[l].Split(',');
            T row = new T();
            for (int c = 0; c < header.Length && c < cells.Length; c++)
            {
                FieldInfo f = typeof(T).GetField(header[c].Trim());
                if (f == null) continue;
                string cell = cells[c].Trim();
                if (f.FieldType == typeof(int[]))
                {
                    f.SetValue(row, Array.ConvertAll(cell.Split(';'), int.Parse));
                }
                else
                {
                    f.SetValue(row, Convert.ChangeType(cell, f.FieldType, System.Globalization.CultureInfo.InvariantCulture));
                }
            }
            rows.Add(row);
        }
        return rows;
    }
}
