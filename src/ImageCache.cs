/*
 * Caches downloaded textures under persistentDataPath/ImageCache and records, per picture name,
 * the server version each file was saved at. Load reads the local version file into a dictionary
 * asynchronously. GetTexture and PreloadTexture fetch from disk or the remote base URL and record
 * new versions, and Save writes the dictionary back only after a change. A texture is read from
 * disk only when its recorded version equals the static ServerVersion and the file exists. Load
 * must finish first, since an empty dictionary sends every request remote.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ImageCache
{
    /// <summary>
    /// Receives the loaded texture, or null when the request failed.
    /// </summary>
    public delegate void OnLoadAction(Texture2D texture);

    /// <summary>
    /// Matches MonoBehaviour.StartCoroutine, so a host behaviour can run this class's coroutines.
    /// </summary>
    public delegate Coroutine StartCoroutineFunction(IEnumerator routine);

    private const string MasterVersion = "MASTERVERSION";
    /// <summary>
    /// PlayerPrefs key read once in the constructor to fill LocalVersion.
    /// </summary>
    private const string SHOP_VERSION = "shop_version";
    /// <summary>
    /// Raised by GetImagesVersionCSV only when useCallback is true; the empty delegate allows
    /// invoking it without a null check.
    /// </summary>
    public System.Action OnCacheLoaded = delegate { };
    private readonly StartCoroutineFunction StartCoroutine;

    private readonly string m_imagesVersionUrl;
    private readonly string m_imageBaseUrl;

    /// <summary>
    /// Picture name to version string, as read from or written to the local version file.
    /// </summary>
    private readonly Dictionary<string, string> m_currentImagesVersion;

    /// <summary>
    /// Set by SaveTextureFile and cleared by Load and Save; Save writes only while it is true.
    /// </summary>
    private bool IsDirty { get; set; }
    public int LocalVersion;
    /// <summary>
    /// Static, so shared by every instance; each cache check and save uses its current value, and
    /// raising it makes cached files stale on their next request.
    /// </summary>
    public static int ServerVersion = 1;

    public ImageCache(StartCoroutineFunction startCoroutine, string imagesVersionUrl, string imageBaseUrl)
    {
        StartCoroutine = startCoroutine;
        m_imagesVersionUrl = imagesVersionUrl;
        m_imageBaseUrl = imageBaseUrl;

        // LocalVersion falls back to 0 when the key was never stored.
        if(PlayerPrefs.HasKey(SHOP_VERSION))
        {
            LocalVersion = PlayerPrefs.GetInt(SHOP_VERSION);
        }
        else
        {
            LocalVersion = 0;
        }
        m_currentImagesVersion = new Dictionary<string, string>();
    }

    public void Load()
    {
        // Clearing first drops any entry not present in the file; if the file is missing, the
        // dictionary stays empty and every texture is downloaded.
        m_currentImagesVersion.Clear();
        IsDirty = false;

        // Get local version file if it exists
        string localImagesVersionFileUrl = GetLocalImagesVersionUrl();
        if (File.Exists(localImagesVersionFileUrl))
        {
            StartCoroutine(GetImagesVersionCSV(m_currentImagesVersion, "file:///" + localImagesVersionFileUrl, false));
        }
    }

    public void Save()
    {
        if (!IsDirty)
        {
            return;
        }

        string localImagesVersionFileUrl = GetLocalImagesVersionUrl();

        // Local url
        using (StreamWriter swLocalUrl = new StreamWriter(localImagesVersionFileUrl, false))
        {
            // The file is overwritten with two lines of semicolon-terminated fields, names then
            // versions, in enumeration order; for example, a.png→1 and b.png→1 give "a.png;b.png;"
            // and "1;1;".
            string imagesLine = string.Empty;
            string imagesVersionLine = string.Empty;
            foreach (var pair in m_currentImagesVersion)
            {
                imagesLine += pair.Key + ";";
                imagesVersionLine += pair.Value + ";";
            }

            swLocalUrl.WriteLine(imagesLine);
            swLocalUrl.WriteLine(imagesVersionLine);
        }

        IsDirty = false;
    }

    private string GetLocalImagesVersionUrl()
    {
        // Only the file name of the remote version URL is kept, placing the local copy directly in
        // persistentDataPath.
        return Application.persistentDataPath + "/" + Path.GetFileName(m_imagesVersionUrl);
    }

    private IEnumerator GetImagesVersionCSV(Dictionary<string, string> dict, string url, bool useCallback)
    {
        // Image version file
        var imagesVersionWWW = new WWW(url);
        using (imagesVersionWWW)
        {
            yield return imagesVersionWWW;

            // On error the text is only logged, leaving dict unchanged.
            if (string.IsNullOrEmpty(imagesVersionWWW.error))
            {
                if (!useCallback)
                {
                    SetImagesVersionDict(dict, imagesVersionWWW.text);
                }

                if (useCallback)
                {
                    OnCacheLoaded();
                }
            }
            else
            {
                Debug.Log("Error while downloading images version CSV : " + imagesVersionWWW.error);
            }
        }
    }

    // First line is images name, second line is version
    private static void SetImagesVersionDict(Dictionary<string, string> dict, string imagesVersionText)
    {
        // Splits on '\n' only; a trailing '\r' and other control characters are stripped per field
        // below.
        string[] lines = imagesVersionText.Split('\n');
        var imagesLine = lines[0].Split(';');
        var imagesVersionLine = lines[1].Split(';');

        // The trailing ';' yields an empty last field, skipped by the empty-key check. Fewer than
        // two lines or fewer versions than names throws IndexOutOfRange, and a repeated name makes
        // Add throw.
        for (int i = 0; i < imagesLine.GetLength(0); i++)
        {
            var key = new string(imagesLine[i].Where(c => !char.IsControl(c)).ToArray());
            var value = new string(imagesVersionLine[i].Where(c => !char.IsControl(c)).ToArray());
            if (!string.IsNullOrEmpty(key))
            {
                dict.Add(key, value);
            }
        }
    }

    public void LoadTexture(string pictureName, Booster booster, OnLoadAction OnLoad, string folderUrl = "")
    {
        // Returns at once; OnLoad is called later from the coroutine.
        StartCoroutine(GetTexture(pictureName, booster, OnLoad, folderUrl));
    }

    private IEnumerator GetTexture(string pictureName, Booster booster, OnLoadAction OnLoad, string folderUrl = "")
    {
        // An explicit folderUrl wins; otherwise the booster picks the subfolder, and a booster
        // with no case leaves it empty, so the picture sits at the cache root and base URL.
        if (string.IsNullOrEmpty(folderUrl))
        {
            switch (booster)
            {
                case Booster.HIGH_SECOND_BONUS:
                    folderUrl = "att_spd_2/";
                    break;
                case Booster.HIGH_THIRD_BONUS:
                    folderUrl = "att_spd_3/";
                    break;
                case Booster.HIGH_FIRST_BONUS:
                    folderUrl = "att_spd_1/";
                    break;
                case Booster.INCOME_THIRD_BONUS:
                    folderUrl = "coin_3/";
                    break;
                case Booster.INCOME_SECOND_BONUS:
                    folderUrl = "coin_2/";
                    break;
                case Booster.COIN_PURSE:
                    folderUrl = "CoinPurse/";
                    break;
                case Booster.INCOME_FIRST_BONUS:
                    folderUrl = "coin_1/";
                    break;
                case Booster.LIGHT_SWORD:
                    folderUrl = "dmg_1/";
                    break;
                case Booster.AXE:
                    folderUrl = "dmg_2/";
                    break;
                case Booster.SPEAR:
                    folderUrl = "dmg_3/";
                    break;
                case Booster.DEF_SPELL:
                    folderUrl = "EffSpell/";
                    break;
                case Booster.ITEM_BONUS_1:
                    folderUrl = "item_1/";
                    break;
                case Booster.ITEM_BONUS_2:
                    folderUrl = "item_2/";
                    break;
                case Booster.ITEM_BONUS_3:
                    folderUrl = "item_3/";
                    break;
                case Booster.EXTRA_SIDE:
                    folderUrl = "lands/";
                    break;
                case Booster.HEALTH_POTION:
                    folderUrl = "Pot_1/";
                    break;
                case Booster.BIG_HEALTH_POTION:
                    folderUrl = "Pot_2/";
                    break;
                case Booster.LESS_ATTACK_SPEED_BONUS1:
                    folderUrl = "att_speed_neg/";
                    break;
                case Booster.HEALTH_BONUS:
                    folderUrl = "HP/";
                    break;
            }
        }
        // check whether it is in the local path
        string localUrl = Application.persistentDataPath + "/ImageCache/" + folderUrl + pictureName;

        bool useCache = CanUseCache(pictureName, localUrl);
        
        WWW www = null;
        // Local and remote paths mirror each other; for example, coin_1/ and p.png give
        // persistentDataPath/ImageCache/coin_1/p.png and imageBaseUrl + coin_1/p.png.
        string remoteUrl = m_imageBaseUrl + folderUrl + pictureName;

        if (useCache && File.Exists(localUrl))
        {
            www = new WWW("file:///" + localUrl);
        }
        else // not exist -> remote
        {
            www = new WWW(remoteUrl);
        }

        using (www)
        {
            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                Texture2D texture = www.texture;
                if (OnLoad != null)
                {
                    OnLoad(texture);
                }
                // Every remote fetch (useCache false) is saved and recorded at ServerVersion,
                // after the callback has received the texture.
                if (!useCache)
                {
                    // save image locally
                    SaveTextureFile(pictureName, localUrl, texture);
                }
            }
            else
            {
                // On error the callback still runs, with null.
                if (OnLoad != null)
                {
                    OnLoad(null);
                }
            }
        }
    }

    internal void PreLoadTexture(string pictureName, Booster booster)
    {
        // Starts a download-and-store coroutine with no callback, whatever the cache holds.
        StartCoroutine(PreloadTexture(pictureName, booster));

    }
    private IEnumerator PreloadTexture(string pictureName, Booster booster)
    {

        // Same booster-to-folder table as GetTexture, with no override; an unlisted booster leaves
        // the folder empty.
        string folderUrl = "";
        switch (booster)
        {
            case Booster.HIGH_SECOND_BONUS:
                folderUrl = "att_spd_2/";
                break;
            case Booster.HIGH_THIRD_BONUS:
                folderUrl = "att_spd_3/";
                break;
            case Booster.HIGH_FIRST_BONUS:
                folderUrl = "att_spd_1/";
                break;
            case Booster.INCOME_THIRD_BONUS:
                folderUrl = "coin_3/";
                break;
            case Booster.INCOME_SECOND_BONUS:
                folderUrl = "coin_2/";
                break;
            case Booster.COIN_PURSE:
                folderUrl = "CoinPurse/";
                break;
            case Booster.INCOME_FIRST_BONUS:
                folderUrl = "coin_1/";
                break;
            case Booster.LIGHT_SWORD:
                folderUrl = "dmg_1/";
                break;
            case Booster.AXE:
                folderUrl = "dmg_2/";
                break;
            case Booster.SPEAR:
                folderUrl = "dmg_3/";
                break;
            case Booster.DEF_SPELL:
                folderUrl = "EffSpell/";
                break;
            case Booster.ITEM_BONUS_1:
                folderUrl = "item_1/";
                break;
            case Booster.ITEM_BONUS_2:
                folderUrl = "item_2/";
                break;
            case Booster.ITEM_BONUS_3:
                folderUrl = "item_3/";
                break;
            case Booster.EXTRA_SIDE:
                folderUrl = "lands/";
                break;
            case Booster.HEALTH_POTION:
                folderUrl = "Pot_1/";
                break;
            case Booster.BIG_HEALTH_POTION:
                folderUrl = "Pot_2/";
                break;
            case Booster.LESS_ATTACK_SPEED_BONUS1:
                folderUrl = "att_speed_neg/";
                break;
            case Booster.HEALTH_BONUS:
                folderUrl = "HP/";
                break;
        }
        // check whether it is in the local path
        string localUrl = Application.persistentDataPath + "/ImageCache/" + folderUrl + pictureName;

            string remoteUrl = m_imageBaseUrl + folderUrl + pictureName;
            // Always fetches remotely without checking CanUseCache; on success it overwrites the
            // local file, and failures produce no callback or log.
            WWW www = new WWW(remoteUrl);
            using (www)
            {
                yield return www;

                if (string.IsNullOrEmpty(www.error))
                {
                    Texture2D texture = www.texture;

                    SaveTextureFile(pictureName, localUrl, texture);
                }
            }
    }

    private bool CanUseCache(string pictureName, string localUrl)
    {
        // For example, a recorded "1" with ServerVersion 1 is a hit, while a recorded "1" with
        // ServerVersion 2 forces a download.
        bool useCache = (m_currentImagesVersion.ContainsKey(pictureName) &&
                         File.Exists(localUrl) && 
                         m_currentImagesVersion[pictureName] == ServerVersion.ToString());
        return useCache;
    }
    
    private void SaveTextureFile(string pictureName, string localUrl, Texture2D texture)
    {
        // File.WriteAllBytes does not create missing folders, so the directory chain is made
        // first.
        Directory.CreateDirectory(Path.GetDirectoryName(localUrl));
        // add to dict
        string version = "0";
        version = ServerVersion.ToString();

        // Update dict
        IsDirty = true;
        // Remove then Add replaces an existing entry without a duplicate-key exception.
        m_currentImagesVersion.Remove(pictureName);
        m_currentImagesVersion.Add(pictureName, version);

        // Save bytes
        var bytes = texture.EncodeToPNG();
        // Re-encodes to PNG whatever format was downloaded. The version record stays in memory
        // until Save runs, so without Save the file has no entry next session and is fetched
        // again.
        File.WriteAllBytes(localUrl, bytes);
    }



}
