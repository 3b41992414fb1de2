// The start of the game on the Unity stand-in: the scene table, the frame loop and the commands a phone, its OS and the physics engine would deliver (one a line on standard input).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>The build's scenes: which objects each scene holds and which components (by type name) each object has.
/// The components' serialized fields are filled by the stand-in's serializer (scene links, else blank placeholders).</summary>
public static class SceneTable
{
    public sealed class Entry
    {
        public string path, tag;
        public string[] components;
        public Dictionary<string, int> lists = new Dictionary<string, int>();
        public HashSet<string> inactive = new HashSet<string>();
        public Dictionary<string, string[]> prefabs = new Dictionary<string, string[]>();
        public Dictionary<string, string[]> parts = new Dictionary<string, string[]>();
        public Dictionary<string, string> places = new Dictionary<string, string>();
        public Entry(string path, params string[] components) { this.path = path; this.components = components; }
    }

    public static readonly List<(string name, Entry[] objects)> Scenes = new List<(string, Entry[])>
    {
        ("Splash", new[]
        {
            new Entry("OGRoot", "OGRoot"),
            // the home screen's prefab (shown again from the menu's Home button)
            new Entry("GameMgr", "GameMgr", "Audios", "Scenes") { prefabs = { ["HomeScenePrefab"] = new[] { "HomeScene" } } },
            new Entry("OGSplash", "OGSplashAnimationEvents", "SplashClip"),
            new Entry("Main Camera", "UnityEngine.Camera") { tag = "MainCamera" },
            new Entry("EventSystem", "UnityEngine.EventSystems.EventSystem"),
        }),
        ("Game", new[]
        {
            // the scene's sets of fruits, knives (3 colours each) and walls, as the store's item lists (GlobalParameters) count them,
            // the video reward's coins (videoRewardCoinObjCount) and the revive panel's nine masks the fruit is eaten through;
            // held inactive until the game shows them: the worm's free-coin dialog, the menu notice bubble, the attempt count, the share photo,
            // the credits, the revive panel, the "second chance" text, the boss reward and ribbon, the first-play tutorial hand, the store-button tutorial;
            // the coin prefab placed on the fruit holds the Coin script; each knife holds its near-miss collider "CloseColider"
            new Entry("GameScene", "GameScene", "GameView", "GameModel", "GameController", "MainGame")
            {
                lists = { ["targetSetList"] = 14, ["knifeSetList"] = 10, ["wallSetList"] = 15, ["coinList"] = 10, ["mask"] = 9 },
                inactive = { "wormDialogPanel.self", "menuGroup.dialog", "attemptGroup", "shareGroup.panel", "creditsPanel",
                             "revivePanel.self", "secondChanceObj", "bossRewardGroup", "bossRibbon.group", "tutorialGroup.self", "storeBtnLight", "storeBtnTutorialMask" },
                prefabs = { ["coinObj"] = new[] { "Coin" } },
                parts = { ["color/CloseColider"] = new[] { "CloseColiderScript", "UnityEngine.PolygonCollider2D" } },
            },
            // the fruit's collider (GameView.targetGroup.target)
            new Entry("Target", "Target"),
            // the store button and its badge sit in the first group, which the store keeps shown when it closes;
            // the badge, the store-tutorial notice and the worm's free-coin button show only when the game shows them
            new Entry("StoreCanvas", "StoreView", "StoreModel", "StoreController")
            {
                lists = { ["wallItemSetList"] = 15 },
                places = { ["enterBtn"] = "Panel/Enter Button", ["noticeObj"] = "Panel/Enter Button/noticeObj", ["noticeShadowObj"] = "Panel/Enter Button/noticeShadowObj",
                           ["noticeText"] = "Panel/Enter Button/noticeObj/noticeText", ["btnNotice"] = "Panel/Enter Button/btnNotice" },
                inactive = { "noticeObj", "noticeShadowObj", "btnNotice", "wormFreeCoinBtn" },
            },
            // the menu's close icon shows only while the menu is open
            new Entry("Menu", "Menu") { inactive = { "menuImg[1]" } },
            new Entry("StageIntro", "StageIntro"),
            new Entry("HomeScene", "HomeScene"),
            new Entry("IapManager", "IapManager"),
            new Entry("GiftMgr", "GiftMgr"),
            new Entry("Alert", "Alert"),
            new Entry("DevCanvas", "DevCanvas"),
            new Entry("Main Camera", "UnityEngine.Camera") { tag = "MainCamera" },
            new Entry("EventSystem", "UnityEngine.EventSystems.EventSystem"),
        }),
    };

    /// <summary>The prefabs under Resources that hold a script on their root (by name → component type names).</summary>
    public static readonly Dictionary<string, string[]> ResourcePrefabs = new Dictionary<string, string[]>
    {
        ["OGCrossSellAdPrefab"] = new[] { "OGCrossSellPrefabScript" },
    };

    static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

    /// <summary>A component type by full or short name over the game's and the engine's assemblies; null when it does not exist (yet).</summary>
    public static Type FindType(string name)
    {
        if (s_types.TryGetValue(name, out var found)) return found;
        try { Assembly.Load("Game"); } catch (Exception) { }
        var types = AppDomain.CurrentDomain.GetAssemblies()
            .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
            .Where(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition).ToList();
        found = types.FirstOrDefault(t => t.FullName == name) ?? types.FirstOrDefault(t => t.Name == name);
        return s_types[name] = found;
    }

    public static void Build(int index)
    {
        if (index < 0 || index >= Scenes.Count) { Debug.LogError("Scene " + index + " is not in the build."); return; }
        var objects = new List<SceneObject>();
        foreach (var e in Scenes[index].objects)
        {
            var types = new List<Type>();
            foreach (var n in e.components)
            {
                var t = FindType(n);
                if (t == null) Debug.LogWarning("Scene " + Scenes[index].name + ": no component type " + n + " for " + e.path);
                else types.Add(t);
            }
            objects.Add(new SceneObject(e.path, types.ToArray()) { tag = e.tag, lists = e.lists, inactive = e.inactive, prefabs = e.prefabs.ToDictionary(p => p.Key, p => p.Value.Select(FindType).Where(t => t != null).ToArray()), parts = e.parts.ToDictionary(p => p.Key, p => p.Value.Select(FindType).Where(t => t != null).ToArray()), places = e.places });
        }
        EngineLoop.BuildScene(objects);
    }
}

/// <summary>The splash animation clip (engine content): once the splash's animator is told to play it, its animation events
/// call the splash script's LoadScene(1), ActivateScene() and SetDisable() at their times in the clip, as Unity's animator does.</summary>
public class SplashClip : MonoBehaviour
{
    static readonly (float time, string method, string arg)[] Events =
    {
        (0.5f, "LoadScene", "1"), (1.5f, "ActivateScene", null), (2.0f, "SetDisable", null),
    };
    float playing = -1f;
    int next;

    void Update()
    {
        var splash = GetComponent<OGSplashAnimationEvents>();
        if (playing < 0f)
        {
            if (splash != null && splash.animator != null && splash.animator.GetInteger("animation") == 1) playing = 0f;
            return;
        }
        playing += Time.deltaTime;
        while (next < Events.Length && playing >= Events[next].time)
        {
            var e = Events[next++];
            if (e.arg == null) SendMessage(e.method); else SendMessage(e.method, int.Parse(e.arg));
        }
    }
}

/// <summary>The host's commands, as the program runs them (tests boot and drive the game through these).</summary>
public static class HostCommands
{
    public static void Boot(string dataPath)
    {
        EngineLoop.SetDataPath(dataPath);
        EngineLoop.Reset();
        EngineLoop.SceneBuilder = SceneTable.Build;
        EngineLoop.ResourcePrefabs = SceneTable.ResourcePrefabs.ToDictionary(p => p.Key, p => p.Value.Select(SceneTable.FindType).Where(t => t != null).ToArray());
        EngineLoop.LoadScene(0);
    }

    /// <summary>Runs one command line; false when the program ends.</summary>
    public static bool Run(string line)
    {
        if (EngineLoop.IsQuitting) return false;
        var words = Split(line ?? "");
        if (words.Count == 0 || words[0].StartsWith("#")) return true;
        string cmd = words[0].ToLowerInvariant();
        switch (cmd)
        {
            case "frames":
                int n = 1;
                if (words.Count > 1 && !int.TryParse(words[1], out n)) { Console.WriteLine("[Host] frames N"); return true; }
                EngineLoop.Frames(n);
                break;
            case "send":
                if (words.Count < 3) { Console.WriteLine("[Host] send <object> <Method> [arg]"); return true; }
                EngineLoop.SendMessageTo(EngineLoop.FindObject(words[1]) ?? Labelled(words[1]), words[1], words[2], words.Count > 3 ? Rest(line, 3) : null);
                break;
            case "trigger":
            case "collide":
                if (words.Count < 3) { Console.WriteLine("[Host] " + cmd + " <object> <object>"); return true; }
                var a = Find(words[1]); var b = Find(words[2]);
                if (a == null || b == null) return true;
                // two objects of one name (e.g. two stuck knives): the first one and the newest other one
                if (a == b) b = UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).LastOrDefault(g => g != a && g.name == a.name) ?? b;
                if (cmd == "trigger") EngineLoop.Trigger(a, b); else EngineLoop.Collide(a, b);
                break;
            case "key":
                if (words.Count < 2 || !Enum.TryParse<KeyCode>(words[1], true, out var key)) { Console.WriteLine("[Host] key <KeyCode>"); return true; }
                EngineLoop.PressKey(key);
                break;
            case "pointer":
                if (!Numbers(words, 1, out var px, out var py)) { Console.WriteLine("[Host] pointer <x> <y>"); return true; }
                EngineLoop.Pointer(px, py);
                break;
            case "drag":
                if (!Numbers(words, 2, out var dx, out var dy)) { Console.WriteLine("[Host] drag <object> <dx> <dy>"); return true; }
                var list = Find(words[1]);
                if (list != null) EngineLoop.Drag(list, dx, dy);
                break;
            case "pause": EngineLoop.Pause(true); break;
            case "resume": EngineLoop.Pause(false); break;
            case "type": EngineLoop.Type(words.Count > 1 ? Rest(line, 1) : ""); break;
            case "look":
                if (words.Count < 2) { Console.WriteLine("[Host] look <object>"); return true; }
                var go = Find(words[1]);
                if (go != null) Look(go);
                break;
            case "quit": EngineLoop.Quit(); return false;
            default: Console.WriteLine("[Host] unknown command: " + words[0]); break;
        }
        return !EngineLoop.IsQuitting;
    }

    /// <summary>The two numbers at <paramref name="at"/> and after it (screen pixels).</summary>
    static bool Numbers(List<string> words, int at, out float x, out float y)
    {
        y = 0f;
        return float.TryParse(words.ElementAtOrDefault(at), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out x)
            && float.TryParse(words.ElementAtOrDefault(at + 1), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out y);
    }

    static GameObject Find(string name)
    {
        var go = EngineLoop.FindObject(name);
        if (go == null) Console.WriteLine("[Host] no object named " + name);
        return go;
    }

    /// <summary>An object named by what it shows (a button or title by its label, as a player sees it): the shown one holding a Text that reads <paramref name="label"/>.</summary>
    static GameObject Labelled(string label)
    {
        var text = UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>().FirstOrDefault(t => t.text == label && t.gameObject.activeInHierarchy);
        return text != null ? text.gameObject : null;
    }

    /// <summary>The screen as far as the game's text shows it: the object's active state and the Text of it and its children.</summary>
    static void Look(GameObject go)
    {
        Console.WriteLine(go.name + ": " + (go.activeInHierarchy ? "active" : go.activeSelf ? "inactive (parent inactive)" : "inactive"));
        foreach (var text in go.GetComponentsInChildren<UnityEngine.UI.Text>(true))
        {
            var path = new List<string>();
            for (var t = text.transform; t != null && t != go.transform.parent; t = t.parent) path.Insert(0, t.name);
            Console.WriteLine("  " + string.Join("/", path) + (text.gameObject.activeInHierarchy ? "" : " (inactive)") + ": " + text.text);
        }
    }

    /// <summary>Words of a command line; "double quotes" keep spaces in a name.</summary>
    static List<string> Split(string line)
    {
        var words = new List<string>();
        var sb = new StringBuilder();
        bool quoted = false, any = false;
        foreach (char c in line.Trim())
        {
            if (c == '"') { quoted = !quoted; any = true; continue; }
            if (char.IsWhiteSpace(c) && !quoted) { if (any) words.Add(sb.ToString()); sb.Clear(); any = false; continue; }
            sb.Append(c); any = true;
        }
        if (any) words.Add(sb.ToString());
        return words;
    }

    /// <summary>The text after the first <paramref name="skip"/> words, as typed.</summary>
    static string Rest(string line, int skip)
    {
        int i = 0; line = line.TrimStart();
        for (int w = 0; w < skip; w++)
        {
            bool quoted = false;
            while (i < line.Length && (quoted || !char.IsWhiteSpace(line[i]))) { if (line[i] == '"') quoted = !quoted; i++; }
            while (i < line.Length && char.IsWhiteSpace(line[i])) i++;
        }
        var rest = line.Substring(i).TrimEnd();
        return rest.Length >= 2 && rest[0] == '"' && rest[rest.Length - 1] == '"' ? rest.Substring(1, rest.Length - 2) : rest;
    }
}

public static class Program
{
    public static int Main(string[] args)
    {
        string data = null;
        for (int i = 0; i < args.Length; i++)
            if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
        HostCommands.Boot(data);
        string line;
        while ((line = Console.In.ReadLine()) != null)
            if (!HostCommands.Run(line)) break;
        if (!EngineLoop.IsQuitting) EngineLoop.Quit();
        return 0;
    }
}
