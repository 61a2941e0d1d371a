// Stand-in for the Unity player: the host's part and no more. It builds the app from assets/, starts the
// resource server stand-in, lays out what the scene holds, runs the frames on game time and reads typed
// commands (click, drag, key, wait, tree, quit).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public sealed class Player : IDisposable
{
    public string AssetsDir;
    public string PersistentDir = "persistent";
    public string ServerDir;
    public string ServerAssetsDir;
    public string Scene = "Game";
    public NetworkReachability Network = NetworkReachability.ReachableViaLocalAreaNetwork;
    public readonly List<string> Log = new List<string>();
    public Action<string> Print = Console.WriteLine;

    private string buildDir;
    private FileServer server;
    private string startDir;

    public string ServerUrl { get { return "127.0.0.1:" + server.Port; } }
    public string AppDir { get { return Path.Combine(buildDir, "app"); } }

    public static int Main(string[] args)
    {
        var player = new Player();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--persistent": player.PersistentDir = args[i + 1]; break;
                case "--server": player.ServerDir = args[i + 1]; break;
                case "--server-assets": player.ServerAssetsDir = args[i + 1]; break;
                case "--scene": player.Scene = args[i + 1]; break;
                case "--assets": player.AssetsDir = args[i + 1]; break;
                case "--network": player.Network = (NetworkReachability)Enum.Parse(typeof(NetworkReachability), args[i + 1], true); break;
                default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
            }
        }
        using (player)
        {
            player.Start();
            string line;
            while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
            {
                try
                {
                    Console.Write(player.Execute(line));
                }
                catch (FormatException e)
                {
                    Console.WriteLine(e.Message);
                }
                catch (ArgumentException e)
                {
                    Console.WriteLine(e.Message);
                }
            }
        }
        return 0;
    }

    /// <summary>Builds the app and the server folder, starts the server, lays out the scene and runs its first frame.</summary>
    public void Start()
    {
        ThreadPool.SetMinThreads(16, 16);
        AssetsDir = Path.GetFullPath(AssetsDir ?? FindAssets());
        buildDir = Path.Combine(Path.GetTempPath(), "pintu-player-" + Guid.NewGuid().ToString("N"));
        AppBuilder.BuildApp(AssetsDir, AppDir);
        string serve = ServerDir;
        if (serve == null)
        {
            serve = Path.Combine(buildDir, "server");
            AppBuilder.BuildServer(ServerAssetsDir ?? AssetsDir, serve);
        }
        server = new FileServer(serve);

        EngineHost.Reset();
        EngineHost.LogSink = line =>
        {
            Log.Add(line);
            Print?.Invoke(line);
        };
        Directory.CreateDirectory(PersistentDir);
        EngineHost.PersistentDataPath = Path.GetFullPath(PersistentDir);
        EngineHost.DataPath = AppDir;
        EngineHost.ResourcesPath = Path.Combine(AssetsDir, "Resources");
        EngineHost.Reachability = Network;
        LayOut();
        EngineHost.Frame();
    }

    public static string FindAssets()
    {
        foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
        {
            for (string dir = start; dir != null; dir = Path.GetDirectoryName(dir))
            {
                if (File.Exists(Path.Combine(dir, "PinTu.slnx")))
                {
                    return Path.Combine(dir, "assets");
                }
            }
        }
        return "assets";
    }

    /// <summary>What the scene holds: a 1280x720 Canvas at the centre of the screen and the scene's scripts.</summary>
    private void LayOut()
    {
        var canvas = new GameObject("Canvas");
        canvas.AddComponent<RectTransform>().sizeDelta = new Vector2(1280, 720);
        canvas.transform.position = new Vector3(640, 360, 0);
        switch (Scene)
        {
            case "Game":
                // The scene is built in code here instead of loaded from a scene file as a Unity
                // player does, so each script gets only the fields set on these lines and its own
                // defaults.
                new GameObject("GameStart").AddComponent<GameStart>().IP = ServerUrl;
                new GameObject("unityObj").AddComponent<PayManager>();
                break;
            case "Helloworld":
                new GameObject("Helloworld").AddComponent<Helloworld>();
                break;
            case "AsyncTest":
                new GameObject("AsyncTest").AddComponent<AsyncTest>();
                break;
            case "Test":
                var test = new GameObject("Test").AddComponent<Test>();
                test.txt = Child(canvas, "Text").AddComponent<Text>();
                test.img = Child(canvas, "Image").AddComponent<Image>();
                break;
            case "LoadFromFileExample":
                // LoadFromFile("AssetBundles/...") reads relative to where the player runs: the build folder
                AppBuilder.BuildAssetBundles(AssetsDir, Path.Combine(buildDir, "AssetBundles"));
                startDir = Directory.GetCurrentDirectory();
                Directory.SetCurrentDirectory(buildDir);
                new GameObject("LoadFromFileExample").AddComponent<LoadFromFileExample>().uri = "http://" + ServerUrl + "/AssetBundles/cubewall.unity3d";
                break;
            default:
                throw new ArgumentException("unknown scene " + Scene);
        }
    }

    private static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.AddComponent<RectTransform>();
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    /// <summary>Runs one typed command; returns what it prints besides the log lines.</summary>
    public string Execute(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return "";
        }
        GameObject target = words.Length > 1 ? GameObject.Find(words[1]) : null;
        switch (words[0])
        {
            case "click" when words.Length == 2 && target != null:
                EventSystem.Click(target);
                EngineHost.Frame();
                return "";
            case "drag" when words.Length == 4 && target != null:
                EventSystem.Drag(target, new Vector2(Number(words[2]), Number(words[3])));
                EngineHost.Frame();
                return "";
            case "key" when words.Length == 2:
                EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                EngineHost.Frame();
                return "";
            case "wait" when words.Length == 2:
                Wait(Number(words[1]));
                return "";
            case "tree":
                if (words.Length == 2 && target == null)
                {
                    return "not found: " + words[1] + "\n";
                }
                var text = new StringBuilder();
                foreach (GameObject root in target != null ? new[] { target } : EngineHost.Roots.ToArray())
                {
                    Tree(root.transform, PathOf(root.transform), text);
                }
                return text.ToString();
            case "quit":
                EngineHost.QuitRequested = true;
                return "";
            case "click":
            case "drag":
                return words.Length > 1 && target == null ? "not found: " + words[1] + "\n" : "usage: " + words[0] + " PATH" + (words[0] == "drag" ? " X Y\n" : "\n");
            default:
                return "commands: click PATH | drag PATH X Y | key NAME | wait SECONDS | tree [PATH] | quit\n";
        }
    }

    /// <summary>Runs frames for that much game time, or until the game quits.</summary>
    public void Wait(float seconds)
    {
        // Game time here moves a fixed FrameTime per frame however long a frame takes, so "wait 1"
        // with the default 0.02 runs 50 frames back to back, while a Unity player spends real
        // seconds with a varying deltaTime.
        int frames = (int)Math.Round(seconds / EngineHost.FrameTime);
        for (int i = 0; i < frames && !EngineHost.QuitRequested; i++)
        {
            EngineHost.Frame();
        }
    }

    private static float Number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    private static string PathOf(Transform transform)
    {
        return transform.parent == null ? transform.name : PathOf(transform.parent) + "/" + transform.name;
    }

    private static void Tree(Transform transform, string path, StringBuilder text)
    {
        if (!transform.gameObject.activeInHierarchy)
        {
            return;
        }
        GameObject go = transform.gameObject;
        text.Append(path).Append(" [").Append(string.Join(", ", go.GetComponents<Component>().Select(c => c.GetType().Name))).Append(']');
        text.Append(" pos=").Append(transform.localPosition);
        if (transform is RectTransform rect)
        {
            text.Append(" size=").Append(rect.sizeDelta);
        }
        Image image = go.GetComponent<Image>();
        if (image != null)
        {
            text.Append(" sprite=").Append(image.sprite != null ? image.sprite.name : "none");
            text.Append(" alpha=").Append(image.color.a.ToString("0.##", CultureInfo.InvariantCulture));
        }
        Text label = go.GetComponent<Text>();
        if (label != null)
        {
            text.Append(" text=\"").Append(label.text).Append('"');
        }
        Slider slider = go.GetComponent<Slider>();
        if (slider != null)
        {
            text.Append(" value=").Append(slider.value.ToString("0.##", CultureInfo.InvariantCulture));
        }
        text.Append('\n');
        foreach (Transform child in transform)
        {
            Tree(child, path + "/" + child.name, text);
        }
    }

    public void Dispose()
    {
        EngineHost.Reset();
        EngineHost.LogSink = Console.WriteLine;
        server?.Dispose();
        if (startDir != null)
        {
            Directory.SetCurrentDirectory(startDir);
        }
        if (buildDir != null && Directory.Exists(buildDir))
        {
            Directory.Delete(buildDir, true);
        }
    }
}
