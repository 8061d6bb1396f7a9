/*
 * Registers itself as the shared instance on Awake. Each time settings is read, it checks
 * Game.instance.session and returns the normal settings only when the difficulty is Normal, and
 * the hard settings otherwise.
 */
using UnityEngine;
using Utils;

public class SettingsManager : MonoBehaviour
{
    public static SettingsManager instance
    {
        get;
        private set;
    }

    [SerializeField]
    private Settings _normal;

    [SerializeField]
    private Settings _hard;

    public Settings settings
    {
        get
        {
            return Game.instance.session.difficulty == Session.Difficulty.Normal ? _normal : _hard;
        }
    }

    void Awake()
    {
        instance = this;
    }
}
