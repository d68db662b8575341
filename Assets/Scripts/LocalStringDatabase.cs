/*
 * Loads per-language UI strings from the localString JSON resource into a static key-to-text map
 * and serves lookups from it. Initialize must run before any lookup; until then, or for an unknown
 * key, GetString returns the "[STRING]" placeholder and GetStringOrOrgString returns the key
 * itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocalStringDatabase : MonoBehaviour
{
    private static Dictionary<string, string> languages;
    
    public static string NOT_FOUND_STRING
    { get
        {
            return "[STRING]";
        }
        
    }

    public static bool Initialize(LanguageType langType)
    {
        // Each call replaces the whole map, so calling again with another language discards the
        // strings loaded before.
        languages = new Dictionary<string, string>();

        TextAsset targetfile = Common.ResourceLoad("Data/localString", FileType.json, true) as TextAsset;

        LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(targetfile.text);
        jsonData = jsonData["locallanguageData"];

        Debug.Log(string.Format("Start LanguageData. Total Count [{0}] (Data/locallanguageData)", jsonData.Count));

        //각각 언어에 맞는 스트링을 가져옴
        for (int i = 0; i < jsonData.Count; ++i)
        {
            try
            {
                // Assigning through the indexer means a repeated StrKey overwrites the earlier
                // row; if reading the requested language column throws, the catch retries with
                // that row's English column.
                languages[(string)jsonData[i]["StrKey"]] = (string)jsonData[i][langType.ToString()];
            }
            catch (System.Exception e)
            {
                languages[(string)jsonData[i]["StrKey"]] = (string)jsonData[i][LanguageType.English.ToString()];
            }
        }

        Debug.Log(string.Format("Complete LanguageData. Total Count [{0}] (Data/locallanguageData).", jsonData.Count));

        return true;
    }

    public static string GetString(string strKey)
    {
        string ret = NOT_FOUND_STRING;

        if (languages != null)
        {
            if (languages.ContainsKey(strKey))
            {
                ret = languages[strKey];
            }
        }
        
        // Turns the two-character sequence backslash-n stored in the data into a real line break.
        return ret.Replace("\\n", "\n");
    }
    
    public static string GetStringOrOrgString(string strKey)
    {
        string ret = NOT_FOUND_STRING;

        if (languages != null)
        {
            if (languages.ContainsKey(strKey))
            {
                ret = languages[strKey];
            }
        }
        if (ret == NOT_FOUND_STRING)
        {
            return strKey;
        }

        return ret.Replace("\\n", "\n");
    }
}
