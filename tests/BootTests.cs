/*
 * Tests for the boot sequence: no server at all, a server with nobody signed in, a signed-in user
 * who continues or logs out, a missing web config, and the periodic analytics keep-alive. They
 * instantiate the Boot prefab, step frames and read the log or the mock server's state.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class BootTests : GameTest
{
    [Fact]
    public void ServerDownOpensTitleMenuWithMusic()
    {
        Boot();
        Assert.True(Shown<TitleMenuView>());
        Assert.False(Shown<LoadingView>());
        Assert.False(WebManager.instance.isConnected);
        Assert.Equal("music_title", Filament.Audio.SoundManager.music.GetComponent<AudioSource>().clip.name);
    }

    [Fact]
    public void NobodySignedInShowsLoginAndGuestGoesToTitle()
    {
        StartServer(null);
        Boot();
        Assert.True(Shown<LoginView>());
        Click("PLAY AS GUEST");
        Assert.True(Shown<TitleMenuView>());
    }

    [Fact]
    public void SignedInUserContinuesAndRegistersStats()
    {
        StartServer("alice");
        Boot();
        // A signed-in user is greeted with a prompt to continue as that user.
        Assert.Contains("alice is already logged in. Continue as alice?", Texts<GenericMessageView>());
        Click("CONTINUE");
        RunUntil(() => Shown<TitleMenuView>());
        Assert.True(server.statsRegistered);
        Assert.False(Shown<GenericMessageView>());
    }

    [Fact]
    public void SignedInUserLogsOutToLogin()
    {
        StartServer("alice");
        Boot();
        Click("LOGOUT");
        RunUntil(() => Shown<LoginView>());
        Assert.Null(server.siteUser);
        Assert.False(WebManager.instance.isLoggedIn);
    }

    [Fact]
    public void MissingWebConfigLogsAndStaysLoading()
    {
        string root = Directory.CreateTempSubdirectory().FullName;
        // Copies every resource except WebConfig.json into a temp folder and points Resources.root
        // there, so Boot runs without its config.
        foreach (string file in Directory.GetFiles(Resources.root, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith("WebConfig.json")))
        {
            string copy = Path.Combine(root, Path.GetRelativePath(Resources.root, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        Resources.root = root;
        UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Boot"));
        RunUntil(() => logs.Contains("Error: Failed to load config!"));
        // The extra 30 frames show that boot stays on the loading screen and does not move on.
        Frames(30);
        Assert.True(Shown<LoadingView>());
        Assert.False(Shown<TitleMenuView>());
    }

    [Fact]
    public void KeepAliveIsSentAtStartAndAfterInterval()
    {
        const string HIT = "Log: GoogleAnalytics event: category=KeepAlive action=KeepAlive";
        UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Boot"));
        Frames(2);
        // The first keep-alive fires within two frames of boot and counts exactly once.
        Assert.Single(logs, HIT);
        Frames(58, 1);
        // 58 more frames are still too early for the second hit, which arrives only after 2 frames
        // more.
        Assert.Single(logs, HIT);
        Frames(2, 1);
        Assert.Equal(2, logs.Count(l => l == HIT));
    }
}
