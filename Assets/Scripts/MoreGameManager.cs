/*
 * Builds the more-games list in a coroutine, so Initialize has to be run through StartCoroutine.
 * It loads the popup's textures, downloads the JSON list, then downloads each game's image one
 * after another and keeps one entry per package name. The result is assigned to moreGamePackages
 * only after every image has been tried, so readers see an empty list until then.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// One list entry holds the package name and its downloaded image, which stays null if that
/// download failed.
/// </summary>
public class MoreGamePackage
{
    public string aosPackage;
    public Texture2D itemBGTexture;
}

/// <summary>
/// The more-games list, downloaded from GameDataBase.moreGameURL: a JSON array of games, each
/// {"package": Android package name, "image": item image URL}. The popup's own textures come from
/// Resources/Graphics/MoreGame.
/// </summary>
public class MoreGameManager : MonoBehaviour
{
    private static MoreGameManager _instance;

    public static MoreGameManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("MoreGameManager");
                _instance = go.AddComponent<MoreGameManager>();
                DontDestroyOnLoad(go);
            }
            return _instance;
        }
    }

    public List<MoreGamePackage> moreGamePackages = new List<MoreGamePackage>();
    public Texture2D mainBGTexture;
    public Texture2D closeBGTexture;
    public Texture2D moreBGTexture;
    public Texture2D startBGTexture;
    public Texture2D itemBackBGTexture;
    public Texture2D gotItTexture;

    /// <summary>
    /// Fills the list anew; a failed download leaves it empty.
    /// </summary>
    public IEnumerator Initialize()
    {
        moreGamePackages.Clear();
        // Resources.Load gives null for a missing file and the as cast gives null for a
        // non-texture, so any of these six textures may be null.
        mainBGTexture = Resources.Load("Graphics/MoreGame/mainBG") as Texture2D;
        closeBGTexture = Resources.Load("Graphics/MoreGame/closeBG") as Texture2D;
        moreBGTexture = Resources.Load("Graphics/MoreGame/moreBG") as Texture2D;
        startBGTexture = Resources.Load("Graphics/MoreGame/startBG") as Texture2D;
        itemBackBGTexture = Resources.Load("Graphics/MoreGame/itemBackBG") as Texture2D;
        gotItTexture = Resources.Load("Graphics/MoreGame/gotIt") as Texture2D;

        WWW listDownload = new WWW(GameDataBase.GetInstance().moreGameURL);
        yield return listDownload;
        if (!string.IsNullOrEmpty(listDownload.error))
        {
            Debug.Log("More games: " + listDownload.error);
            yield break;
        }

        List<string[]> games = new List<string[]>();
        try
        {
            JsonData list = JsonMapper.ToObject(listDownload.text);
            // A field that is not a string makes its cast throw, and the catch then drops the
            // whole list.
            for (int i = 0; i < list.Count; i++)
                games.Add(new[] { (string)list[i]["package"], (string)list[i]["image"] });
        }
        catch (System.Exception e)
        {
            // A malformed list counts as a failed download, so loading goes on.
            Debug.Log("More games: " + e.Message);
            yield break;
        }

        List<MoreGamePackage> packages = new List<MoreGamePackage>();
        foreach (string[] game in games)
        {
            MoreGamePackage package = new MoreGamePackage();
            package.aosPackage = game[0];
            WWW imageDownload = new WWW(game[1]);
            yield return imageDownload;
            package.itemBGTexture = string.IsNullOrEmpty(imageDownload.error) ? imageDownload.texture : null;
            // The duplicate check runs after the download, so a repeated package still costs a
            // download. The first entry with a given name is kept, even if its image failed and a
            // later one's did not.
            if (!packages.Exists(p => p.aosPackage == package.aosPackage))
                packages.Add(package);
        }
        moreGamePackages = packages;
    }
}
