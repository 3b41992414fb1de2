using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Boots the game as the host does (a fresh phone: new data folder, the app's statics as at launch) with the
/// OGServer stand-in on a free loopback port, and drives it with the host's commands.</summary>
public static class Play
{
    static OGServer.Server server;
    /// <summary>
    /// Each static field is paired with a function that gives its launch value. The list is filled
    /// once and replayed before every boot.
    /// </summary>
    static readonly List<(FieldInfo field, Func<object> initial)> statics = new List<(FieldInfo, Func<object>)>();

    public static OGServer.Server Server => server;
    public static string DataPath { get; private set; }
    public static GameDb Db => TechMgr.Datastore.GameDb;
    public static StageParameters Stage => OGTuner.stageParam[Db.nowStageOrder];

    /// <summary>Boots to the first stage, ready to throw. A test that needs the app's first-launch state changes
    /// nothing before; one that needs saved data passes a data folder that already holds it.</summary>
    public static void Boot(string dataPath = null, bool toGame = true)
    {
        // The server, the statics snapshot and the log hook are set up once per test run and
        // shared by every later boot.
        if (server == null)
        {
            // Port 0 asks for a free port, which is read back through Port. The store folder is
            // new for each run.
            server = new OGServer.Server(0, null, Path.Combine(Path.GetTempPath(), "og-test-store-" + Guid.NewGuid().ToString("N")));
            server.Start();
            // Set before the first boot so the game finds the server's port.
            Environment.SetEnvironmentVariable("OG_SERVER_PORT", server.Port.ToString());
            // Taken before HostCommands.Boot has ever run, so the statics still hold their launch
            // values.
            Snapshot();
            Application.logMessageReceived += OnLog;
        }
        // A boot on an existing data folder continues the same phone, so its earlier log lines are
        // kept.
        if (dataPath == null) lock (log) log.Clear();
        // Statics are reset before the boot so nothing from the previous test's launch leaks in.
        ResetStatics();
        DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "knife-test-" + Guid.NewGuid().ToString("N"));
        HostCommands.Boot(DataPath);
        // With toGame false the boot returns before the title screen, which lets BootToTitle edit
        // the saved data first.
        if (toGame) Until(() => GameScene.model != null && GameStatus.stayInScene == StayInScene.Game && GameStatus.canShot, 1200);
    }

    public static void Do(params string[] lines)
    {
        foreach (var line in lines) HostCommands.Run(line);
    }

    /// <summary>Runs frames until the condition holds; fails after <paramref name="max"/> frames.</summary>
    public static void Until(Func<bool> condition, int max = 600)
    {
        for (int i = 0; i < max; i++)
        {
            if (condition()) return;
            EngineLoop.Frame();
        }
        // The condition is checked once more after the last frame, so a condition met on frame max
        // still passes.
        Assert.True(condition(), "condition not reached in " + max + " frames");
    }

    public static void Until(StayInScene scene, int max = 600) => Until(() => GameStatus.stayInScene == scene, max);

    /// <summary>Stage play shown, nothing over it: a tap throws.</summary>
    public static bool Ready() => GameStatus.stayInScene == StayInScene.Game && GameStatus.canShot && !GameStatus.isHomeShowing && !GameStatus.isPause;

    /// <summary>The launch of a phone whose saved progress is at <paramref name="stage"/> (0-based) with <paramref name="coins"/>
    /// (and what <paramref name="setup"/> adds) up to the title screen.</summary>
    public static void BootToTitle(int stage = 0, int coins = 0, Action<GameDb> setup = null)
    {
        Boot(toGame: false);
        // Written before the title screen so the launch sees this progress as saved.
        Db.highestStageOrderStay = Db.nowStageOrder = stage;
        Db.coinHoldCount = coins;
        setup?.Invoke(Db);
        Until(StayInScene.Home, 900);
    }

    /// <summary><see cref="BootToTitle"/>, then the player's release on the title screen that starts play.</summary>
    public static void StartPlay(int stage = 0, int coins = 0, Action<GameDb> setup = null)
    {
        BootToTitle(stage, coins, setup);
        Do("send HomeScene OnPointerUp");
        Until(Ready);
    }

    /// <summary>The knife in flight, as the physics engine names it.</summary>
    public static string Thrown => GameScene.model.lastUsedKnife.name;

    /// <summary>A tap and the knife's flight.</summary>
    public static void Throw() => Do("send GameScene TapScreen", "frames 10");

    /// <summary>A throw and the physics report of the knife entering the fruit.</summary>
    public static void ThrowIntoFruit()
    {
        Throw();
        Do("trigger \"" + Thrown + "\" Target");
    }

    /// <summary>Every knife left thrown into the fruit; returns the throws.</summary>
    public static int ThrowAllIntoFruit()
    {
        int hits = 0;
        // Returns 0 when no knives are left to throw.
        for (; GameStatus.nowKnifeLeft > 0; hits++) ThrowIntoFruit();
        return hits;
    }

    /// <summary>A knife stuck in the fruit, then the next one thrown into it.</summary>
    public static void HitAStuckKnife()
    {
        ThrowIntoFruit();
        Throw();
        // The second knife is reported hitting the stuck knife's collider, which fails the stage.
        Do("trigger \"" + Thrown + "\" \"GameScene/[rotate]/rotate/Player Static\"");
    }

    /// <summary>The stage failed <paramref name="times"/> times, each by a knife hitting a stuck one, and retried by a tap.</summary>
    public static void FailAndRetry(int times)
    {
        for (int i = 0; i < times; i++)
        {
            HitAStuckKnife();
            Until(StayInScene.Fail);
            Do("send GameScene TapScreen");
            Until(Ready, 900);
        }
    }

    /// <summary>Every knife of the stage thrown into the fruit once it is ready; returns the throws. Waits for the next
    /// stage, ready to throw unless a card or panel is to show over it (<paramref name="ready"/> false).</summary>
    public static int ClearStage(bool ready = true)
    {
        Until(Ready);
        // The target order is taken before throwing, since the clear advances nowStageOrder.
        int next = Db.nowStageOrder + 1, hits = ThrowAllIntoFruit();
        // With ready false only the stage change is waited for, leaving any card or panel showing.
        Until(() => Db.nowStageOrder == next && (!ready || Ready()), 1200);
        return hits;
    }

    /// <summary>The knob gesture that opens the backdoor panel, then a plug-in's title to unfold its buttons.</summary>
    public static void OpenBackdoor(string title) =>
        Do("pointer 0 0", "send OGBackdoorKnob OnKnobPointerDown", "pointer 1600 0", "send OGBackdoorKnob OnKnobDrag", "send \"" + title + "\" OnTitleClick");

    public static void Press(string button) => Do("send \"" + button + "\" Press", "frames 3");

    public static string AlertTitle => Alert.instance.panel.activeSelf ? Alert.instance.titleText.text : null;

    public static string PrefsFile => Path.Combine(DataPath, "PlayerPrefs.json");

    /// <summary>A model as the phone keeps it on disk once the OS sends the app to the background.</summary>
    public static JObject Saved(string model = "GameDb")
    {
        // The pause is what writes the prefs file.
        Do("pause");
        // The file holds each model as a JSON string inside one JSON object, hence the second
        // parse.
        return JObject.Parse((string)JObject.Parse(File.ReadAllText(PrefsFile))[model]);
    }

    /// <summary>A model as the game itself last saved it (no pause).</summary>
    public static JObject Prefs(string model = "GameDb") => JObject.Parse(PlayerPrefs.GetString(model));

    static readonly List<string> log = new List<string>();

    /// <summary>The lines the app logged since the fresh phone booted.</summary>
    public static string[] Log { get { lock (log) return log.ToArray(); } }

    public static bool Logged(string text) => Log.Any(l => l.Contains(text));

    static void OnLog(string line, string stack, LogType type) { lock (log) log.Add(line); }

    // The app's statics as a fresh launch has them: each test boots a new "process".
    static void Snapshot()
    {
        foreach (var asm in new[] { typeof(GameScene).Assembly })
            foreach (var type in asm.GetTypes().Where(t => !t.IsGenericTypeDefinition))
                foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    // Constants and readonly fields are left as they are.
                    if (f.IsLiteral || f.IsInitOnly) continue;
                    object value = f.GetValue(null);
                    // Nulls, strings and value types are kept as captured, since they cannot be
                    // changed in place.
                    if (value == null || value is string || f.FieldType.IsValueType) { statics.Add((f, () => value)); continue; }
                    // Unity objects and delegates belong to the launch that made them, and a fresh
                    // launch starts with none.
                    if (value is UnityEngine.Object || value is Delegate) { statics.Add((f, () => null)); continue; }
                    if (value is YieldInstruction) { statics.Add((f, () => value)); continue; } // e.g. WaitFor.s1: shared, never changed
                    // Other objects are rebuilt from JSON on every reset, so one test's changes
                    // never reach the next. Their type must round-trip through Json.NET.
                    string json = Newtonsoft.Json.JsonConvert.SerializeObject(value);
                    var t = value.GetType();
                    statics.Add((f, () => Newtonsoft.Json.JsonConvert.DeserializeObject(json, t)));
                }
    }

    static void ResetStatics()
    {
        foreach (var (field, initial) in statics) field.SetValue(null, initial());
        // Purchases marked paid in one test must not carry over to the next.
        UnityEngine.Purchasing.Store.Clear();
    }
}
