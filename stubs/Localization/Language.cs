// Replacement for the localization plug-in: Get(key, sheet) reads the string sheet Resources/Language/<sheet>.json, a flat JSON object {"key": "text"}.
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

public static class Language
{
    static readonly Dictionary<string, Dictionary<string, string>> sheets = new Dictionary<string, Dictionary<string, string>>();

    /// <summary>The text of key in the sheet; the key itself when the sheet or the key is missing.</summary>
    public static string Get(string key, string sheetTitle)
    {
        Dictionary<string, string> sheet;
        if (!sheets.TryGetValue(sheetTitle, out sheet))
        {
            TextAsset asset = Resources.Load<TextAsset>("Language/" + sheetTitle);
            sheet = asset == null ? new Dictionary<string, string>() : JsonSerializer.Deserialize<Dictionary<string, string>>(asset.text);
            sheets[sheetTitle] = sheet;
        }
        string text;
        return key != null && sheet.TryGetValue(key, out text) ? text : key;
    }
}
