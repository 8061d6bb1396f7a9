// Test helpers: each test starts from an empty scene, its own PlayerPrefs folder and no server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected const int PORT = 8642;
    protected readonly List<string> logs = new List<string>();
    protected StandInServer server;

    protected GameTest()
    {
        Engine.Reset();
        Application.logMessageReceived = (text, stack, type) => logs.Add(type + ": " + text);
        PlayerPrefs.folder = Directory.CreateTempSubdirectory().FullName;
        Resources.root = Path.Combine(AppContext.BaseDirectory, "Resources");
        SystemInfo.systemMemorySize = 4096;
        SystemInfo.graphicsMemorySize = 1024;
        SystemInfo.deviceModel = "Stand-in device";
        Screen.SetResolution(1280, 720, false);
    }

    /// <summary>Loads and instantiates a test prefab from tests/TestResources, with Game for the sounds.</summary>
    protected GameObject Spawn(string path)
    {
        if (Game.instance == null)
            new GameObject("Game").AddComponent<Game>();
        Filament.Audio.SoundManager.configuration.directory = "Sounds/";
        Resources.root = Path.Combine(AppContext.BaseDirectory, "TestResources");
        return UnityEngine.Object.Instantiate(Resources.Load<GameObject>(path));
    }

    /// <summary>The sounds that start playing during the action.</summary>
    protected static string[] Played(Action action)
    {
        var before = UnityEngine.Object.FindObjectsOfType<Filament.Audio.SoundInterface>();
        action();
        return UnityEngine.Object.FindObjectsOfType<Filament.Audio.SoundInterface>().Except(before).Select(s => s.GetComponent<AudioSource>().clip.name).ToArray();
    }

    protected static void SetField(object target, string name, object value)
    {
        target.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(target, value);
    }

    public void Dispose()
    {
        server?.Stop();
        Engine.Reset();
    }

    protected StandInServer StartServer(string user)
    {
        server = new StandInServer(PORT) { siteUser = user };
        server.Start();
        return server;
    }

    protected static void Frames(int count, float deltaTime = 1f / 60f)
    {
        for (int i = 0; i < count; i++)
            Engine.Frame(deltaTime);
    }

    /// <summary>Runs frames until the condition holds, with time for the web requests.</summary>
    protected static void RunUntil(Func<bool> condition)
    {
        for (int i = 0; i < 500 && !condition(); i++)
        {
            Engine.Frame();
            Thread.Sleep(2);
        }
        Assert.True(condition());
    }

    /// <summary>Instantiates the boot objects and runs the boot until a first screen shows.</summary>
    protected void Boot()
    {
        UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Boot"));
        // The loading view hides when the boot is over.
        RunUntil(() => ViewManager.instance.GetView<LoadingView>() != null && !Shown<LoadingView>());
    }

    protected static bool Shown<T>() where T : BaseView
    {
        T view = ViewManager.instance.GetView<T>();
        return view != null && view.gameObject.activeInHierarchy;
    }

    protected static void LoadViews(params Type[] types)
    {
        bool done = false;
        ViewManager.instance.LoadViews(() => done = true, "MidCanvas", types);
        RunUntil(() => done);
    }

    /// <summary>Clicks the visible button or toggle labelled so, as the player would.</summary>
    protected static void Click(string label)
    {
        Selectable target = Engine.roots.SelectMany(r => r.GetComponentsInChildren<Selectable>())
            .First(s => s.GetComponentsInChildren<Text>().Any(t => t.text == label));
        ((IPointerClickHandler)target).OnPointerClick(new PointerEventData(null));
    }

    protected static string[] Texts<T>() where T : BaseView
    {
        return ViewManager.instance.GetView<T>().GetComponentsInChildren<Text>().Select(t => t.text).ToArray();
    }

    protected static string[] Sounds()
    {
        return UnityEngine.Object.FindObjectsOfType<AudioSource>().Select(s => s.clip.name).ToArray();
    }
}
