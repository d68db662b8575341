/*
 * Fills a static key-to-text map with the strings for GameManager.Instance.defalutLanguage, read
 * from the languageData array either in the Data/data resource or in JsonData the caller has
 * already parsed. Both Initialize overloads rebuild the map from scratch, so the last call wins.
 * GetString and GetStringOrOrgString read the same map and differ only in what they return for a
 * missing key.
 */
using UnityEngine;
using System.Collections.Generic;

public class StringDatabase : MonoBehaviour
{
    private static Dictionary<string, string> languages;
    
    public static string NOT_FOUND_STRING
    { get
        {
            return "[STRING]";
        }
        
    }

    public static bool Initialize()
    {
        languages = new Dictionary<string, string>();

        TextAsset targetfile = Common.ResourceLoad("Data/data", FileType.json, true) as TextAsset;

        LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(targetfile.text);
        jsonData = jsonData["languageData"];

        Debug.Log(string.Format("Start LanguageData. Total Count [{0}] (Data/LanguageData)", jsonData.Count));

        for (int i = 0; i < jsonData.Count; ++i)
        {
            try
            {
                // If the default-language column is absent or not a string, the English column of
                // the same row is used; a row whose English read also throws stops the whole load
                // with that exception.
                languages[(string)jsonData[i]["StrKey"]] = (string)jsonData[i][GameManager.Instance.defalutLanguage.ToString()];
            }
            catch (System.Exception e)
            {
                languages[(string)jsonData[i]["StrKey"]] = (string)jsonData[i][LanguageType.English.ToString()];
            }
        }

        // The logged count is the number of rows, which exceeds the map size when StrKey values
        // repeat.
        Debug.Log(string.Format("Complete LanguageData. Total Count [{0}] (Data/LanguageData).", jsonData.Count));

        return true;
    }

    /// <summary>
    /// Expects the root object that contains "languageData", not the array itself.
    /// </summary>
    public static bool Initialize(LitJson.JsonData data)
    {
        languages = new Dictionary<string, string>();

        data = data["languageData"];

        Debug.Log(string.Format("Start LanguageData. Total Count [{0}] (Data/LanguageData)", data.Count));

        for (int i = 0; i < data.Count; ++i)
        {
            try
            {
                languages[(string)data[i]["StrKey"]] = (string)data[i][GameManager.Instance.defalutLanguage.ToString()];
            }
            catch (System.Exception e)
            {
                languages[(string)data[i]["StrKey"]] = (string)data[i][LanguageType.English.ToString()];
            }
        }

        Debug.Log(string.Format("Complete LanguageData. Total Count [{0}] (Data/LanguageData).", data.Count));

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
        // Compares by string value, so a translation whose text is exactly "[STRING]" is also
        // treated as missing and the key is returned instead.
        if (ret == NOT_FOUND_STRING)
        {
            return strKey;
        }

        return ret.Replace("\\n", "\n");
    }

    // Use this for initialization
    void Start()
    {
    }
	
	// Update is called once per frame
	void Update()
    {
    }
}
