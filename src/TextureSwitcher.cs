/*
 * On Start, passes its Image and the configured sprite path to Optimizer.instance.ReplaceWithHD,
 * but only when the Optimizer reports the High device type. A missing Optimizer or an empty path
 * logs an error and skips the swap.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class TextureSwitcher : MonoBehaviour
{
    [SerializeField]
    private Image _image;

    [SerializeField]
    private string _spritePath;
    public string spritePath
    {
        get
        {
            return _spritePath;
        }

        set
        {
            _spritePath = value;
        }
    }

    public string previousSpritename
    {
        get;
        set;
    }

    void Reset()
    {
        // Reset runs when the component is added or reset in the editor, so the Image reference is
        // filled in automatically, and RequireComponent guarantees that one exists.
        _image = GetComponent<Image>();
    }

    void Start()
    {
        if (Optimizer.instance == null)
        {
            Debug.LogError("An object with the TextureDefinitionManager script must exist!", this.gameObject);
            return;
        }

        if (_spritePath == null || _spritePath.Length == 0)
        {
            Debug.LogError("Invalid sprite path! Did you update the sprite path?", this.gameObject);
            return;
        }

        if (Optimizer.instance.deviceType != Optimizer.DeviceType.High)
        {
            return;
        }

        Optimizer.instance.ReplaceWithHD(_image, _spritePath);
    }
}
