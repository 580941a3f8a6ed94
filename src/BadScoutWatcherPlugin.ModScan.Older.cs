/*
 * Works out which mods the other players in a Photon room are running and shows the result in the
 * IMGUI overlay. ModScanTick runs BuildModMaps once, after a startup grace period. BuildModMaps
 * reads the optional known-mods file and the BepInEx plugin list into shared static maps: local
 * mod captions and name keys, the RPC names each plugin owns, and the RPC names that count as
 * vanilla. Incoming RPC events (OnModRpc) and each remote player's custom properties (ModScanTick)
 * are then matched against those maps, and every new match is stored per actor in ModSignals and
 * logged. Announced lists and the host's plugin list go into SharedByActor. GetModView merges both
 * stores for DescribeMods, the Mods button and the mod page.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BepInEx;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using ExitGames.Client.Photon;
using HarmonyLib;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BadScoutWatcher
{
    public partial class BadScoutWatcherPlugin : BaseUnityPlugin, IInRoomCallbacks
    {
        // ---------- which mods are in this lobby ----------

        // A known-mod list the modder can drop next to the plugin and grow over time:
        // one mapping per line, either
        //   rpc:<RPC name>=<mod name> <version>
        //   prop:<custom-property key>=<mod name> <version>
        // with '#' starting a comment. Entries found here take priority over guesses
        // and give the plugin's own name. A mod value is the same kind of
        // label as everywhere else: "Mod A / Mod B" sharing a name, with " ..." meaning
        // more of the group are not shown.
        private static void LoadKnownMods()
        {
            // The flag is set before the read is tried, so a missing or unreadable file is not
            // looked for again.
            if (knownModsLoaded) return;
            knownModsLoaded = true;
            try
            {
                // Folder of this plugin's DLL, used to find the registry next to it. When it is
                // null, the two entries that depend on it become empty strings and are skipped
                // below.
                string dir = System.IO.Path.GetDirectoryName(typeof(BadScoutWatcherPlugin).Assembly.Location);
                // Search order: the BepInEx config folder first, then the plugin folder, then its
                // KnownMods subfolder. Only the first file that exists is read.
                string[] candidates =
                {
                    System.IO.Path.Combine(Paths.ConfigPath, "BadScoutWatcher.KnownMods.txt"),
                    dir == null ? string.Empty : System.IO.Path.Combine(dir, "BadScoutWatcher.KnownMods.txt"),
                    dir == null ? string.Empty : System.IO.Path.Combine(dir, "KnownMods", "BadScoutWatcher.KnownMods.txt"),
                };
                foreach (string file in candidates)
                {
                    if (file.Length == 0 || !System.IO.File.Exists(file)) continue;
                    // Per-file counts, used only for the log line below.
                    int rpcs = 0, props = 0;
                    foreach (string raw in System.IO.File.ReadAllLines(file))
                    {
                        string line = raw.Trim();
                        if (line.Length == 0 || line[0] == '#') continue;
                        bool isRpc = line.StartsWith("rpc:", StringComparison.OrdinalIgnoreCase);
                        bool isProp = line.StartsWith("prop:", StringComparison.OrdinalIgnoreCase);
                        if (!isRpc && !isProp) continue;
                        // The prefix check ignores case, so "RPC:" and "Prop:" are accepted as
                        // well. Everything after the first ':' is the mapping body.
                        string body = line.Substring(line.IndexOf(':') + 1);
                        int eq = body.IndexOf('=');
                        // A line with no '=', or with '=' as its first character, has no key and
                        // is dropped.
                        if (eq <= 0) continue;
                        string key = body.Substring(0, eq).Trim();
                        string label = body.Substring(eq + 1).Trim();
                        // Keys shorter than 5 characters are ignored. So are empty labels and the
                        // placeholder "?".
                        if (key.Length < 5 || label.Length == 0 || label == "?") continue;
                        // the registry uses the internal "ambiguous" spellings;
                        // show them with the wording this plugin uses everywhere else
                        if (label.StartsWith("ambiguous (", StringComparison.OrdinalIgnoreCase)) label = GroupPrefix + label.Substring(11).TrimEnd(')');
                        else if (label.Equals("ambiguous", StringComparison.OrdinalIgnoreCase)) label = "used by several mods";
                        // Indexer assignment, so when a key appears twice the later line's label
                        // replaces the earlier one.
                        if (isRpc) { KnownRpcMods[key] = label; rpcs++; }
                        else { KnownPropertyMods[key] = label; props++; }
                    }
                    // Families are rebuilt only after a file has been parsed, because they depend
                    // on KnownPropertyMods. The registry-wide key families are then available to
                    // ModNameFromProperty.
                    BuildPropertyFamilies();
                    Instance?.Logger.LogInfo("[ModScan] Known-mods registry loaded from " + file + ": " + rpcs + " RPC name(s), " + props + " property key(s), " + PropertyFamilies.Count + " key family(ies).");
                    // Stops after the first file found, so lower-priority candidates are never
                    // merged in.
                    return;
                }
                Instance?.Logger.LogInfo("[ModScan] No BadScoutWatcher.KnownMods.txt found (optional).");
            }
            catch (Exception ex) { Instance?.Logger.LogWarning("[ModScan] could not read the known-mods registry: " + ex.Message); }
        }

        // What is vanilla/a library, and which mod owns each RPC name.
        private static void BuildModMaps()
        {
            // Marked as built before anything can fail, so a failing plugin scan is not retried
            // every tick. The maps simply stay partly filled.
            modMapsBuilt = true;
            LoadKnownMods();
            try
            {
                HashSet<Assembly> pluginAssemblies = new HashSet<Assembly>();
                foreach (PluginInfo info in Chainloader.PluginInfos.Values)
                {
                    // Readers fold mod names with Normalize before comparing, so fold the
                    // keys we store too (spaces, '_' and letter case do not matter), and
                    // add the GUID's last segment as well: a mod's telltale property key
                    // often carries the GUID name, not the plugin's.
                    string caption = info.Metadata.Name + " " + info.Metadata.Version;
                    // Every plugin is listed, even one with no live Instance. Only plugins with an
                    // instance are scanned for RPCs below.
                    LocalMods.Add(caption);
                    // Example: the GUID "com.example.MoreHats" gives guidTail "MoreHats". A GUID
                    // with no '.' is used whole.
                    string guidTail = info.Metadata.GUID.Contains(".") ? info.Metadata.GUID.Substring(info.Metadata.GUID.LastIndexOf('.') + 1) : info.Metadata.GUID;
                    foreach (string label in new[] { info.Metadata.Name, info.Metadata.GUID, guidTail })
                    {
                        string k = Normalize(label);
                        // Normalized keys shorter than 4 characters are too generic to match on
                        // and are dropped. When two plugins fold to the same key, the first plugin
                        // keeps it.
                        if (k.Length >= 4 && !LocalModKeys.ContainsKey(k)) LocalModKeys[k] = caption;
                    }

                    if (info.Instance == null) continue;
                    Assembly asm = info.Instance.GetType().Assembly;
                    pluginAssemblies.Add(asm);
                    // This plugin's own RPCs are never credited to a mod. Its assembly is still in
                    // pluginAssemblies, so they are not treated as vanilla either.
                    if (asm == typeof(BadScoutWatcherPlugin).Assembly) continue;
                    // The first plugin that declares an RPC name owns it. Later plugins with the
                    // same name do not override it.
                    foreach (string rpc in RpcNamesOf(asm))
                        if (!ModRpcOwners.ContainsKey(rpc)) ModRpcOwners[rpc] = info.Metadata.Name + " " + info.Metadata.Version;
                }
                // every loaded game/library assembly that no plugin owns is vanilla: names
                // here are exempt from ever being flagged
                foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    // Any assembly owned by a plugin is excluded here, so mod RPCs never end up in
                    // the vanilla set.
                    if (pluginAssemblies.Contains(asm)) continue;
                    string an = asm.GetName().Name;
                    // Framework, Unity, Harmony and BepInEx assemblies are skipped without
                    // scanning. Only the game's own and other library assemblies add vanilla RPC
                    // names.
                    if (an == null || an.StartsWith("System") || an.StartsWith("Unity") || an.StartsWith("mscorlib") || an.StartsWith("0Harmony") || an.StartsWith("BepInEx")) continue;
                    foreach (string rpc in RpcNamesOf(asm)) VanillaRpcNames.Add(rpc);
                }
                // Sorted so the local list, the published payload and the descriptions keep a
                // stable, case-insensitive order.
                LocalMods.Sort(StringComparer.OrdinalIgnoreCase);
                Instance?.Logger.LogInfo("[ModScan] You have " + LocalMods.Count + " mod(s): " + string.Join(", ", LocalMods.ToArray()));
            }
            catch (Exception ex) { Instance?.Logger.LogWarning("[ModScan] could not read the plugin list: " + ex.Message); }
        }

        /// <summary>
        /// Returns the actor's signal set and creates it on first use. A stored null is also
        /// replaced, so callers never get null.
        /// </summary>
        private static ModSignals SignalsFor(int actorNum)
        {
            ModSignals ms;
            if (!ModSignalsByActor.TryGetValue(actorNum, out ms) || ms == null)
            {
                ms = new ModSignals();
                ModSignalsByActor[actorNum] = ms;
            }
            return ms;
        }

        // A cheat's own marker property is stronger proof than a guessed label. It is
        // reported once per player and key (unless turned off in the config) and must
        // stand out, so it also shows a banner.
        private static void ReportCheatMod(Player player, string key, string label)
        {
            // A missing config entry counts as enabled. Only an explicit false turns reports off.
            if (ConfigReportCheatMods != null && !ConfigReportCheatMods.Value) return;
            // HashSet.Add returns false for a pair seen before. Each actor and key is therefore
            // logged and bannered once.
            if (!CheatModReported.Add(player.ActorNumber + "|" + key)) return;
            string who;
            PlayerData pd;
            who = Players.TryGetValue(player.ActorNumber, out pd) && pd != null ? pd.PlayerName : "actor " + player.ActorNumber;
            LobbyLogger.Record("CHEATMOD", who + " (actor " + player.ActorNumber + ") | " + label + " | marker property '" + key + "'");
            // The AdvancedConsoleUser marker is recorded and logged, but it does not put the
            // player into CheatModUsers. A later marker for the same actor replaces the stored
            // label.
            if (key != "AdvancedConsoleUser") CheatModUsers[player.ActorNumber] = label;
            Instance?.Logger.LogWarning("[ModScan] " + who + " (actor " + player.ActorNumber + "): " + label + " (marker '" + key + "')");
            ShowNoticeBanner(who + " · " + label);
        }

        // What mod a custom-property key implies: the cheat marker, then the registry,
        // then families, then a key of the local mods, then the guessed key.
        private static string ModNameFromProperty(string key)
        {
            string marker;
            // Cheat markers are checked first, so a marker key always gets its own label even if
            // the registry lists the same key.
            if (CheatModMarkers.TryGetValue(key, out marker)) return marker;
            string known;
            if (KnownPropertyMods.TryGetValue(key, out known)) return known;
            string fam = CapitalPrefix(key);
            string shared;
            // A key whose capital-letter prefix belongs to a known family gets the family's label,
            // marked as a guess.
            if (fam.Length > 0 && PropertyFamilies.TryGetValue(fam, out shared)) return shared + " (guess)";
            string keyNorm = Normalize(key);
            foreach (KeyValuePair<string, string> kv in LocalModKeys)
                if (keyNorm.Contains(kv.Key) || (keyNorm.Length >= 5 && kv.Key.Contains(keyNorm))) return kv.Value;
            string guess = key.Trim();
            foreach (string tag in new[] { ".Mod", "_Mod", "-Mod", " Mod" })
                if (guess.Length > tag.Length + 1 && guess.EndsWith(tag, StringComparison.OrdinalIgnoreCase)) { guess = guess.Substring(0, guess.Length - tag.Length); break; }
            // Guessed names are capped at 40 characters.
            return guess.Length > 40 ? guess.Substring(0, 40) : guess;
        }

        private static void NoteModSignal(int actorNum, string mod, string unknown)
        {
            ModSignals ms = SignalsFor(actorNum);
            bool added = false;
            // A known mod name wins over the unknown text. Unknown signals stop being collected
            // once the set holds MaxUnknownSignals entries.
            if (mod != null) added = ms.Mods.Add(mod);
            else if (unknown != null && ms.Unknown.Count < MaxUnknownSignals) added = ms.Unknown.Add(unknown);
            // Only a newly added entry is logged, so each MODS line marks a change in what is
            // known about the player. The line carries the full description, capped at 400
            // characters.
            if (!added) return;
            string who;
            PlayerData pd;
            who = Players.TryGetValue(actorNum, out pd) && pd != null ? pd.PlayerName : "actor " + actorNum;
            LobbyLogger.Record("MODS", who + " (actor " + actorNum + ") | " + DescribeMods(actorNum, 400));
        }

        // OnEvent handler: which mod this RPC belongs to, learned from the event itself
        internal static void OnModRpc(Player sender, Hashtable data)
        {
            // Ignores the local player, invalid actor numbers and events that arrive before the
            // maps exist, because an unbuilt vanilla set would mislabel every RPC.
            if (!ModScanOn || !modMapsBuilt || sender == null || sender.IsLocal || data == null || sender.ActorNumber <= 0) return;
            try
            {
                string name = null;
                // The RPC is identified by name when the event carries one under key 3. Otherwise
                // the byte under key 5 is looked up in PhotonServerSettings.RpcList, which is read
                // by reflection.
                if (data.ContainsKey((byte)3)) name = data[(byte)3] as string;
                else if (data.ContainsKey((byte)5) && data[(byte)5] is byte)
                {
                    object serverSettings = typeof(PhotonNetwork).GetProperty("PhotonServerSettings", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)?.GetValue(null);
                    object rpcList = serverSettings?.GetType().GetField("RpcList", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(serverSettings);
                    System.Collections.IList list = rpcList as System.Collections.IList;
                    byte index = (byte)data[(byte)5];
                    // An index beyond the list leaves the name null, and the event is then
                    // ignored.
                    if (list != null && index < list.Count) name = list[index] as string;
                }
                if (string.IsNullOrEmpty(name) || VanillaRpcNames.Contains(name)) return;
                // the host's own plugin list
                if (name == "ReceivePluginsFromHostRPC") ReadHostPluginList(sender, data);

                string owner;
                // Owners found by scanning local plugins take precedence over the registry,
                // because they carry the exact local name and version.
                if (ModRpcOwners.TryGetValue(name, out owner)) NoteModSignal(sender.ActorNumber, owner, null);
                else
                {
                    string known;
                    if (KnownRpcMods.TryGetValue(name, out known)) NoteModSignal(sender.ActorNumber, known, null);
                    else NoteModSignal(sender.ActorNumber, null, "rpc " + name);
                }
            }
            catch { }
        }

        // The name of a received event's RPC, when it belongs neither to the game
        // nor to a scanned plugin
        internal static bool IsUnidentifiedRpc(Hashtable data, out string name)
        {
            // The out value is empty whenever false is returned before a name is found.
            name = string.Empty;
            if (!ModScanOn || !modMapsBuilt || data == null) return false;
            try
            {
                string found = null;
                // Resolves the RPC name the same way as OnModRpc: by name, or by shortcut index
                // into RpcList.
                if (data.ContainsKey((byte)3)) found = data[(byte)3] as string;
                else if (data.ContainsKey((byte)5) && data[(byte)5] is byte)
                {
                    object serverSettings = typeof(PhotonNetwork).GetProperty("PhotonServerSettings", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)?.GetValue(null);
                    object rpcList = serverSettings?.GetType().GetField("RpcList", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(serverSettings);
                    System.Collections.IList list = rpcList as System.Collections.IList;
                    byte index = (byte)data[(byte)5];
                    if (list != null && index < list.Count) found = list[index] as string;
                }
                if (string.IsNullOrEmpty(found)) return false;
                name = found;
                // Only vanilla names and RPCs owned by scanned local plugins count as identified
                // here. Registry entries in KnownRpcMods do not.
                return !VanillaRpcNames.Contains(name) && !ModRpcOwners.ContainsKey(name);
            }
            catch { return false; }
        }

        // ---------- the mod-list announcement (opt-in, one custom property) ----------

        internal static void ModScanTick()
        {
            if (!ModScanOn) return;
            if (!modMapsBuilt)
            {
                // Building the maps waits until HoverGraceSeconds of real time have passed since
                // startup. Until then a tick does nothing.
                if (Time.realtimeSinceStartup < HoverGraceSeconds) return;
                BuildModMaps();
            }
            try
            {
                if (!PhotonNetwork.InRoom) return;
                // Runs every tick while in a room. PublishMyMods throttles itself.
                PublishMyMods();
                foreach (Player player in PhotonNetwork.PlayerList)
                {
                    // Each remote player's custom properties are scanned on every tick. The signal
                    // sets deduplicate, so repeats cost no log lines.
                    if (player == null || player.CustomProperties == null || player.IsLocal) continue;
                    foreach (System.Collections.DictionaryEntry de in player.CustomProperties)
                    {
                        string key = de.Key as string;
                        if (key == null) continue;
                        // The announcement property holds a mod list, not a mod marker, so it is
                        // parsed and never turned into a signal.
                        if (key == ShareKey)
                        {
                            if (!player.IsLocal && de.Value is string sp) ReadSharedMods(player.ActorNumber, sp);
                            continue;
                        }
                        // Properties the game itself sets carry no mod information.
                        if (VanillaPlayerProperties.Contains(key)) continue;
                        string marker;
                        // A cheat marker is reported, and it still becomes a mod signal, because
                        // ModNameFromProperty returns the marker label first.
                        if (CheatModMarkers.TryGetValue(key, out marker)) ReportCheatMod(player, key, marker);
                        NoteModSignal(player.ActorNumber, ModNameFromProperty(key), null);
                    }
                }
            }
            catch { }
        }

        private static void PublishMyMods()
        {
            // Sharing is opt-in. Nothing is sent until the local list has been read.
            if (ConfigShareMods == null || !ConfigShareMods.Value || LocalMods.Count == 0) return;
            if (Time.realtimeSinceStartup < nextPublishAt) return;
            // At most one publish attempt every 10 seconds of real time.
            nextPublishAt = Time.realtimeSinceStartup + 10f;
            List<string> safe = new List<string>();
            int used = 0;
            foreach (string name in LocalMods)
            {
                // '|' and ';' are the payload separators, so they are swapped out of names to keep
                // the parse on the other side intact.
                string clean = name.Replace("|", "/").Replace(";", ",");
                // Each name costs its length plus one separator. The loop stops at the first name
                // that does not fit in MaxSharedChars, so the names that are sent are a prefix of
                // the sorted list.
                if (used + clean.Length + 1 > MaxSharedChars) break;
                safe.Add(clean);
                used += clean.Length + 1;
            }
            // Format is version;total;names. For example, two mods "A 1.0" and "B 2.0" give "1;2;A
            // 1.0|B 2.0". The total is the full count even when names were cut, so readers can
            // tell the list is partial.
            string payload = "1;" + LocalMods.Count + ";" + string.Join("|", safe.ToArray());
            Player me = PhotonNetwork.LocalPlayer;
            if (me == null) return;
            // The property is rewritten only when the room copy or the last sent payload differs.
            // An unchanged list is not sent again every 10 seconds.
            if (me.CustomProperties != null && ((System.Collections.Generic.Dictionary<object, object>)me.CustomProperties).ContainsKey(ShareKey) && me.CustomProperties[ShareKey] as string == payload && payload == lastPublished) return;
            lastPublished = payload;
            me.SetCustomProperties(new Hashtable { { ShareKey, payload } }, null, null);
        }

        private static void ReadHostPluginList(Player sender, Hashtable data)
        {
            try
            {
                Player host = PhotonNetwork.MasterClient;
                // Only a list sent by the current master client is accepted.
                if (host == null || host.ActorNumber != sender.ActorNumber) return;
                // a list the host shared itself is not replaced by its plugin list
                SharedList previous;
                // A list the player announced on their own is more direct than the host message,
                // so it is kept.
                if (SharedByActor.TryGetValue(sender.ActorNumber, out previous) && previous != null && !previous.FromHost) return;

                object raw = data.ContainsKey((byte)4) ? data[(byte)4] : null;
                System.Collections.IEnumerable items = null;
                string shape = "no parameters";
                if (raw is object[] parameters && parameters.Length > 0)
                {
                    shape = parameters.Length + " parameter(s), first is " + (parameters[0] == null ? "null" : parameters[0].GetType().Name);
                    // Strings are checked first because a string is itself IEnumerable. Otherwise
                    // a single GUID would be walked character by character.
                    if (parameters[0] is string) items = parameters; // parameters spread as the method's own arguments
                    else if (parameters[0] is System.Collections.IEnumerable ie) items = ie; // a single string[] argument
                }
                if (items == null)
                {
                    // The unreadable shape is recorded once per session, so a repeating message
                    // does not flood the log.
                    if (!hostListShapeLogged) { hostListShapeLogged = true; LobbyLogger.Record("MODS", "the host's plugin list message (PEAKLib.Core) could not be read: " + shape); }
                    return; // shape we cannot read
                }
                Dictionary<string, string> byGuid = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                // Maps GUIDs to local plugin names, case-insensitively. A plugin the local player
                // also has is therefore shown by its name instead of its GUID.
                foreach (KeyValuePair<string, PluginInfo> info in Chainloader.PluginInfos) byGuid[info.Value.Metadata.GUID] = info.Value.Metadata.Name;
                SharedList shared = new SharedList { FromHost = true };
                foreach (object guidObj in items)
                {
                    string guid = (guidObj as string ?? string.Empty).Trim();
                    // Non-string items become empty and are skipped. At most 200 names are kept.
                    if (guid.Length == 0 || shared.Names.Count >= 200) continue;
                    string named;
                    string label = byGuid.TryGetValue(guid, out named) ? named : guid;
                    shared.Names.Add(label.Length > 60 ? label.Substring(0, 60) : label);
                }
                // For the host list the total is the number of names read, not an announced count.
                shared.Total = shared.Names.Count;
                if (shared.Total == 0) return;
                bool changed = previous == null || previous.Total != shared.Total || string.Join("|", previous.Names.ToArray()) != string.Join("|", shared.Names.ToArray());
                SharedByActor[sender.ActorNumber] = shared;
                // The list is stored even when unchanged, but it is logged only when it differs
                // from the previous one.
                if (!changed) return;
                string who;
                PlayerData pd;
                who = Players.TryGetValue(sender.ActorNumber, out pd) && pd != null ? pd.PlayerName : "actor " + sender.ActorNumber;
                LobbyLogger.Record("MODS", who + " (actor " + sender.ActorNumber + ") | host plugin list (PEAKLib.Core): " + shared.Total + " plugin(s) | " + string.Join(", ", shared.Names.ToArray()));
            }
            catch { }
        }

        private static void ReadSharedMods(int actorNum, string payload)
        {
            // The split is limited to 3 parts, so everything after the second ';' stays in the
            // names part.
            string[] head = payload.Split(new[] { ';' }, 3);
            // Only version "1" payloads with all three parts are read. Anything else is ignored.
            if (head.Length < 3 || head[0] != "1") return;
            int total;
            if (!int.TryParse(head[1], out total)) return;
            // A total outside the range is clamped. For example, "1;9999;A" stores 500, and
            // "1;-3;A" stores 0.
            SharedList list = new SharedList { Total = Math.Max(0, Math.Min(total, 500)) };
            foreach (string part in head[2].Split('|'))
            {
                string nm = part.Trim();
                // Empty entries are dropped. At most 200 names of up to 60 characters each are
                // kept.
                if (nm.Length > 0 && list.Names.Count < 200) list.Names.Add(nm.Length > 60 ? nm.Substring(0, 60) : nm);
            }
            SharedList prev;
            // A list counts as changed when there was none before, when the total differs, or when
            // the joined names differ.
            bool changed = !(SharedByActor.TryGetValue(actorNum, out prev) && prev != null && prev.Total == list.Total) || string.Join("|", prev.Names.ToArray()) != string.Join("|", list.Names.ToArray());
            SharedByActor[actorNum] = list;
            if (!changed) return;
            string who;
            PlayerData pd;
            who = Players.TryGetValue(actorNum, out pd) && pd != null ? pd.PlayerName : "actor " + actorNum;
            LobbyLogger.Record("MODS", who + " (actor " + actorNum + ") | shared list: " + list.Total + " mod(s) | " + string.Join(", ", list.Names.ToArray()));
        }

        private static bool IsLocalActor(int actorNum)
        {
            Player me = PhotonNetwork.LocalPlayer;
            // False while there is no local player, for example outside a room.
            return me != null && me.ActorNumber == actorNum;
        }

        private static ModView GetModView(int actorNum)
        {
            ModView v = new ModView { IsLocal = IsLocalActor(actorNum) };
            // The local player's view is always the installed list. Signals are not consulted.
            if (v.IsLocal) { v.Mods.AddRange(LocalMods); return v; }
            ModSignals sig = SignalsFor(actorNum);
            SharedList shared;
            if (SharedByActor.TryGetValue(actorNum, out shared) && shared != null)
            {
                v.Shared = true;
                v.FromHost = shared.FromHost;
                v.SharedTotal = shared.Total;
                // Announced names are sorted for display, independent of the sender's order.
                v.Mods.AddRange(System.Linq.Enumerable.OrderBy(shared.Names, (string m) => m));
                // "announced but not installed" cross-check only makes sense against a
                // real announcement, not the host's plugin list
                if (shared.FromHost)
                {
                    v.Unidentified.AddRange(System.Linq.Enumerable.OrderBy(sig.Unknown, (string m) => m));
                    return v;
                }
                foreach (string mod in sig.Mods)
                {
                    // compare the name without its last word (the version), so a mod
                    // seen as 'Name 1.0.0' still matches what they declared
                    string seenName = mod.IndexOf(' ') > 0 ? mod.Substring(0, mod.LastIndexOf(' ')) : mod;
                    // A mod seen in signals but matching no declared name is listed as not
                    // declared.
                    if (!System.Linq.Enumerable.Any(shared.Names, (string n) => n.StartsWith(seenName, StringComparison.OrdinalIgnoreCase))) v.NotDeclared.Add(mod);
                }
                v.NotDeclared.Sort();
                v.Unidentified.AddRange(System.Linq.Enumerable.OrderBy(sig.Unknown, (string m) => m));
                return v;
            }
            // Without a shared list, the view is built only from what was inferred from RPCs and
            // properties.
            v.Mods.AddRange(System.Linq.Enumerable.OrderBy(sig.Mods, (string m) => m));
            v.Unidentified.AddRange(System.Linq.Enumerable.OrderBy(sig.Unknown, (string m) => m));
            return v;
        }

        internal static string DescribeMods(int actorNum, int maxLength)
        {
            ModView v = GetModView(actorNum);
            string text;
            // A count of zero here means the plugin list has not been read yet, not that no mods
            // are installed.
            if (v.IsLocal) text = LocalMods.Count == 0 ? "Mods: (not read yet)" : "Mods: " + LocalMods.Count + " installed | " + string.Join(", ", LocalMods.ToArray());
            else if (v.Shared)
            {
                text = "Mods: " + v.Count + " shared | " + string.Join(", ", v.Mods.ToArray());
                if (v.NotDeclared.Count > 0) text += " | NOT in their list: " + string.Join(", ", v.NotDeclared.ToArray());
            }
            else if (v.Mods.Count == 0 && v.Unidentified.Count == 0) text = "Mods: none seen";
            else
            {
                List<string> parts = new List<string>();
                if (v.Mods.Count > 0) parts.Add(v.Mods.Count + " identified (" + string.Join(", ", v.Mods.ToArray()) + ")");
                if (v.Unidentified.Count > 0) parts.Add(v.Unidentified.Count + " unidentified signal(s) (" + string.Join(", ", v.Unidentified.ToArray()) + ")");
                text = "Mods: " + string.Join(" + ", parts.ToArray());
            }
            // A long result is cut to exactly maxLength, with the last three characters replaced
            // by "...". For example, with 400 the text keeps 397 characters plus "...".
            return text.Length > maxLength ? text.Substring(0, maxLength - 3) + "..." : text;
        }

        // A solid horizontal pill (capsule) texture: flat colour with antialiased round caps
        private static Texture2D MakePillTexture(int width, int height, Color color)
        {
            // No mipmaps, and bilinear filtering with clamping so the soft caps blend without
            // bleeding around the edges.
            Texture2D t = new Texture2D(width, height, TextureFormat.RGBA32, false);
            t.filterMode = FilterMode.Bilinear;
            t.wrapMode = TextureWrapMode.Clamp;
            // HideAndDontSave keeps the texture out of the scene and alive across scene loads.
            t.hideFlags = HideFlags.HideAndDontSave;
            float r = height / 2f;
            Color[] pixels = new Color[width * height];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    float px = x + 0.5f;
                    float py = y + 0.5f;
                    // Clamping x into [r, width - r] finds the nearest point on the capsule's
                    // centre line, so d is the distance to that segment. It is 0 along the middle
                    // and grows toward the caps.
                    float cx = Mathf.Clamp(px, r, width - r);
                    float d = Mathf.Sqrt((px - cx) * (px - cx) + (py - r) * (py - r));
                    // Gives one pixel of soft edge. For example, with height 22 (r = 11), pixel
                    // (0,0) has d of about 14.85 and alpha 0. Pixel (0,10) has d of about 10.51
                    // and alpha of about 0.99. Pixels in the middle band have alpha 1.
                    float alpha = Mathf.Clamp01(r - d + 0.5f);
                    pixels[y * width + x] = new Color(color.r, color.g, color.b, color.a * alpha);
                }
            }
            t.SetPixels(pixels);
            t.Apply();
            return t;
        }

        // refills a button style's surfaces when its textures are gone
        private static void FillModButtonTextures(GUIStyle style, Color normal, Color hover)
        {
            int cap = 11;
            // The width is two caps plus 4 pixels, so the style's border can stretch only the
            // middle strip and keep the round ends intact.
            Texture2D n = MakePillTexture(cap * 2 + 4, ModButtonHeight, normal);
            Texture2D h = MakePillTexture(cap * 2 + 4, ModButtonHeight, hover);
            // Normal and focused share the resting texture, while hover and active share the
            // highlight. The on* states mirror them.
            style.normal.background = n; style.hover.background = h; style.active.background = h; style.focused.background = n;
            style.onNormal.background = n; style.onHover.background = h; style.onActive.background = h; style.onFocused.background = n;
        }

        private static GUIStyle BuildModButtonStyle(Color normal, Color hover, Color text)
        {
            int cap = 11;
            Texture2D n = MakePillTexture(cap * 2 + 4, ModButtonHeight, normal);
            Texture2D h = MakePillTexture(cap * 2 + 4, ModButtonHeight, hover);
            // Copies GUI.skin.button, so this can only run while IMGUI is drawing.
            GUIStyle st = new GUIStyle(GUI.skin.button)
            {
                fontSize = 11,
                fontStyle = FontStyle.Bold,
                alignment = TextAnchor.MiddleCenter,
                clipping = TextClipping.Overflow,
                wordWrap = false,
                border = new RectOffset(cap, cap, cap, cap),
                padding = new RectOffset(8, 8, 0, 0),
                margin = new RectOffset(3, 3, 3, 3),
                fixedHeight = SafeLandingMinFallHeightMeters
            };
            st.normal.background = n; st.hover.background = h; st.active.background = h; st.focused.background = n;
            st.onNormal.background = n; st.onHover.background = h; st.onActive.background = h; st.onFocused.background = n;
            st.normal.textColor = text; st.hover.textColor = text; st.active.textColor = text; st.focused.textColor = text;
            st.onNormal.textColor = text; st.onHover.textColor = text; st.onActive.textColor = text; st.onFocused.textColor = text;
            return st;
        }

        internal static bool DrawModButton(PlayerData p)
        {
            if (!ModScanOn) return false;
            // Both styles are built together on the first draw, because GUI.skin is available
            // there.
            if (modButtonStyle == null)
            {
                modButtonStyle = BuildModButtonStyle(new Color(1f, 1f, 1f, 0.12f), new Color(1f, 1f, 1f, 0.22f), Color.white);
                modButtonOpenStyle = BuildModButtonStyle(MenuAccent, new Color(MenuAccent.r, MenuAccent.g, MenuAccent.b, 0.85f), new Color(0.03f, 0.07f, 0.09f, 1f));
            }
            // Refills any style whose textures are gone. Only the textures are replaced; borders
            // and colours stay.
            if (modButtonStyle.normal.background == null) FillModButtonTextures(modButtonStyle, new Color(1f, 1f, 1f, 0.12f), new Color(1f, 1f, 1f, 0.22f));
            if (modButtonOpenStyle.normal.background == null) FillModButtonTextures(modButtonOpenStyle, MenuAccent, new Color(MenuAccent.r, MenuAccent.g, MenuAccent.b, 0.85f));
            ModView v = GetModView(p.ActorNumber);
            // Shows a bare "Mods" for the local player before the list is read, otherwise the
            // count from the view.
            string caption = v.IsLocal && v.Mods.Count == 0 ? Tr("Mods") : Tr("Mods") + " " + v.Count;
            // The accent style marks the player whose mod page is open.
            GUIStyle style = modPageActor == p.ActorNumber ? modButtonOpenStyle : modButtonStyle;
            // Sized to the caption plus 6 pixels, with a 68-pixel minimum, so the button width
            // stays steady for short captions.
            float w = Mathf.Max(68f, style.CalcSize(new GUIContent(caption)).x + 6f);
            Rect r = GUILayoutUtility.GetRect(w, Sz(SafeLandingMinFallHeightMeters), style, GUILayout.Width(w), GUILayout.Height(Sz(SafeLandingMinFallHeightMeters)), GUILayout.ExpandHeight(false));
            // lift the button half a scaled pixel so it lines up with the other buttons
            r.y -= Sz(0.5f);
            // Returns the click result for the caller to act on.
            return GUI.Button(r, caption, style);
        }

        // opens this player's mod page, or closes it when it is already open
        internal static void ToggleModPage(PlayerData p)
        {
            // -1 means no page is open. Clicking the open player's button closes the page, and
            // clicking another player's button switches to them.
            modPageActor = modPageActor == p.ActorNumber ? -1 : p.ActorNumber;
            // A newly opened page starts scrolled to the top.
            modPageScroll = Vector2.zero;
        }

        private void DrawModPage()
        {
            if (modPageActor < 0) return;
            // The page closes on its own when scanning is turned off or the player is no longer
            // tracked.
            if (!ModScanOn || !Players.ContainsKey(modPageActor)) { modPageActor = -1; return; }
            if (!modPagePlaced)
            {
                // The first opening places the page just right of the main window. After that the
                // page keeps its dragged position.
                modPagePlaced = true;
                modPageRect.x = windowRect.xMax + 8f;
                modPageRect.y = windowRect.y + AfterEndGraceSeconds;
            }
            // keep the page completely inside the screen: shrink it when it exceeds the
            // screen, then move it back in, so every part of it stays draggable and usable
            modPageRect.width = Mathf.Min(modPageRect.width, Mathf.Max(240f, Screen.width - OverlayDefaultX));
            // The floors of 240 by 160 keep the page usable on very small screens. After clamping,
            // the page may still extend past such a screen.
            modPageRect.height = Mathf.Min(modPageRect.height, Mathf.Max(160f, Screen.height - OverlayDefaultX));
            modPageRect.x = Mathf.Clamp(modPageRect.x, 0f, Mathf.Max(0f, Screen.width - modPageRect.width));
            modPageRect.y = Mathf.Clamp(modPageRect.y, 0f, Mathf.Max(0f, Screen.height - modPageRect.height));
            // A fixed window id, reused by BringWindowToFront, so both calls refer to the same
            // window. Dragging updates modPageRect through the return value.
            modPageRect = GUI.Window(8891, modPageRect, DrawModPageContent, GUIContent.none, windowStyle ?? GUI.skin.window);
            // Keeps the mod page drawn above the main overlay window.
            GUI.BringWindowToFront(8891);
        }

        // the members of a group label ('Mod A / Mod B'), or null when the label is no group
        internal static List<string> GroupMembers(string mod)
        {
            // The prefix test is ordinal, so a label must start with GroupPrefix exactly.
            if (!mod.StartsWith(GroupPrefix, StringComparison.Ordinal)) return null;
            string body = mod.Substring(GroupPrefix.Length);
            // Drops the trailing " ..." that marks a shortened group. For example, GroupPrefix +
            // "Mod A / Mod B ..." gives ["Mod A", "Mod B"].
            if (body.EndsWith(" ...", StringComparison.Ordinal)) body = body.Substring(0, body.Length - 4);
            List<string> members = new List<string>();
            foreach (string p in body.Split(new[] { " / " }, StringSplitOptions.RemoveEmptyEntries))
            {
                string m = p.Trim();
                if (m.Length > 0) members.Add(m);
            }
            // Returns null both for a non-group label and for a group with no members, so callers
            // need only one check.
            return members.Count > 0 ? members : null;
        }

        private static string ShortName(string name, int letters)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            System.Text.StringBuilder word = new System.Text.StringBuilder();
            // Adds the word's first character in upper case while fewer than letters initials are
            // taken, then clears the word for reuse.
            System.Action<System.Text.StringBuilder> takeWord = w =>
            {
                if (w.Length > 0 && sb.Length < letters) sb.Append(char.ToUpper(w[0]));
                w.Length = 0;
            };
            // Words end at non-alphanumerics, at a lower-to-upper change, and at any letter/digit
            // boundary. For example, "More_Customizations 2" with letters 3 gives "MC2".
            // "PEAKLib2" gives "P2", because "AK" to "L" is not a lower-to-upper change.
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                if (!char.IsLetterOrDigit(c)) { takeWord(word); continue; }
                bool camelBreak = i > 0 && char.IsUpper(c) && char.IsLower(name[i - 1]);
                bool digitBreak = i > 0 && (char.IsDigit(c) != char.IsDigit(name[i - 1]));
                if (camelBreak || digitBreak) takeWord(word);
                word.Append(c);
            }
            takeWord(word);
            // Returns the name unchanged when it holds no letters or digits, so the result is
            // never empty for non-empty input.
            return sb.Length > 0 ? sb.ToString() : name;
        }
    }
}
