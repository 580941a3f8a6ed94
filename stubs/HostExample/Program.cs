// The host example, not part of the plugin: does the loader's part (lays out a game folder, loads
// every [BepInPlugin] class from the DLLs in BepInEx/plugins) and runs the engine loop in simulated
// time while a scenario file says what the user, the network and the other players do. The
// stand-ins in stubs/ do the work; this file only drives them. One process runs one scenario.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using BepInEx.Logging;
using ExitGames.Client.Photon;
using Photon.Pun;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Main reads the scenario once, top to bottom. Config, plugin and file lines run before the
/// plugins load, and the first other line, or a start line that does nothing else, loads them.
/// Every line after that goes to Run, which turns its words into engine frames, GUI events and
/// network arrivals. The first line that throws ends the process with code 1, naming the line, and
/// a missing scenario argument gives code 2. After the last line, one more frame runs and all
/// objects are destroyed; a scenario that never loaded the plugins loads them at that point.
/// </summary>
public static class Program
{
    private const float FrameSeconds = 0.05f;
    private static string game;
    private static readonly List<BaseUnityPlugin> plugins = new List<BaseUnityPlugin>();
    private static readonly Dictionary<string, Photon.Realtime.Player> players = new Dictionary<string, Photon.Realtime.Player>();
    private static readonly Dictionary<string, GameObject> sceneObjects = new Dictionary<string, GameObject>();

    public static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.WriteLine("usage: HostExample <scenario> [game folder]");
            return 2;
        }
        game = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "bsw-game-" + Guid.NewGuid().ToString("N")));
        Paths.BepInExRootPath = Path.Combine(game, "BepInEx");
        Paths.ConfigPath = Path.Combine(Paths.BepInExRootPath, "config");
        Paths.PluginPath = Path.Combine(Paths.BepInExRootPath, "plugins");
        Directory.CreateDirectory(Paths.ConfigPath);
        Directory.CreateDirectory(Paths.PluginPath);
        File.Copy(Path.Combine(AppContext.BaseDirectory, "plugin", "BadScoutWatcher.dll"), Path.Combine(Paths.PluginPath, "BadScoutWatcher.dll"), true);
        PhotonHost.PrefabFactory = GameWorld.MakePrefab;
        // The game's RPC list, as its build puts it in the network settings: every [PunRPC] method name of the game.
        PhotonNetwork.PhotonServerSettings.RpcList.AddRange(typeof(Character).Assembly.GetTypes()
            .SelectMany(t => t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(m => m.IsDefined(typeof(PunRPC), false)).Select(m => m.Name).Distinct().OrderBy(n => n, StringComparer.Ordinal));
        Logger.Listeners.Add(new ConsoleLogListener());
        Logger.Listeners.Add(new DiskLogListener(Path.Combine(Paths.BepInExRootPath, "LogOutput.log")));
        Console.WriteLine("game folder: " + game);

        string[] lines = File.ReadAllLines(args[0]);
        bool started = false;
        for (int n = 0; n < lines.Length; n++)
        {
            List<string> words = Split(lines[n]);
            if (words.Count == 0 || words[0].StartsWith("#")) continue;
            bool setup = words[0] == "config" || words[0] == "plugin" || words[0] == "file";
            if (!started && (!setup || words[0] == "start"))
            {
                LoadPlugins();
                started = true;
                if (words[0] == "start") continue;
            }
            try
            {
                Run(words);
            }
            catch (Exception e)
            {
                Console.WriteLine("scenario line " + (n + 1) + " failed: " + e.Message);
                return 1;
            }
        }
        if (!started) LoadPlugins();
        Frame();
        EngineLoop.DestroyAll();
        Console.WriteLine("scenario done");
        return 0;
    }

    /// <summary>What the loader does: each [BepInPlugin] class in the plugin DLLs goes on its own GameObject.</summary>
    private static void LoadPlugins()
    {
        // BepInEx works differently here: it also searches subfolders of the plugins folder and
        // adds every plugin as a component of one shared manager object. In this stub, only DLLs
        // directly in the folder load, and each plugin gets its own GameObject named after it.
        foreach (string dll in Directory.GetFiles(Paths.PluginPath, "*.dll"))
        {
            Assembly assembly = Assembly.LoadFrom(dll);
            foreach (Type type in assembly.GetTypes().Where(t => typeof(BaseUnityPlugin).IsAssignableFrom(t) && !t.IsAbstract))
            {
                BepInPlugin meta = type.GetCustomAttribute<BepInPlugin>();
                if (meta == null) continue;
                var info = new PluginInfo { Metadata = meta, Location = dll };
                Chainloader.PluginInfos[meta.GUID] = info;
                var plugin = (BaseUnityPlugin)new GameObject(meta.Name).AddComponent(type);
                info.Instance = plugin;
                plugins.Add(plugin);
            }
        }
    }

    /// <summary>One engine frame: time and Update, then a Layout and a Repaint pass of the GUI.</summary>
    private static void Frame()
    {
        EngineLoop.Step(FrameSeconds);
        EngineLoop.Gui(EventType.Repaint);
    }

    private static void Run(List<string> w)
    {
        switch (w[0])
        {
            case "config": SetConfig(w[1], w[2], string.Join(" ", w.Skip(3))); break;
            case "file": WriteFile(w[1], string.Join(" ", w.Skip(2)).Replace("\\n", "\n")); break;
            case "plugin": File.Copy(w[1], Path.Combine(Paths.PluginPath, Path.GetFileName(w[1])), true); break;
            case "wait": for (float t = 0f; t < Num(w[1]) - 1e-4f; t += FrameSeconds) Frame(); break;
            case "echo": Console.WriteLine(string.Join(" ", w.Skip(1))); break;
            case "join":
                Peak.Network.NetworkingUtilities.LocalUsername = w[3]; // the game names its player with this machine's user name
                PhotonHost.JoinRoom(w[2], w[3], w[4], w[1] == "host");
                foreach (var p in PhotonNetwork.PlayerList) Spawn(p, Vector3.zero);
                break;
            case "player": Spawn(PhotonHost.AddRemotePlayer(w[1], w[2]), w.Count >= 6 ? Vec(w[3], w[4], w[5]) : Vector3.zero); break;
            case "leave": PhotonHost.RemovePlayer(P(w[1]).ActorNumber); break;
            case "master": PhotonHost.SetMaster(P(w[1]).ActorNumber); break;
            case "ping": PhotonHost.SetPing((int)Num(w[1])); break;
            case "props":
                var props = new Hashtable();
                foreach (string kv in w.Skip(2)) props[kv.Substring(0, kv.IndexOf('='))] = kv.IndexOf('=') == kv.Length - 1 ? null : Arg(kv.Substring(kv.IndexOf('=') + 1));
                PhotonHost.SetPlayerProperties(P(w[1]).ActorNumber, props);
                break;
            case "move": Move(w); break;
            case "status":
                CharacterOf(w[1]).refs.afflictions.AddStatus(Enum.Parse<CharacterAfflictions.STATUSTYPE>(w[2], true), Num(w[3]));
                break;
            case "affliction":
                CharacterOf(w[1]).refs.afflictions.afflictionList.Add(new Affliction(Enum.Parse<Affliction.AfflictionType>(w[2], true)));
                break;
            case "rpc": PhotonHost.ReceiveRpc(P(w[1]).ActorNumber, ViewOf(w[2]), Arg(w[3]), w.Skip(4).Select(Arg).ToArray()); break;
            case "rawrpc":
                var data = new Hashtable();
                foreach (string kv in w.Skip(2)) data[byte.Parse(kv.Substring(0, kv.IndexOf('=')))] = Arg(kv.Substring(kv.IndexOf('=') + 1));
                PhotonHost.ReceiveRpc(P(w[1]).ActorNumber, data);
                break;
            case "spawn":
                for (int i = 0; i < (w.Count > 3 ? (int)Num(w[3]) : 1); i++) PhotonHost.ReceiveInstantiate(P(w[1]).ActorNumber, w[2]);
                break;
            case "terrain":
                var box = new GameObject("Terrain").AddComponent<Collider>();
                Vector3 a = Vec(w[1], w[2], w[3]), b = Vec(w[4], w[5], w[6]);
                box.transform.position = (a + b) * 0.5f;
                box.size = new Vector3(Math.Abs(b.x - a.x), Math.Abs(b.y - a.y), Math.Abs(b.z - a.z));
                break;
            case "voice": Voice(CharacterOf(w[1]), w[2]); break;
            case "key":
                KeyCode key = Enum.Parse<KeyCode>(w[1], true);
                EngineLoop.PressKey(key);
                Frame();
                EngineLoop.Gui(new Event { type = EventType.KeyDown, keyCode = key });
                Frame();
                break;
            case "type":
                foreach (char c in string.Join(" ", w.Skip(1))) EngineLoop.Gui(new Event { type = EventType.KeyDown, character = c });
                Frame();
                break;
            case "click": Click(w.Count == 3 && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out _) ? new Vector2(Num(w[1]), Num(w[2])) : Find(w[1])); break;
            case "scroll":
                EngineLoop.SetMousePosition(new Vector2(Num(w[1]), Num(w[2])));
                EngineLoop.Gui(new Event { type = EventType.ScrollWheel, mousePosition = new Vector2(Num(w[1]), Num(w[2])), delta = new Vector2(0f, Num(w[3])) });
                Frame();
                break;
            case "drag": Drag(new Vector2(Num(w[1]), Num(w[2])), new Vector2(Num(w[3]), Num(w[4]))); break;
            case "screen":
                Console.WriteLine("--- screen ---");
                Console.WriteLine(EngineLoop.FormatDrawn(w.Count > 1 && w[1] == "textures"));
                Console.WriteLine("--- end screen ---");
                break;
            case "cat":
                // A * may also stand in the last folder name, e.g. BepInEx/BSWLobbyLogs/*/BSWLogs.log.
                string dir = Path.Combine(game, Path.GetDirectoryName(w[1]) ?? "");
                string[] dirs = Path.GetFileName(dir).Contains('*') ? (Directory.Exists(Path.GetDirectoryName(dir)) ? Directory.GetDirectories(Path.GetDirectoryName(dir), Path.GetFileName(dir)) : new string[0]) : new[] { dir };
                foreach (string f in dirs.Where(Directory.Exists).OrderBy(d => d).SelectMany(d => Directory.GetFiles(d, Path.GetFileName(w[1]))))
                    Console.WriteLine("--- " + Path.GetRelativePath(game, f) + " ---\n" + File.ReadAllText(f) + "--- end ---");
                break;
            case "rename":
                P(w[1]).NickName = w[2];
                players[w[2]] = P(w[1]);
                break;
            case "sleep": System.Threading.Thread.Sleep((int)(Num(w[1]) * 1000)); break;
            case "showprops":
                foreach (System.Collections.DictionaryEntry e in P(w[1]).CustomProperties) Console.WriteLine("prop " + w[1] + " " + e.Key + "=" + e.Value);
                break;
            case "muted":
                if (w.Count > 2) CharacterOf(w[1]).data.isMuted = bool.Parse(w[2]);
                Console.WriteLine("muted " + w[1] + " = " + CharacterOf(w[1]).data.isMuted);
                break;
            case "kicked": Console.WriteLine("kicked " + w[1] + " = " + PlayerHandler.kickedActors.Contains(P(w[1]).ActorNumber) + ", in room = " + (PhotonNetwork.CurrentRoom?.GetPlayer(P(w[1]).ActorNumber) != null)); break;
            case "ids": Console.WriteLine("game reads " + string.Join(", ", PhotonNetwork.PlayerList.Select(p => p.NickName + " = " + p.UserId))); break;
            case "log":
                string said = string.Join(" ", w.Skip(2));
                if (w[1] == "bepinex") BepInEx.Logging.Logger.CreateLogSource("OtherMod").LogWarning(said);
                else if (w[1] == "error") Debug.LogError(said);
                else if (w[1] == "warning") Debug.LogWarning(said);
                else Debug.Log(said);
                break;
            case "get": Console.WriteLine("get " + w[1] + " " + w[2] + " = " + Member(w[1], w[2], null, false)); break;
            case "set": Member(w[1], w[2], Arg(w[3]), true); break;
            case "hold":
                Item held = GameWorld.MakePrefab(w[2]).GetComponent<Item>();
                PhotonHost.AddView(held.gameObject, P(w[1]));
                CharacterOf(w[1]).data.currentItem = held;
                break;
            case "mouse":
                EngineLoop.SetMousePosition(new Vector2(Num(w[1]), Num(w[2])));
                Frame();
                break;
            case "collision":
                Collider ca = CharacterOf(w[1]).GetComponent<Collider>(), cb = CharacterOf(w[2]).GetComponent<Collider>();
                Console.WriteLine("collision " + w[1] + " " + w[2] + (Physics.GetIgnoreCollision(ca, cb) ? " ignored" : " on"));
                break;
            case "rpcs":
                for (int i = 0; i < (int)Num(w[1]); i++) PhotonHost.ReceiveRpc(P(w[2]).ActorNumber, ViewOf(w[3]), Arg(w[4]), w.Skip(5).Select(Arg).ToArray());
                Frame();
                break;
            case "every":
                for (int i = 0; i < (int)Num(w[2]); i++)
                {
                    foreach (string part in string.Join(" ", w.Skip(3)).Split(';')) Run(Split(part));
                    for (float t = 0f; t < Num(w[1]) - 1e-4f; t += FrameSeconds) Frame();
                }
                break;
            case "run":
                ViewOf("@RunManager");
                if (w[1] == "start") RunManager.Instance.StartRun(); else RunManager.Instance.EndRun();
                break;
            case "pickup":
                Item lying = ItemNamed(w[2]);
                Player inventory = CharacterOf(w[1]).player;
                inventory.AddItem(lying.itemID, lying.data, out ItemSlot slot);
                Object.Destroy(lying.gameObject);
                // A client's copy changes only by the host's sync: the item is taken back out of the
                // slot and arrives with the inventory the host sends.
                if (!PhotonNetwork.IsMasterClient)
                {
                    byte[] synced = inventory.SerializeInventory();
                    slot?.EmptyOut();
                    PhotonHost.ReceiveRpc(PhotonNetwork.MasterClient.ActorNumber, inventory.view.ViewID, "SyncInventoryRPC", synced, false);
                }
                Frame();
                break;
            case "count": Console.WriteLine("count " + w[1] + ": " + Object.FindObjectsByType<Item>(FindObjectsSortMode.None).Count(i => i.name == w[1])); break;
            case "cursor": Console.WriteLine("cursor visible=" + Cursor.visible + " lockState=" + Cursor.lockState); break;
            default: throw new InvalidOperationException("unknown command " + w[0]);
        }
    }

    /// <summary>Before the start the line goes into the config file; after it, through the plugin's ConfigFile, as an edit in the game would.</summary>
    private static void SetConfig(string section, string key, string value)
    {
        // The plugin that bound the setting (other plugins may be loaded too), else the first.
        ConfigFile config = plugins.Select(p => p.Config).FirstOrDefault(c => c.Keys.Contains(new ConfigDefinition(section, key))) ?? (plugins.Count > 0 ? plugins[0].Config : null);
        if (config != null && config.Keys.Contains(new ConfigDefinition(section, key)))
        {
            config[new ConfigDefinition(section, key)].SetSerializedValue(value);
            return;
        }
        string file = Path.Combine(Paths.ConfigPath, "com.custom.peak.badscoutwatcher.cfg");
        File.AppendAllText(file, "\n[" + section + "]\n" + key + " = " + value + "\n");
        config?.Reload();
    }

    private static void WriteFile(string relative, string text)
    {
        string path = Path.Combine(game, relative);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
    }

    private static void Spawn(Photon.Realtime.Player player, Vector3 at)
    {
        players[player.NickName] = player;
        GameWorld.SpawnCharacter(player, at);
    }

    private static Photon.Realtime.Player P(string nick) =>
        players.TryGetValue(nick, out var p) ? p : throw new InvalidOperationException("no player " + nick);

    /// <summary>The last made item of that name that still exists (lying, or in a hand).</summary>
    private static Item ItemNamed(string name) =>
        Object.FindObjectsByType<Item>(FindObjectsSortMode.None).LastOrDefault(i => i.name == name) ?? throw new InvalidOperationException("no item " + name);

    private static Character CharacterOf(string nick) =>
        Character.AllCharacters.FirstOrDefault(c => c != null && c.photonView.Owner == P(nick)) ?? throw new InvalidOperationException("no character of " + nick);

    /// <summary>NAME: that player's character; NAME:player: their inventory object; @Type: a scene object of that game type, made on first use.</summary>
    private static int ViewOf(string target)
    {
        if (int.TryParse(target, out int id)) return id;
        if (target.StartsWith("@"))
        {
            if (!sceneObjects.TryGetValue(target, out GameObject go))
            {
                Type type = typeof(Character).Assembly.GetType(target.Substring(1), true);
                go = new GameObject(type.Name);
                PhotonHost.AddView(go, PhotonNetwork.MasterClient, true);
                go.AddComponent(type);
                sceneObjects[target] = go;
            }
            return go.GetComponent<PhotonView>().ViewID;
        }
        if (target.EndsWith(":player"))
            return CharacterOf(target.Substring(0, target.Length - 7)).player.GetComponent<PhotonView>().ViewID;
        return CharacterOf(target).GetComponent<PhotonView>().ViewID;
    }

    /// <summary>get/set TARGET Type.member.member: a field or property (static too) of that component on the target's object, read or set by reflection.</summary>
    private static object Member(string target, string path, object value, bool set)
    {
        string[] names = path.Split('.');
        int id = ViewOf(target);
        GameObject go = Object.FindObjectsByType<PhotonView>(FindObjectsSortMode.None).First(v => v.ViewID == id).gameObject;
        object obj = go.GetComponentsInChildren<Component>(true).First(c => c.GetType().Name == names[0]);
        const BindingFlags any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
        for (int i = 1; i < names.Length; i++)
        {
            FieldInfo field = obj.GetType().GetField(names[i], any);
            PropertyInfo property = field == null ? obj.GetType().GetProperty(names[i], any) : null;
            if (set && i == names.Length - 1)
            {
                Type type = field != null ? field.FieldType : property.PropertyType;
                object converted = value is IConvertible && type.IsPrimitive ? Convert.ChangeType(value, type, CultureInfo.InvariantCulture) : value;
                if (field != null) field.SetValue(obj, converted);
                else property.SetValue(obj, converted);
                return converted;
            }
            obj = field != null ? field.GetValue(obj) : property.GetValue(obj);
        }
        return obj;
    }

    /// <summary>move NAME x y z [ground|air|climb|rope] [sprint] [vel=x,y,z] [stamina=f] [extra=f]: one movement packet, then a frame.</summary>
    private static void Move(List<string> w)
    {
        var packet = new CharacterSyncData { position = Vec(w[2], w[3], w[4]), stammina = 1f };
        foreach (string word in w.Skip(5))
        {
            if (word == "ground") packet.isGrounded = true;
            else if (word == "climb") packet.isClimbing = true;
            else if (word == "rope") packet.ropeClimbing = true;
            else if (word == "sprint") packet.isSprinting = true;
            else if (word.StartsWith("vel=")) packet.averageVelocity = (Vector3)Arg("(" + word.Substring(4) + ")");
            else if (word.StartsWith("stamina=")) packet.stammina = Num(word.Substring(8));
            else if (word.StartsWith("extra=")) packet.extraStammina = Num(word.Substring(6));
        }
        CharacterOf(w[1]).GetComponent<CharacterSyncer>().OnDataReceived(packet);
        Frame();
    }

    /// <summary>Plays a 16-bit PCM WAV file into the components of the character's voice object, frame by frame.</summary>
    private static void Voice(Character character, string wav)
    {
        byte[] bytes = File.ReadAllBytes(wav);
        int channels = BitConverter.ToInt16(bytes, 22);
        int rate = BitConverter.ToInt32(bytes, 24);
        int at = 12;
        while (at + 8 <= bytes.Length && System.Text.Encoding.ASCII.GetString(bytes, at, 4) != "data") at += 8 + BitConverter.ToInt32(bytes, at + 4);
        int start = at + 8, count = (bytes.Length - start) / 2;
        EngineLoop.SetOutputSampleRate(rate);
        int perFrame = (int)(rate * FrameSeconds) * channels;
        for (int i = 0; i < count; i += perFrame)
        {
            var block = new float[Math.Min(perFrame, count - i)];
            for (int j = 0; j < block.Length; j++) block[j] = BitConverter.ToInt16(bytes, start + 2 * (i + j)) / 32768f;
            EngineLoop.PlayAudio(character.refs.voice.gameObject, block, channels);
            Frame();
        }
    }

    /// <summary>The centre of the first control drawn in the last Repaint whose text is this text (or, failing that, contains it).</summary>
    private static Vector2 Find(string text)
    {
        DrawnControl hit = EngineLoop.Drawn.FirstOrDefault(d => d.Kind != "window" && d.Text == text)
            ?? EngineLoop.Drawn.FirstOrDefault(d => d.Kind != "window" && d.Text.Contains(text))
            ?? throw new InvalidOperationException("nothing on screen reads \"" + text + "\"");
        return hit.Rect.center;
    }

    private static void Click(Vector2 at)
    {
        EngineLoop.SetMousePosition(at);
        EngineLoop.SetMouseButton(0, true);
        EngineLoop.Gui(new Event { type = EventType.MouseDown, mousePosition = at });
        Frame();
        EngineLoop.SetMouseButton(0, false);
        EngineLoop.Gui(new Event { type = EventType.MouseUp, mousePosition = at });
        Frame();
    }

    private static void Drag(Vector2 from, Vector2 to)
    {
        EngineLoop.SetMousePosition(from);
        EngineLoop.SetMouseButton(0, true);
        EngineLoop.Gui(new Event { type = EventType.MouseDown, mousePosition = from });
        Frame();
        EngineLoop.SetMousePosition(to);
        EngineLoop.Gui(new Event { type = EventType.MouseDrag, mousePosition = to, delta = to - from });
        Frame();
        EngineLoop.SetMouseButton(0, false);
        EngineLoop.Gui(new Event { type = EventType.MouseUp, mousePosition = to });
        Frame();
    }

    /// <summary>
    /// An argument: (x,y,z) a Vector3, (x,y,z,w) a Quaternion, true/false, a whole number an int,
    /// 1.5 or 2f a float, b:3 a byte, i:NAME the byte index of that RPC in the RPC list, inv:NICK
    /// that player's inventory (Player.SerializeInventory), data:ITEM the instance data of the
    /// last item of that name, else a string.
    /// </summary>
    private static object Arg(string s)
    {
        if (s.StartsWith("(") && s.EndsWith(")"))
        {
            string[] p = s.Trim('(', ')').Split(',');
            return p.Length == 4 ? new Quaternion(Num(p[0]), Num(p[1]), Num(p[2]), Num(p[3])) : Vec(p[0], p[1], p[2]);
        }
        if (s == "true" || s == "false") return s == "true";
        if (s.StartsWith("b:")) return byte.Parse(s.Substring(2));
        if (s.StartsWith("i:")) return checked((byte)PhotonNetwork.PhotonServerSettings.RpcList.IndexOf(s.Substring(2)));
        if (s.StartsWith("inv:")) return CharacterOf(s.Substring(4)).player.SerializeInventory();
        if (s.StartsWith("data:")) return ItemNamed(s.Substring(5)).data;
        if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) return i;
        // A whole number too long for an int (an account id) stays a string.
        if ((s.Contains('.') || s.EndsWith("f")) && float.TryParse(s.TrimEnd('f'), NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) return f;
        return s;
    }

    private static float Num(string s) => float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);

    private static Vector3 Vec(string x, string y, string z) => new Vector3(Num(x), Num(y), Num(z));

    /// <summary>Splits a line into words; "quoted text" is one word.</summary>
    private static List<string> Split(string line)
    {
        var words = new List<string>();
        int i = 0;
        while (i < line.Length)
        {
            if (char.IsWhiteSpace(line[i])) { i++; continue; }
            if (line[i] == '"')
            {
                int end = line.IndexOf('"', i + 1);
                if (end < 0) end = line.Length;
                words.Add(line.Substring(i + 1, end - i - 1));
                i = end + 1;
                continue;
            }
            int stop = i;
            while (stop < line.Length && !char.IsWhiteSpace(line[stop])) stop++;
            words.Add(line.Substring(i, stop - i));
            i = stop;
        }
        return words;
    }
}
