/*
 * Chooses SD or HD textures from device memory and swaps a UI image's sprite for its HD version
 * loaded from Resources. Folder paths are normalized in the editor, and the instance and the HD
 * decision are set once in Awake. ReplaceWithHD maps an SD sprite path onto the HD folder.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class TextureManager : MonoBehaviour
{
    public static TextureManager instance
    {
        get;
        private set;
    }

    public bool isHD
    {
        get;
        private set;
    }

    [SerializeField]
    [Tooltip("Path to top-level SD folder.")]
    private string _sdPath;

    [SerializeField]
    [Tooltip("Path to top-level HD older.")]
    private string _hdPath;

    [SerializeField]
    [Tooltip("The minimum amount of memory the device is required to have to use HD textures.")]
    private int _hdMemorySize = 768;

    void OnValidate()
    {
        if (_sdPath != null && _sdPath.Length > 0)
        {
            // Resources.Load takes paths relative to a Resources folder, so a pasted path like
            // Assets/Resources/UI/SD becomes UI/SD/ after this line and the slash check below.
            _sdPath = _sdPath.Replace("Assets/Resources/", string.Empty);

            if (_sdPath[_sdPath.Length - 1] != '/')
            {
                _sdPath += '/';
            }
        }

        if (_hdPath != null && _hdPath.Length > 0)
        {
            _hdPath = _hdPath.Replace("Assets/Resources/", string.Empty);

            if (_hdPath[_hdPath.Length - 1] != '/')
            {
                _hdPath += '/';
            }
        }
    }

    void Awake()
    {
        instance = this;

        if (_sdPath == null || _sdPath.Length == 0)
        {
            Debug.LogError("SD path must be set!", this.gameObject);
        }
        
        if (_hdPath == null || _hdPath.Length == 0)
        {
            Debug.LogError("HD path must be set!", this.gameObject);
        }

        Debug.Log("[TextureDefinitionManager] Max Texture Size: " + SystemInfo.maxTextureSize);
        Debug.Log("[TextureDefinitionManager] System Memory: " + SystemInfo.systemMemorySize);

        // systemMemorySize is in megabytes and the test is inclusive: with the default 768, a 768
        // MB device gets SD and a 1024 MB device gets HD.
        if (SystemInfo.systemMemorySize <= _hdMemorySize)
        {
            isHD = false;
            Debug.Log("Using SD textures.");
        }
        else
        {
            isHD = true;
            Debug.Log("Using HD textures.");
        }
    }

    public void ReplaceWithHD(Image image, string spritePath)
    {
        if (spritePath == null || spritePath.Length == 0)
        {
            Debug.LogError("Path must not be null!", this.gameObject);
            return;
        }

        //replace SD directory with HD directory
        string spritePathHd = spritePath.Replace(_sdPath, _hdPath);

        //extract the name without the extension
        spritePathHd = Path.GetDirectoryName(spritePathHd) + "/" + Path.GetFileNameWithoutExtension(spritePathHd);

        Sprite sprite = Resources.Load<Sprite>(spritePathHd);

        if (sprite == null)
        {
            Debug.LogError("Unable to get sprite at path '" + spritePathHd + "'!", this.gameObject);
            return;
        }

        // Clearing the sprite first drops this image's reference, so UnloadUnusedAssets can free
        // the SD sprite before the HD one is assigned.
        image.sprite = null;

        Resources.UnloadUnusedAssets();

        image.sprite = sprite;
    }
}
