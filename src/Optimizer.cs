/*
 * Sorts the device into one of three tiers using memory sizes and model lists set in the
 * Inspector; on the lowest tier it turns off anti-aliasing and lowers the resolution. Awake only
 * registers the singleton, and other code must call Optimize. Until Optimize runs past its path
 * checks, deviceType keeps its default value, the first member Crap. ReplaceWithHD swaps an
 * Image's sprite for the file at the matching path under the HD folder.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;

public class Optimizer : MonoBehaviour
{
    /// <summary>
    /// Ordered from weakest to strongest; in Optimize only Crap changes any settings.
    /// </summary>
    public enum DeviceType
    {
        Crap,
        Low,
        High
    }

    public static Optimizer instance { get; private set; }

    [SerializeField, Tooltip("Devices forced into the low end type.")]
    private string[] _lowDevices;

    [SerializeField, Tooltip("Devices forved into the crap type.")]
    private string[] _crapDevices;

    [SerializeField, Tooltip("Path to top-level SD texture folder.")]
    private string _sdPath;

    [SerializeField, Tooltip("Path to top-level HD texture folder.")]
    private string _hdPath;

    [SerializeField, Tooltip("Min resolution game is scaled on low end devices.")]
    private int _minResolution = 480;

    public DeviceType deviceType { get; private set; }

    /// <summary>
    /// Runs in the editor. It strips the Assets/Resources/ prefix so the paths suit Resources.Load
    /// and adds a trailing slash, so 'Assets/Resources/UI/SD' becomes 'UI/SD/'.
    /// </summary>
    void OnValidate()
    {
        if (_sdPath != null && _sdPath.Length > 0)
        {
            _sdPath = _sdPath.Replace("Assets/Resources/", string.Empty);
            if (_sdPath[_sdPath.Length - 1] != '/')
                _sdPath += '/';
        }

        if (_hdPath != null && _hdPath.Length > 0)
        {
            _hdPath = _hdPath.Replace("Assets/Resources/", string.Empty);
            if (_hdPath[_hdPath.Length - 1] != '/')
                _hdPath += '/';
        }
    }

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Keeps the current aspect ratio and sets the height to target, truncating the width. Example:
    /// 1920x1080 with target 810 gives a ratio of about 1.778 and a width of 1440.
    /// </summary>
    private void ScaleScreen(int target)
    {
        if (Screen.height == target)
            return;

        float ratio = (float)Screen.width / (float)Screen.height;
        int width = (int)(ratio * target);
        Screen.SetResolution(width, target, Screen.fullScreen);
    }

    private bool IsLow()
    {
        // Devices with less than 768MB memory are low end.
        if (SystemInfo.systemMemorySize < 768)
            return true;

        // Look for device ID's in the low device list.
        foreach (string deviceId in _lowDevices)
        {
            if (SystemInfo.deviceModel == deviceId)
                return true;
        }

        return false;
    }

    private bool IsCrap()
    {
        // Devices with less than 64MB video memory or 384MB or less memory
        // do not have the power to handle the game.
        if (SystemInfo.graphicsMemorySize < 64
        || SystemInfo.systemMemorySize <= 384)
            return true;

        // Look for device ID's in the crap device list.
        foreach (string deviceId in _crapDevices)
        {
            if (SystemInfo.deviceModel == deviceId)
                return true;
        }

        return false;
    }

    public void Optimize()
    {
        if (_sdPath == null || _sdPath.Length == 0)
        {
            UnityEngine.Debug.LogError("SD texture path must be set!", this.gameObject);
            return;
        }

        if (_hdPath == null || _hdPath.Length == 0)
        {
            UnityEngine.Debug.LogError("HD texture path must be set!", this.gameObject);
            return;
        }

        // IsCrap is tested first, so a device that passes both tests becomes Crap.
        if (IsCrap())
        {
            deviceType = DeviceType.Crap;
        }
        else if (IsLow())
        {
            deviceType = DeviceType.Low;
        }
        else
        {
            deviceType = DeviceType.High;
        }

        switch (deviceType)
        {
            case DeviceType.High:
                break;

            case DeviceType.Low:
                break;

            case DeviceType.Crap:
                // Get rid of anti-aliasing.
                QualitySettings.antiAliasing = 0;

                // Scale the screen down to a low resolution.
                int screenHeight = Math.Max(_minResolution, (int)(Screen.height * 0.75f));
                // Example: a 1080-high screen scales to 810, while a 600-high screen gives 450,
                // which is raised to _minResolution (480 by default). A screen already shorter
                // than 480 is therefore raised to 480.
                ScaleScreen(screenHeight);
                break;
        }

        // Debug info on device specs.
        UnityEngine.Debug.Log("[Optimizer] Device: '" + SystemInfo.deviceModel + "'");
        UnityEngine.Debug.Log("[Optimizer] GPU: " + SystemInfo.graphicsDeviceName);
        UnityEngine.Debug.Log("[Optimizer] Processors: " + SystemInfo.processorCount);
        UnityEngine.Debug.Log("[Optimizer] GPU Memory: " + SystemInfo.graphicsMemorySize);
        UnityEngine.Debug.Log("[Optimizer] System Memory: " + SystemInfo.systemMemorySize);
        UnityEngine.Debug.Log("[Optimizer] Max Texture Size: " + SystemInfo.maxTextureSize);
        UnityEngine.Debug.Log("[Optimizer] Device type: " + deviceType);
    }

    /// <summary>
    /// Maps an SD sprite path to the HD folder by substring replacement and then drops the
    /// extension, because Resources.Load takes paths without one. Example: with 'UI/SD/' and
    /// 'UI/HD/', 'UI/SD/icons/flag.png' becomes 'UI/HD/icons/flag'.
    /// </summary>
    public void ReplaceWithHD(Image image, string spritePath)
    {
        if (spritePath == null || spritePath.Length == 0)
        {
            UnityEngine.Debug.LogError("Path must not be null!", this.gameObject);
            return;
        }

        string replacementPath = spritePath.Replace(_sdPath, _hdPath);
        replacementPath = Path.GetDirectoryName(replacementPath) + "/" + Path.GetFileNameWithoutExtension(replacementPath);

        Sprite sprite = Resources.Load<Sprite>(replacementPath);
        if (sprite == null)
        {
            UnityEngine.Debug.LogError("Unable to get sprite at path '" + replacementPath + "'!", this.gameObject);
            return;
        }

        // Clears the old sprite before UnloadUnusedAssets so this image no longer holds the SD
        // texture, letting it be unloaded if nothing else uses it; the HD sprite is assigned
        // afterward.
        image.sprite = null;

        Resources.UnloadUnusedAssets();

        image.sprite = sprite;
    }
}
