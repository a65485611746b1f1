/*
 * Loads UI strings from JSON text assets and serves them by key. The static constructor runs
 * LoadText on first use, filling a dictionary from the English file. For a Russian, Belarusian or
 * Ukrainian language setting, matching keys are then overwritten from the Russian file. GetString
 * falls back to the default dictionary and then to the key itself, so a missing entry shows its
 * raw key.
 */
using UnityEngine;
using System.Collections.Generic;
using OnePF;
using System.IO;

public static class I18n
{
    private static Dictionary<string, string> defaultTextDict;

    private static Dictionary<string, string> textDict;

    static I18n()
    {
        LoadText();
    }

    public static void LoadText()
    {
        defaultTextDict = new Dictionary<string, string>();
        // Both fields refer to the same dictionary, so the Russian entries below replace English
        // ones in place.
        textDict = defaultTextDict;

        TextAsset file = (TextAsset)Resources.Load("i18n/en", typeof(TextAsset));

        if (file != null)
        {
            StringReader sr = new StringReader(file.text);
            if (sr != null)
            {
                string s1 = sr.ReadToEnd();

                var json = new JSON();
                json.serialized = s1;

                foreach (KeyValuePair<string, object> cKVP in json.fields)
                {
                    defaultTextDict.Add(cKVP.Key, cKVP.Value.ToString());
                }

                textDict = defaultTextDict;
            }
        }


        if (IsRussian())
        {
            string path = "i18n/rus";
            file = (TextAsset)Resources.Load(path, typeof(TextAsset));
            if (file != null)
            {
                StringReader sr = new StringReader(file.text);
                if (sr != null)
                {
                    string s1 = sr.ReadToEnd();

                    var json = new JSON();
                    json.serialized = s1;

                    foreach (KeyValuePair<string, object> cKVP in json.fields)
                    {
                        // Remove comes before Add, so a key present in both files replaces the
                        // English text without Add throwing on a duplicate; a Remove of an absent
                        // key does nothing.
                        textDict.Remove(cKVP.Key);
                        textDict.Add(cKVP.Key, cKVP.Value.ToString());
                    }
                }
            }
        }

    }


    public static bool IsRussian()
    {
        return Account.Language == SystemLanguage.Russian ||
            		Account.Language == SystemLanguage.Belarusian ||
            		Account.Language == SystemLanguage.Ukrainian;
    }

    public static string GetString(string key)
    {
        string value = string.Empty;
        // On a miss, TryGetValue sets value to null, which the checks below rely on. Example: a
        // missing "ui.hud.unknown" returns "ui.hud.unknown".
        textDict.TryGetValue(key, out value);

        if (value == null)
        {
            defaultTextDict.TryGetValue(key, out value);
        }

        if (value == null)
        {
            value = key;
        }
        return value;
    }
}
