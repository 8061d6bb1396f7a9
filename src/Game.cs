/*
 * The game's root object: it holds the current GameSession, the analytics component, the music
 * names and the sound helpers, and starts turns. Awake creates the session, so components that
 * subscribe to the session's events in their own Awake must wake after this one.
 */
using System;
using UnityEngine;
using Filament.Audio;

public class Game : MonoBehaviour
{
    public static Game instance { get; private set; }

    /// <summary>
    /// The music tracks, preloaded at boot; the first plays on the title menu.
    /// </summary>
    public readonly string[] MUSIC_NAMES = new[] { "music_title", "music_gameplay" };

    [SerializeField]
    [Tooltip("Seconds between analytics keep-alive events.")]
    private float _googleKeepAliveInterval = 60;
    [SerializeField]
    private GoogleAnalyticsV4 _googleAnalytics;

    public float googleKeepAliveInterval
    {
        get { return _googleKeepAliveInterval; }
    }

    public GoogleAnalyticsV4 googleAnalytics
    {
        get { return _googleAnalytics; }
    }

    public GameSession session { get; set; }

    // Actions
    public Action onTurnStarted;

    /// <summary>
    /// Time.time when playtime was last added to the session.
    /// </summary>
    private float _lastPlaytimeUpdate;

    void Awake()
    {
        instance = this;
        session = new GameSession();
        _lastPlaytimeUpdate = Time.time;
    }

    /// <summary>
    /// Sets the session's turn and raises onTurnStarted.
    /// </summary>
    public void StartTurn(int turn)
    {
        session.currentTurn = turn;

        if (onTurnStarted != null)
        {
            onTurnStarted();
        }
    }

    /// <summary>
    /// Adds the time since the last call to the session's playtime.
    /// </summary>
    public void UpdatePlaytime()
    {
        session.playtime += Time.time - _lastPlaytimeUpdate;
        _lastPlaytimeUpdate = Time.time;
    }

    public SoundInterface PlaySFX(string name)
    {
        return SoundManager.Play(name);
    }

    /// <summary>
    /// Fades the music to the volume over the duration, in seconds.
    /// </summary>
    public void SetMusicVolume(float volume, float duration)
    {
        if (SoundManager.music != null)
        {
            SoundManager.music.Fade(volume, duration);
        }
    }
}
