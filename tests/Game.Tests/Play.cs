using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Boots the game as the host does (a fresh phone: new data folder, the app's statics as at launch) with the
/// OGServer stand-in on a free loopback port, and drives it with the host's commands.</summary>
public static class Play
{
    static OGServer.Server server;
    static readonly List<(FieldInfo field, Func<object> initial)> statics = new List<(FieldInfo, Func<object>)>();

    public static OGServer.Server Server => server;
    public static string DataPath { get; private set; }
    public static GameDb Db => TechMgr.Datastore.GameDb;
    public static StageParameters Stage => OGTuner.stageParam[Db.nowStageOrder];

    /// <summary>Boots to the first stage, ready to throw. A test that needs the app's first-launch state changes
    /// nothing before; one that needs saved data passes a data folder that already holds it.</summary>
    public static void Boot(string dataPath = null, bool toGame = true)
    {
        if (server == null)
        {
            server = new OGServer.Server(0, null, Path.Combine(Path.GetTempPath(), "og-test-store-" + Guid.NewGuid().ToString("N")));
            server.Start();
            Environment.SetEnvironmentVariable("OG_SERVER_PORT", server.Port.ToString());
            Snapshot();
        }
        ResetStatics();
        DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "knife-test-" + Guid.NewGuid().ToString("N"));
        HostCommands.Boot(DataPath);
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
        Assert.True(condition(), "condition not reached in " + max + " frames");
    }

    // The app's statics as a fresh launch has them: each test boots a new "process".
    static void Snapshot()
    {
        foreach (var asm in new[] { typeof(GameScene).Assembly })
            foreach (var type in asm.GetTypes().Where(t => !t.IsGenericTypeDefinition))
                foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsLiteral || f.IsInitOnly) continue;
                    object value = f.GetValue(null);
                    if (value == null || value is string || f.FieldType.IsValueType) { statics.Add((f, () => value)); continue; }
                    if (value is UnityEngine.Object || value is Delegate) { statics.Add((f, () => null)); continue; }
                    if (value is YieldInstruction) { statics.Add((f, () => value)); continue; } // e.g. WaitFor.s1: shared, never changed
                    string json = Newtonsoft.Json.JsonConvert.SerializeObject(value);
                    var t = value.GetType();
                    statics.Add((f, () => Newtonsoft.Json.JsonConvert.DeserializeObject(json, t)));
                }
    }

    static void ResetStatics()
    {
        foreach (var (field, initial) in statics) field.SetValue(null, initial());
        UnityEngine.Purchasing.Store.Clear();
    }
}
