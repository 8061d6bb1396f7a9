/*
 * Exercises the game's components inside the test engine: UI sounds, animator state sounds and
 * listeners, button highlight removal, screen capture, device tiering and texture swaps, prefab
 * spawners, activation on awake and localized labels. Each test spawns a prefab from the test
 * resources through GameTest.Spawn or builds objects by hand. It then drives them by calling event
 * handlers or advancing frames, and checks which sounds started, what was logged or how the
 * hierarchy looks. Several helpers keep a new object inactive while its fields are set, so the
 * component's Awake runs only once it is configured.
 */
using System;
using System.Linq;
using Filament.Localization;
using Filament.Util;
using UnityEngine;
using UnityEngine.UI;
using Utils;
using Xunit;

public class ComponentTests : GameTest
{
    /// <summary>
    /// Searches the whole subtree below root by name, then takes the component from the match; the
    /// tests use it for children nested under a spawned prefab.
    /// </summary>
    private static T Find<T>(GameObject root, string name) where T : Component
    {
        return Util.FindChildRecursively(root.transform, name).GetComponent<T>();
    }

    /// <summary>
    /// The private _mode field is written by reflection before AddSounds runs, so the listeners are
    /// attached for the chosen mode; the tests depend on this order to decide which buttons get
    /// sounds.
    /// </summary>
    private static UISounds Sounds(GameObject panel, UISounds.Mode mode)
    {
        UISounds sounds = panel.GetComponent<UISounds>();
        SetField(sounds, "_mode", mode);
        sounds.AddSounds();
        return sounds;
    }

    [Fact]
    public void UISoundsPlayClickDisabledAndHoverSounds()
    {
        GameObject panel = Spawn("Buttons");
        Sounds(panel, UISounds.Mode.Both);
        Button child = Find<Button>(panel, "Child");
        // In Both mode the child and the panel's own button play the same click sound, and the
        // child's PointerListeners handles hover enter and exit.
        Assert.Equal(new[] { "toggle_deficit" }, Played(() => child.OnPointerClick(null)));
        Assert.Equal(new[] { "toggle_deficit" }, Played(() => panel.GetComponent<Button>().OnPointerClick(null)));
        Assert.Equal(new[] { "toggle_youth" }, Played(() => child.GetComponent<PointerListeners>().OnPointerEnter(null)));
        Assert.Equal(new[] { "toggle_security" }, Played(() => child.GetComponent<PointerListeners>().OnPointerExit(null)));
        // Once the button is not interactable a click plays a separate sound and hover plays
        // nothing; once its object is inactive even the click is silent.
        child.interactable = false;
        Assert.Equal(new[] { "toggle_education" }, Played(() => child.onClick.Invoke()));
        Assert.Empty(Played(() => child.GetComponent<PointerListeners>().OnPointerEnter(null)));
        child.gameObject.SetActive(false);
        Assert.Empty(Played(() => child.onClick.Invoke()));
    }

    [Fact]
    public void UISoundsModesChooseSelfOrChildren()
    {
        GameObject panel = Spawn("Buttons");
        Sounds(panel, UISounds.Mode.Self);
        // Self mode gives a sound only to the panel's own button, and Children mode only to the
        // buttons beneath it.
        Assert.Empty(Played(() => Find<Button>(panel, "Child").OnPointerClick(null)));
        Assert.Single(Played(() => panel.GetComponent<Button>().OnPointerClick(null)));

        GameObject other = Spawn("Buttons");
        Sounds(other, UISounds.Mode.Children);
        Assert.Empty(Played(() => other.GetComponent<Button>().OnPointerClick(null)));
        Assert.Single(Played(() => Find<Button>(other, "Child").OnPointerClick(null)));
    }

    [Fact]
    public void UISoundsToggleOffSoundOnlyWhenGroupIsAllOff()
    {
        GameObject panel = Spawn("Buttons");
        Sounds(panel, UISounds.Mode.Both);
        Toggle a = Find<Toggle>(panel, "A"), b = Find<Toggle>(panel, "B");
        // The first click on each toggle plays the on sound; the second click on B leaves both
        // toggles of the group off, and only then is the off sound expected.
        Assert.Equal(new[] { "toggle_energy" }, Played(() => a.OnPointerClick(null)));
        Assert.Equal(new[] { "toggle_energy" }, Played(() => b.OnPointerClick(null)));
        Assert.False(a.isOn);
        Assert.Equal(new[] { "toggle_health" }, Played(() => b.OnPointerClick(null)));
        // Hovering a toggle is expected to play a different clip from the buttons' hover sound.
        Assert.Equal(new[] { "music_title" }, Played(() => a.GetComponent<PointerListeners>().OnPointerEnter(null)));
    }

    [Fact]
    public void AnimatorStatePlaysItsSounds()
    {
        Animator animator = Spawn("Animated").GetComponent<Animator>();
        // The clip name on the first PlayLawSound behaviour is overridden, and the overridden name
        // is expected second when the Sign state starts.
        animator.GetBehaviours<PlayLawSound>()[0].soundName = "toggle_health";
        Assert.Equal(new[] { "toggle_energy", "toggle_health" }, Played(() => animator.Play("Sign")));
    }

    [Fact]
    public void StateListenerRaisesEndOncePerVisit()
    {
        Animator animator = Spawn("Animated").GetComponent<Animator>();
        animator.GetBehaviours<PlayLawSound>()[0].soundName = "toggle_health";
        // Find returns null for a state name the animator lacks, and each animator instance gets
        // its own listener.
        Assert.Null(StateListener.Find(animator, "fly"));
        StateListener run = StateListener.Find(animator, "run");
        Assert.NotSame(run, StateListener.Find(Spawn("Animated").GetComponent<Animator>(), "run"));
        string log = "";
        run.onStateEnter = l => log += "enter ";
        run.onStateEnd = l => log += "end ";
        run.onStateExit = l => log += "exit ";
        int updates = 0;
        run.onStateUpdate = l => updates++;
        // At the default 1/60 s per frame, the first 150-frame visit raises end once; replaying
        // Run exits and re-enters, the 30-frame second visit raises no end, and Idle brings the
        // final exit and enter. Update fires once per frame spent in the state: 150 + 30 = 180.
        animator.Play("Run");
        Frames(150);
        animator.Play("Run");
        Frames(30);
        animator.Play("Idle");
        Assert.Equal("enter end exit enter exit enter ", log);
        Assert.Equal(180, updates);
    }

    [Fact]
    public void RemoveButtonHighlightClearsOnlyHighlight()
    {
        Button button = Spawn("Highlight").GetComponent<Button>();
        // The spawned button's highlighted sprite is expected to be cleared while its pressed
        // sprite stays.
        Assert.Null(button.spriteState.highlightedSprite);
        Assert.NotNull(button.spriteState.pressedSprite);
    }

    [Fact]
    public void SnapthoughtSendsJpegOfScreenWhenPageAsks()
    {
        Screen.SetResolution(64, 32, false);
        GameObject page = new GameObject("Snap");
        page.AddComponent<Snapthought>();
        // One frame after being added, the component announces itself to the page through an
        // ExternalCall log line.
        Frames(1);
        Assert.Contains("Log: ExternalCall captureReady()", logs);
        // The page's request arrives as a CaptureImage message, and the image is sent on the next
        // frame.
        page.SendMessage("CaptureImage");
        Frames(1);
        string call = logs.Single(l => l.StartsWith("Log: ExternalCall sendImage("));
        // The prefix "Log: ExternalCall sendImage(" is 28 characters, so the base64 argument
        // starts at 28, and its length drops those 28 plus the closing parenthesis, 29 in all.
        byte[] jpg = Convert.FromBase64String(call.Substring(28, call.Length - 29));
        // A JPEG stream starts with the FF D8 marker and ends with FF D9, so this checks that a
        // whole image was encoded.
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, jpg.Take(2));
        Assert.Equal(new byte[] { 0xFF, 0xD9 }, jpg.Skip(jpg.Length - 2));
    }

    /// <summary>
    /// Sets the reported memory sizes and model, spawns the Textures prefab and reruns tiering on
    /// the shared Optimizer instance, which the tests then read back.
    /// </summary>
    private Optimizer Optimize(int memory, int gpuMemory, string model)
    {
        SystemInfo.systemMemorySize = memory;
        SystemInfo.graphicsMemorySize = gpuMemory;
        SystemInfo.deviceModel = model;
        GameObject textures = Spawn("Textures");
        textures.SetActive(true);
        Optimizer.instance.Optimize();
        return Optimizer.instance;
    }

    [Fact]
    public void OptimizerSortsDevicesIntoTiers()
    {
        // Anti-aliasing is set first so the test can see which tier clears it: the Low tier keeps
        // 2, and the Crap tier turns it to 0.
        QualitySettings.antiAliasing = 2;
        // Low system memory or the "Old phone" model drops a device to Low, while "Older phone" or
        // 384 MB of memory drops it to Crap. Crap also shrinks the screen, here 1280×720 to
        // 960×540, and 800×600 to 640×480 after the resolution is reset.
        Assert.Equal(Optimizer.DeviceType.High, Optimize(4096, 1024, "New phone").deviceType);
        Assert.Equal(Optimizer.DeviceType.Low, Optimize(512, 1024, "New phone").deviceType);
        Assert.Equal(Optimizer.DeviceType.Low, Optimize(4096, 1024, "Old phone").deviceType);
        Assert.Equal(2, QualitySettings.antiAliasing);
        Assert.Equal(Optimizer.DeviceType.Crap, Optimize(4096, 1024, "Older phone").deviceType);
        Assert.Equal(0, QualitySettings.antiAliasing);
        Assert.Equal((960, 540), (Screen.width, Screen.height));
        Screen.SetResolution(800, 600, false);
        Assert.Equal(Optimizer.DeviceType.Crap, Optimize(384, 1024, "New phone").deviceType);
        Assert.Equal((640, 480), (Screen.width, Screen.height));
    }

    [Fact]
    public void OptimizerWithoutTexturePathsLogsError()
    {
        // A bare Optimizer has no texture paths, so Optimize logs an error and falls back to the
        // lowest tier.
        Optimizer optimizer = new GameObject("o").AddComponent<Optimizer>();
        optimizer.Optimize();
        Assert.Contains("Error: SD texture path must be set!", logs);
        Assert.Equal(Optimizer.DeviceType.Crap, optimizer.deviceType);
    }

    [Fact]
    public void TextureSwitcherGivesHdSpriteOnHighDevices()
    {
        // On a High device the Icon image under the Textures prefab gets its HD sprite after a
        // frame, and the invalid-path error is expected too. On a Low device the same image keeps
        // no sprite.
        Optimize(4096, 1024, "New phone");
        Frames(1);
        GameObject textures = Find<Image>(Optimizer.instance.gameObject, "Icon").transform.parent.gameObject;
        Assert.Equal("icon", Find<Image>(textures, "Icon").sprite.name);
        Assert.Contains("Error: Invalid sprite path! Did you update the sprite path?", logs);

        Optimize(512, 1024, "New phone");
        Frames(1);
        Assert.Null(Find<Image>(Optimizer.instance.gameObject, "Icon").sprite);
    }

    [Fact]
    public void TextureManagerChoosesByMemoryAndSwaps()
    {
        // With GPU memory held at 1024, 768 MB of system memory gives SD and 1024 MB gives HD.
        Assert.False(Optimize(768, 1024, "x").GetComponent<TextureManager>().isHD);
        TextureManager manager = Optimize(1024, 1024, "x").GetComponent<TextureManager>();
        Assert.True(manager.isHD);
        Image image = new GameObject("i").AddComponent<Image>();
        // The SD path is turned into the HD one, as the error below shows: UI/SD/none.png is
        // looked up as UI/HD/none, with the folder swapped and the extension dropped. When no
        // sprite is found, the image keeps the sprite it had.
        manager.ReplaceWithHD(image, "UI/SD/icon.png");
        Assert.Equal("icon", image.sprite.name);
        manager.ReplaceWithHD(image, "UI/SD/none.png");
        Assert.Contains("Error: Unable to get sprite at path 'UI/HD/none'!", logs);
        Assert.Equal("icon", image.sprite.name);
    }

    private static PrefabSpawner Spawner(PrefabSpawner.Mode mode, GameObject parent = null)
    {
        // The object starts inactive so that mode, prefab and delay are set before the spawner's
        // Awake runs on activation; otherwise Awake would run before they are assigned.
        GameObject go = new GameObject("Spawner");
        go.SetActive(false);
        // An optional parent lets the replace test see where the spawned copy ends up.
        if (parent != null)
            go.transform.SetParent(parent.transform);
        PrefabSpawner spawner = go.AddComponent<PrefabSpawner>();
        spawner.mode = mode;
        // This load finds the test prefab only after GameTest.Spawn has pointed Resources.root at
        // TestResources, which each spawner test does first.
        spawner.prefab = Resources.Load<GameObject>("Spawned");
        spawner.delay = 0.5f;
        go.SetActive(true);
        return spawner;
    }

    [Fact]
    public void PrefabSpawnerSpawnsOnceInEachMode()
    {
        Spawn("Spawned");
        PrefabSpawner awake = Spawner(PrefabSpawner.Mode.Awake), start = Spawner(PrefabSpawner.Mode.Start);
        PrefabSpawner delayed = Spawner(PrefabSpawner.Mode.Delayed), manual = Spawner(PrefabSpawner.Mode.Manual);
        Transform[] spawners = { awake.transform, start.transform, delayed.transform, manual.transform };
        // Awake mode spawns during activation and Start mode after the first frame. Delayed mode
        // spawns once the 0.5 s delay passes: 20 frames are 0.33 s and 40 frames 0.67 s. Manual
        // mode waits for Spawn.
        Assert.Equal(new[] { 1, 0, 0, 0 }, spawners.Select(t => t.childCount));
        Frames(20);
        Assert.Equal(new[] { 1, 1, 0, 0 }, spawners.Select(t => t.childCount));
        Frames(20);
        Assert.Equal(new[] { 1, 1, 1, 0 }, spawners.Select(t => t.childCount));
        // prefabName renames the manual spawn, while the others keep Unity's "(Clone)" suffix; the
        // Delayed spawner is expected to remove its own component after spawning.
        manual.prefabName = "Named";
        manual.Spawn();
        Frames(60);
        Assert.Equal(new[] { 1, 1, 1, 1 }, spawners.Select(t => t.childCount));
        Assert.Equal("Named", spawners[3].GetChild(0).name);
        Assert.Equal("Spawned(Clone)", spawners[0].GetChild(0).name);
        Assert.Null(spawners[2].GetComponent<PrefabSpawner>());
    }

    [Fact]
    public void PrefabSpawnerReplacesItself()
    {
        Spawn("Spawned");
        GameObject parent = new GameObject("Parent");
        PrefabSpawner spawner = Spawner(PrefabSpawner.Mode.Manual, parent);
        spawner.replace = true;
        spawner.disableOnSpawn = true;
        // With replace set, spawning puts the copy under the spawner's parent and destroys the
        // spawner, which Unity's overloaded == then reports as null; disableOnSpawn deactivates
        // the copy but not the loaded prefab asset.
        spawner.Spawn();
        Assert.True(spawner == null);
        Assert.Equal(1, parent.transform.childCount);
        Assert.Equal("Spawned(Clone)", parent.transform.GetChild(0).name);
        Assert.False(parent.transform.GetChild(0).gameObject.activeSelf);
        Assert.True(Resources.Load<GameObject>("Spawned").activeSelf);
    }

    [Fact]
    public void PrefabListSpawnerSpawnsEachPrefabOnce()
    {
        GameObject prefab = Spawn("Spawned");
        GameObject go = new GameObject("List");
        go.SetActive(false);
        PrefabListSpawner spawner = go.AddComponent<PrefabListSpawner>();
        // A 0.1 s delay is six frames at 1/60 s, so 30 frames cover both spawns; listing the same
        // prefab twice still gives two children.
        spawner.mode = PrefabListSpawner.Mode.Delayed;
        spawner.delay = 0.1f;
        spawner.disableOnSpawn = true;
        spawner.prefabs = new[] { Resources.Load<GameObject>("Spawned"), Resources.Load<GameObject>("Spawned") };
        go.SetActive(true);
        Frames(30);
        Assert.Equal(2, go.transform.childCount);
        // List spawns keep the prefab's name without "(Clone)" and are deactivated by
        // disableOnSpawn, and the spawner removes itself afterwards.
        Assert.Equal("Spawned", go.transform.GetChild(1).name);
        Assert.False(go.transform.GetChild(1).gameObject.activeSelf);
        Assert.Null(go.GetComponent<PrefabListSpawner>());
    }

    [Fact]
    public void ActivateOnAwakeSetsItsTargetsAndSkipsOwnedSubtrees()
    {
        GameObject root = Spawn("Activate");
        // Reads each named object's own activeSelf flag rather than activeInHierarchy, so a child
        // under an inactive parent still shows its own setting.
        Func<string, bool> active = name => Util.FindChildRecursively(root.transform, name).gameObject.activeSelf;
        // O1 only turns on once Off is activated, so that part of the tree is set when it first
        // wakes, not when the root spawns.
        Assert.False(active("Both"));
        Assert.False(active("B"));
        Assert.True(active("C"));
        Assert.False(active("Self"));
        Assert.True(active("S1"));
        Assert.True(active("Children"));
        Assert.False(active("K1"));
        Assert.False(active("K1a"));
        Assert.True(active("K2"));
        Assert.False(active("O1"));
        Util.FindChildRecursively(root.transform, "Off").gameObject.SetActive(true);
        Assert.True(active("O1"));
    }

    [Fact]
    public void LocalizationTextShowsKeyTextOrMissingText()
    {
        LocalizationManager manager = new GameObject("l").AddComponent<LocalizationManager>();
        // The labels are checked after one frame: a known key shows the manager's string, and an
        // unknown key shows the fixed missing-key text.
        manager.LoadFile(Resources.Load<TextAsset>("Languages/English"));
        Text known = Label("Aide_Mail"), unknown = Label("Nope");
        Frames(1);
        Assert.Equal(manager.GetString("Aide_Mail"), known.text);
        Assert.Equal("Missing localization key!", unknown.text);
    }

    private static Text Label(string key)
    {
        // Kept inactive while the key is assigned so the LocalizationText has it when it wakes;
        // the Text read back comes on the same object along with LocalizationText.
        GameObject go = new GameObject(key);
        go.SetActive(false);
        go.AddComponent<LocalizationText>().key = new LocalizationKey(key);
        go.SetActive(true);
        return go.GetComponent<Text>();
    }
}
