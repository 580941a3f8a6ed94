/*
 * Watches the other players in a Photon room for installed mods and known cheat tools, and turns
 * what it finds into log lines, banners and per-player mod views. A registry file is loaded first.
 * Then the local plugin list and the loaded assemblies are read once, to learn which RPC names
 * belong to the game, which belong to local mods and which name keys point to which mod. After
 * that, a periodic tick publishes the local mod list and reads each remote player's custom
 * properties. Incoming RPCs are handled separately, through OnModRpc. All findings go into static
 * per-actor tables (ModSignalsByActor, SharedByActor, CheatModUsers), and GetModView, DescribeMods
 * and KnownModGroups later read those tables back for display. Near the end are helpers that build
 * rounded button textures and styles for the IMGUI mod list.
 */
using BepInEx;
using BepInEx.Bootstrap;
using HarmonyLib;
using BepInEx.Configuration;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace BadScoutWatcher
{
    public partial class BadScoutWatcherPlugin : BaseUnityPlugin, IInRoomCallbacks
    {
        private static void LoadKnownMods()
        {
            // The flag is set before the try block, so the registry is read at most once, even
            // when reading throws. A file that fails partway leaves its earlier entries in the
            // tables and skips BuildPropertyFamilies.
            if (knownModsLoaded) return;
            knownModsLoaded = true;

            try
            {
                string here = Path.GetDirectoryName(typeof(BadScoutWatcherPlugin).Assembly.Location);
                // An empty string stands in for a path that can't be built when the assembly
                // location has no directory, and the loop skips it.
                string[] candidates = new[]
                {
                    Path.Combine(Paths.ConfigPath, "BadScoutWatcher.KnownMods.txt"),
                    here == null ? string.Empty : Path.Combine(here, "BadScoutWatcher.KnownMods.txt"),
                    here == null ? string.Empty : Path.Combine(here, "KnownMods", "BadScoutWatcher.KnownMods.txt"),
                };
                bool any = false;
                HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                // Walks the candidates from last to first. Later files overwrite earlier keys, so
                // the file under the BepInEx config path (index 0) is read last and its entries
                // win.
                for (int c = candidates.Length - 1; c >= 0; c--)
                {
                    string file = candidates[c];
                    if (file.Length == 0 || !File.Exists(file)) continue;
                    // Compares full paths, so two candidates that point to the same file are read
                    // only once.
                    if (!seen.Add(Path.GetFullPath(file))) continue;
                    int rpcCount = 0, propCount = 0, guidCount = 0;
                    foreach (string raw in File.ReadAllLines(file))
                    {
                        string line = raw.Trim();
                        if (line.Length == 0 || line[0] == '#') continue;

                        bool isRpc = line.StartsWith("rpc:", StringComparison.OrdinalIgnoreCase);
                        bool isProp = line.StartsWith("prop:", StringComparison.OrdinalIgnoreCase);
                        bool isGuid = line.StartsWith("guid:", StringComparison.OrdinalIgnoreCase);
                        if (!(isRpc || isProp || isGuid)) continue;
                        // The entry format is kind:key=mod. For example, "prop:FooBarKey = Foo
                        // Mod" gives body "FooBarKey = Foo Mod", eq 10, key "FooBarKey" and mod
                        // "Foo Mod".
                        string body = line.Substring(line.IndexOf(':') + 1);
                        int eq = body.IndexOf('=');
                        // An eq of 0 means the key is empty, and -1 means there is no '=', so both
                        // kinds of line are dropped.
                        if (eq <= 0) continue;
                        string entryKey = body.Substring(0, eq).Trim();
                        string entryMod = body.Substring(eq + 1).Trim();
                        // Drops keys shorter than 5 characters, empty mod names and the
                        // placeholder "?".
                        if (entryKey.Length < 5 || entryMod.Length == 0 || entryMod == "?") continue;

                        // Plugin-id entries are stored as they are, so the "ambiguous" rewriting
                        // below applies only to RPC and property entries.
                        if (isGuid)
                        {
                            KnownGuidMods[entryKey] = entryMod;
                            guidCount++;
                            continue;
                        }
                        if (entryMod.StartsWith("ambiguous (", StringComparison.OrdinalIgnoreCase))
                            entryMod = GroupPrefix + entryMod.Substring("ambiguous (".Length).TrimEnd(')');
                        else if (entryMod.Equals("ambiguous", StringComparison.OrdinalIgnoreCase))
                            entryMod = "used by several mods";
                        if (isRpc) { KnownRpcMods[entryKey] = entryMod; rpcCount++; }
                        else { KnownPropertyMods[entryKey] = entryMod; propCount++; }
                    }
                    any = true;
                    Instance?.Logger.LogInfo(string.Format(
                        "[ModScan] Known-mods registry loaded from {0}: {1} RPC name(s), {2} property key(s), {3} plugin id(s), key families are built after the last file.",
                        file, rpcCount, propCount, guidCount));
                }
                // Families are derived once, from the merged RPC and property tables, after every
                // file has been read. When no file was found, no families are built.
                if (any) BuildPropertyFamilies();

                if (!any) Instance?.Logger.LogInfo("[ModScan] No BadScoutWatcher.KnownMods.txt found (optional).");
            }
            catch (Exception ex)
            {
                Instance?.Logger.LogWarning("[ModScan] could not read the known-mods registry: " + ex.Message);
            }
        }

        private static void BuildModMaps()
        {
            // The flag is set first, so a failure below is logged once and not retried on every
            // tick.
            modMapsBuilt = true;
            LoadKnownMods();
            try
            {
                HashSet<Assembly> bepInExAssemblies = new HashSet<Assembly>();
                foreach (PluginInfo entry in Chainloader.PluginInfos.Values)
                {
                    // Each local mod is recorded as "Name Version", and that string is also used
                    // as its owner label in LocalModKeys and ModRpcOwners.
                    string seenName = entry.Metadata.Name + " " + entry.Metadata.Version;
                    LocalMods.Add(seenName);
                    // Takes the last dotted segment of the GUID as a third name form. For example,
                    // "a.b.FooMod" gives "FooMod".
                    string acronym = entry.Metadata.GUID.Contains(".")
                        ? entry.Metadata.GUID.Substring(entry.Metadata.GUID.LastIndexOf('.') + 1)
                        : entry.Metadata.GUID;
                    foreach (string naming in new[] { entry.Metadata.Name, entry.Metadata.GUID, acronym })
                    {
                        string sigil = Normalize(naming);
                        // Normalized keys shorter than 4 characters are skipped, because they
                        // would match too many property keys. When two plugins share a key, the
                        // first plugin keeps it.
                        if (sigil.Length >= 4 && !LocalModKeys.ContainsKey(sigil))
                            LocalModKeys[sigil] = seenName;
                    }
                    // Plugins without a live instance still appear in the mod list, but their
                    // assembly can't be found this way, so their RPCs are not collected.
                    if (entry.Instance == null) continue;
                    Assembly asm = entry.Instance.GetType().Assembly;
                    bepInExAssemblies.Add(asm);
                    // Skips this plugin's own assembly, so its RPC names are not attributed to it
                    // as a mod.
                    if (asm == typeof(BadScoutWatcherPlugin).Assembly) continue;
                    foreach (string name in RpcNamesOf(asm))
                        if (!ModRpcOwners.ContainsKey(name)) ModRpcOwners[name] = entry.Metadata.Name + " " + entry.Metadata.Version;
                }
                // Every other loaded assembly that is not a plugin and not a framework, Unity,
                // Harmony or BepInEx assembly is treated as game code. Its RPC names become
                // vanilla and are ignored from then on.
                foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (bepInExAssemblies.Contains(asm)) continue;
                    string asmName = asm.GetName().Name;
                    if (asmName == null || asmName.StartsWith("System") || asmName.StartsWith("Unity") || asmName.StartsWith("mscorlib") || asmName.StartsWith("0Harmony")
                        || asmName.StartsWith("BepInEx")) continue; // BepInEx core is not a mod either
                    foreach (string name in RpcNamesOf(asm)) VanillaRpcNames.Add(name);
                }
                LocalMods.Sort(StringComparer.OrdinalIgnoreCase);
                StartKeyScan();
                Instance?.Logger.LogInfo(string.Format("[ModScan] You have {0} mod(s): {1}",
                    LocalMods.Count, string.Join(", ", LocalMods.ToArray())));
            }
            catch (Exception ex)
            {
                Instance?.Logger.LogWarning("[ModScan] could not read the plugin list: " + ex.Message);
            }
        }

        private static ModSignals SignalsFor(int actorNum)
        {
            ModSignals s;
            // Creates the per-actor signal record on first use and also replaces a stored null, so
            // callers never get null back.
            if (!ModSignalsByActor.TryGetValue(actorNum, out s) || s == null)
            {
                s = new ModSignals();
                ModSignalsByActor[actorNum] = s;
            }
            return s;
        }

        // Drops the mod findings kept for an actor who left, so a recycled actor number does not
        // inherit them.
        private static void ForgetModState(int actorNum)
        {
            ModSignalsByActor.Remove(actorNum);
            SharedByActor.Remove(actorNum);
            CheatModUsers.Remove(actorNum);
            CheatModReported.RemoveWhere(k => k.StartsWith(actorNum + "|", StringComparison.Ordinal));
            LastPropertyKeys.Remove(actorNum);
        }

        private static void ReportCheatMod(Photon.Realtime.Player player, string key, string label)
        {
            // When the setting doesn't exist, reporting stays on. Only an explicit false turns it
            // off.
            if (ConfigReportCheatMods != null && !ConfigReportCheatMods.Value) return;
            // The "actor|key" pair makes each marker report once per player, even though the tick
            // sees the property again every time.
            if (!CheatModReported.Add(player.ActorNumber + "|" + key)) return;
            string pname;
            PlayerData d;
            pname = Players.TryGetValue(player.ActorNumber, out d) && d != null ? d.PlayerName : "actor " + player.ActorNumber;
            LobbyLogger.Record("CHEATMOD", string.Format("{0} (actor {1}) | {2} | marker property '{3}'",
                pname, player.ActorNumber, label, key));
            // This marker is logged and shown but is not recorded in CheatModUsers.
            if (key != "AdvancedConsoleUser") CheatModUsers[player.ActorNumber] = label;
            Instance?.Logger.LogWarning(string.Format("[ModScan] {0} (actor {1}): {2} (marker '{3}')",
                pname, player.ActorNumber, label, key));
            ShowNoticeBanner(pname + " · " + label);
        }

        private static void ReportHostCheatPlugin(Photon.Realtime.Player host, string guid, string modName)
        {
            if (ConfigReportCheatMods != null && !ConfigReportCheatMods.Value) return;
            // The "plugin:" prefix keeps GUID entries apart from property-key entries in the same
            // dedup set.
            if (!CheatModReported.Add(host.ActorNumber + "|plugin:" + guid)) return;
            string hostName;
            PlayerData d;
            hostName = Players.TryGetValue(host.ActorNumber, out d) && d != null ? d.PlayerName : "actor " + host.ActorNumber;
            LobbyLogger.Record("CHEATMOD", string.Format("{0} (actor {1}) | {2} is in the host's plugin list | plugin id '{3}'",
                hostName, host.ActorNumber, modName, guid));
            Instance?.Logger.LogWarning(string.Format("[ModScan] {0} (actor {1}): {2} is in the host's plugin list (plugin id '{3}')",
                hostName, host.ActorNumber, modName, guid));
            ShowNoticeBanner(hostName + " · " + modName + " (host plugin list)");
        }

        /// <summary>
        /// Resolves a property key to a mod name in falling order of confidence: cheat markers,
        /// then exact registry entries, then a capital-prefix family (marked " (guess)"), then a
        /// local mod whose normalized key is contained in the key or contains it, and finally the
        /// key itself.
        /// </summary>
        private static string ModNameFromProperty(string key)
        {
            string marker;
            if (CheatModMarkers.TryGetValue(key, out marker)) return marker;
            string direct;
            if (KnownPropertyMods.TryGetValue(key, out direct)) return direct;
            string cap = CapitalPrefix(key);
            string fam;
            if (cap.Length > 0 && PropertyFamilies.TryGetValue(cap, out fam))
                return fam + " (guess)";
            string sig = Normalize(key);
            foreach (KeyValuePair<string, string> owner in LocalModKeys)
                if (sig.Contains(owner.Key) || (sig.Length >= 5 && owner.Key.Contains(sig)))
                    return owner.Value;
            string fallback = key.Trim();
            foreach (string tag in new[] { ".Mod", "_Mod", "-Mod", " Mod" })
                if (fallback.Length > tag.Length + 1 && fallback.EndsWith(tag, StringComparison.OrdinalIgnoreCase))
                {
                    fallback = fallback.Substring(0, fallback.Length - tag.Length);
                    break;
                }
            // The fallback name is cut to 40 characters. A key of only whitespace
            // comes back as an empty string, not null.
            return fallback.Length > 40 ? fallback.Substring(0, 40) : fallback;
        }

        private static void NoteModSignal(int actorNum, string mod, string unknown)
        {
            ModSignals s = SignalsFor(actorNum);
            // A named mod always goes into Mods. Unnamed signals go into Unknown only while fewer
            // than MaxUnknownSignals are held. Neither set changes on a duplicate.
            bool added = mod != null ? s.Mods.Add(mod) : (unknown != null && s.Unknown.Count < MaxUnknownSignals && s.Unknown.Add(unknown));
            // Only a new signal is logged, so repeated ticks and RPCs don't flood the lobby log.
            if (!added) return;
            string pname;
            PlayerData d;
            pname = Players.TryGetValue(actorNum, out d) && d != null ? d.PlayerName : "actor " + actorNum;
            LobbyLogger.Record("MODS", string.Format("{0} (actor {1}) | {2}", pname, actorNum, DescribeMods(actorNum, 400)));
        }

        internal static void OnModRpc(Photon.Realtime.Player sender, Hashtable data)
        {
            // Does nothing until the mod maps are built, because attribution depends on
            // VanillaRpcNames and ModRpcOwners.
            if (!ModScanOn || !modMapsBuilt || sender == null || sender.IsLocal || data == null) return;
            if (sender.ActorNumber <= 0) return;
            try
            {
                // The RPC arrives either with its name as a string (key 3) or as a byte index into
                // the server settings' RPC list (key 5).
                string rpcName = null;
                if (data.ContainsKey((byte)3)) rpcName = data[(byte)3] as string;
                else if (data.ContainsKey((byte)5) && data[(byte)5] is byte)
                {
                    byte methodIndex = (byte)data[(byte)5];
                    // The server settings and their RPC list are reached by reflection, using
                    // non-public binding flags as well. When either is missing, or the index is
                    // out of range, the name stays null and the call is ignored.
                    object settings = typeof(PhotonNetwork).GetProperty("PhotonServerSettings",
                            BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)
                        ?.GetValue(null);
                    object names = settings?.GetType()
                        .GetField("RpcList", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                        ?.GetValue(settings);
                    if (names is IList list && methodIndex < list.Count) rpcName = list[methodIndex] as string;
                }
                if (string.IsNullOrEmpty(rpcName) || VanillaRpcNames.Contains(rpcName)) return;
                // The host plugin list is parsed and then still noted below, as a signal under its
                // own RPC name.
                if (rpcName == "ReceivePluginsFromHostRPC") ReadHostPluginList(sender, data);
                string owner;
                owner = ModRpcOwners.TryGetValue(rpcName, out owner) ? owner : null;
                // Attribution order: the local mod that owns the RPC, then the registry, and
                // otherwise an unnamed "rpc <name>" signal.
                if (owner != null) NoteModSignal(sender.ActorNumber, owner, null);
                else if (KnownRpcMods.ContainsKey(rpcName)) NoteModSignal(sender.ActorNumber, KnownRpcMods[rpcName], null);
                else NoteModSignal(sender.ActorNumber, null, "rpc " + rpcName);
            }
            catch { }
        }

        /// <summary>
        /// Decodes the RPC name the same way as OnModRpc. It returns true when the name is neither
        /// game code nor owned by a local mod. Registry entries are not checked here, so an RPC
        /// known only from the registry still counts as unidentified.
        /// </summary>
        internal static bool IsUnidentifiedRpc(Hashtable data, out string name)
        {
            name = string.Empty;
            if (!ModScanOn || !modMapsBuilt || data == null) return false;
            try
            {
                string rpcName = null;
                if (data.ContainsKey((byte)3)) rpcName = data[(byte)3] as string;
                else if (data.ContainsKey((byte)5) && data[(byte)5] is byte)
                {
                    byte methodIndex = (byte)data[(byte)5];
                    object settings = typeof(PhotonNetwork).GetProperty("PhotonServerSettings",
                            BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)
                        ?.GetValue(null);
                    object names = settings?.GetType()
                        .GetField("RpcList", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                        ?.GetValue(settings);
                    if (names is IList list && methodIndex < list.Count) rpcName = list[methodIndex] as string;
                }
                if (string.IsNullOrEmpty(rpcName)) return false;
                // The name is set even when the result below is false. It stays empty only when no
                // name could be decoded.
                name = rpcName;
                return !VanillaRpcNames.Contains(name) && !ModRpcOwners.ContainsKey(name);
            }
            catch
            {
                return false;
            }
        }

        internal static void ModScanTick()
        {
            if (!ModScanOn) return;
            if (!modMapsBuilt)
            {
                // Map building waits until 15 seconds have passed since startup, giving the
                // other plugins time to load before the list is read.
                if (Time.realtimeSinceStartup < 15f) return;
                BuildModMaps();
            }
            if (learnedReady) MergeLearnedKeys();
            try
            {
                if (!PhotonNetwork.InRoom) return;
                // Publishing happens before reading, and PublishMyMods throttles itself, so
                // calling it on every tick is cheap.
                PublishMyMods();
                foreach (Photon.Realtime.Player player in PhotonNetwork.PlayerList)
                {
                    if (player == null || player.CustomProperties == null || player.IsLocal) continue;
                    foreach (DictionaryEntry entry in player.CustomProperties)
                    {
                        string key = entry.Key as string;
                        if (key == null) continue;
                        // The share key carries another player's published list. It is parsed and
                        // not treated as a mod marker.
                        if (key == ShareKey)
                        {
                            string payload = entry.Value as string;
                            if (payload != null) ReadSharedMods(player.ActorNumber, payload);
                            continue;
                        }
                        if (VanillaPlayerProperties.Contains(key)) continue;
                        string label;
                        // A cheat marker is reported and is also noted below as a signal, so it
                        // shows up in the player's mod view too.
                        if (CheatModMarkers.TryGetValue(key, out label)) ReportCheatMod(player, key, label);
                        NoteModSignal(player.ActorNumber, ModNameFromProperty(key), null);
                    }
                }
            }
            catch { }
        }

        private static void PublishMyMods()
        {
            if (ConfigShareMods == null || !ConfigShareMods.Value || LocalMods.Count == 0) return;
            // Publishes at most once every 10 seconds.
            if (Time.realtimeSinceStartup < nextPublishAt) return;
            nextPublishAt = Time.realtimeSinceStartup + 10f;
            List<string> parts = new List<string>();
            int used = 0;
            foreach (string mod in LocalMods)
            {
                // '|' and ';' are the payload's separators, so they are replaced inside mod names
                // to keep ReadSharedMods splitting correctly.
                string clean = mod.Replace("|", "/").Replace(";", ",");
                // Names are added while they fit within MaxSharedChars, counting one separator
                // each. The first name that doesn't fit ends the list.
                if (used + clean.Length + 1 > MaxSharedChars) break;
                parts.Add(clean);
                used += clean.Length + 1;
            }
            // Format "1;<count>;<names>". For example, the list ["A 1.0", "B 2.0"] gives "1;2;A
            // 1.0|B 2.0". The count is the full installed count, even when names were cut off.
            string payload = "1;" + LocalMods.Count + ";" + string.Join("|", parts.ToArray());
            Photon.Realtime.Player me = PhotonNetwork.LocalPlayer;
            if (me == null) return;
            // The property is set only when the payload differs from the last one sent, or when
            // the room no longer holds it.
            if (me.CustomProperties != null && me.CustomProperties.ContainsKey(ShareKey)
                && me.CustomProperties[ShareKey] as string == payload && payload == lastPublished) return;
            lastPublished = payload;
            Hashtable props = new Hashtable();
            props.Add(ShareKey, payload);
            me.SetCustomProperties(props, null, null);
        }

        private static void ReadHostPluginList(Photon.Realtime.Player sender, Hashtable data)
        {
            object[] parameters = null;
            try
            {
                Photon.Realtime.Player host = PhotonNetwork.MasterClient;
                // Only a list sent by the current master client is accepted.
                if (host == null || host.ActorNumber != sender.ActorNumber) return;
                SharedList previous;
                // A list the player shared themselves is kept, and the host RPC doesn't overwrite
                // it.
                if (SharedByActor.TryGetValue(sender.ActorNumber, out previous)
                    && previous != null && !previous.FromHost) return;
                IEnumerable names = null;
                string shape = "no parameters";
                if (data.ContainsKey((byte)4) && (parameters = data[(byte)4] as object[]) != null && parameters.Length > 0)
                {
                    shape = parameters.Length + " parameter(s), first is " + (parameters[0] == null ? "null" : parameters[0].GetType().Name);
                    // A string is itself enumerable, so a string first parameter is checked first.
                    // In that case every parameter is a plugin id. Otherwise the first parameter
                    // is the collection of ids.
                    if (parameters[0] is string) names = parameters;
                    else if (parameters[0] is IEnumerable collection) names = collection;
                }
                if (names == null)
                {
                    // An unreadable message shape is logged only once per session.
                    if (!hostListShapeLogged)
                    {
                        hostListShapeLogged = true;
                        LobbyLogger.Record("MODS", "the host's plugin list message (PEAKLib.Core) could not be read: " + shape);
                    }
                    return;
                }
                Dictionary<string, string> byGuid = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (KeyValuePair<string, PluginInfo> entry in Chainloader.PluginInfos)
                    byGuid[entry.Value.Metadata.GUID] = entry.Value.Metadata.Name;
                SharedList found = new SharedList { FromHost = true };
                List<KeyValuePair<string, string>> sharedCheats = new List<KeyValuePair<string, string>>();
                foreach (object item in names)
                {
                    string raw = ((item as string) ?? String.Empty).Trim();
                    // At most 200 entries are kept, and blank items are skipped.
                    if (raw.Length == 0 || found.Names.Count >= 200) continue;
                    string resolved;
                    // Each id is resolved through the local plugins, then the registry, then the
                    // cheat table. When none of them knows it, the raw id is kept.
                    string name = byGuid.TryGetValue(raw, out resolved) ? resolved
                        : (KnownGuidMods.TryGetValue(raw, out resolved) ? resolved
                        : (CheatModGuids.TryGetValue(raw, out resolved) ? resolved : raw));
                    found.Names.Add(name.Length > 60 ? name.Substring(0, 60) : name);
                    string hostCheat;
                    if (CheatModGuids.TryGetValue(raw, out hostCheat)) sharedCheats.Add(new KeyValuePair<string, string>(raw, hostCheat));
                }
                found.Total = found.Names.Count;
                // An empty list is not stored, so any earlier entry for this actor stays.
                if (found.Total == 0) return;
                foreach (KeyValuePair<string, string> hostCheat in sharedCheats)
                    ReportHostCheatPlugin(sender, hostCheat.Key, hostCheat.Value);
                // Change is judged by the total and by the joined names, so an identical resend
                // updates the table without logging again.
                bool changed = previous == null || previous.Total != found.Total
                    || String.Join("|", previous.Names.ToArray()) != String.Join("|", found.Names.ToArray());
                SharedByActor[sender.ActorNumber] = found;
                if (!changed) return;
                string who;
                PlayerData senderData;
                who = Players.TryGetValue(sender.ActorNumber, out senderData) && senderData != null ? senderData.PlayerName : "actor " + sender.ActorNumber;
                LobbyLogger.Record("MODS", string.Format("{0} (actor {1}) | host plugin list (PEAKLib.Core): {2} plugin(s) | {3}",
                    who, sender.ActorNumber, found.Total, String.Join(", ", found.Names.ToArray())));

            }
            catch { }
        }

        private static void ReadSharedMods(int actorNum, string payload)
        {
            // The limit of 3 keeps any further ';' inside the name part. For example, "1;3;A|B|C"
            // gives "1", "3" and "A|B|C".
            string[] bits = payload.Split(new[] { ';' }, 3);
            int total;
            // Only version "1" payloads with a numeric count are read. Anything else is ignored.
            if (bits.Length < 3 || bits[0] != "1" || !int.TryParse(bits[1], out total)) return;
            // The declared total is clamped to 0 through 500, independent of how many names
            // arrived.
            SharedList found = new SharedList { Total = Math.Max(0, Math.Min(total, 500)) };
            foreach (string raw in bits[2].Split('|'))
            {
                string name = raw.Trim();
                // Keeps at most 200 non-blank names, each cut to 60 characters.
                if (name.Length > 0 && found.Names.Count < 200) found.Names.Add(name.Length > 60 ? name.Substring(0, 60) : name);
            }
            bool changed = !SharedByActor.TryGetValue(actorNum, out SharedList prev) || prev == null || prev.Total != found.Total
                || String.Join("|", prev.Names.ToArray()) != String.Join("|", found.Names.ToArray());
            // The new list is stored even when it is unchanged. Only a change writes a log line.
            SharedByActor[actorNum] = found;
            if (!changed) return;
            string who;
            PlayerData playerData;
            who = Players.TryGetValue(actorNum, out playerData) && playerData != null ? playerData.PlayerName : "actor " + actorNum;
            LobbyLogger.Record("MODS", string.Format("{0} (actor {1}) | shared list: {2} mod(s) | {3}", who, actorNum,
                found.Total, String.Join(", ", found.Names.ToArray())));
        }

        /// <summary>
        /// For example, "Foo-Bar 1.2" gives "foobar12".
        /// </summary>
        private static string ModNameKey(string name)
        {
            // letters and digits only, lower-cased
            StringBuilder sb = new StringBuilder();
            foreach (char c in name) if (Char.IsLetterOrDigit(c)) sb.Append(Char.ToLowerInvariant(c));
            return sb.ToString();
        }

        internal static List<List<string>> KnownModGroups()
        {
            // Rebuilt at most once per frame, because IMGUI can ask several times in one frame.
            if (knownGroupsFrame == Time.frameCount) return knownGroupsCache;
            knownGroupsFrame = Time.frameCount;
            Dictionary<string, List<string>> byKey = new Dictionary<string, List<string>>();
            List<string> order = new List<string>();
            Action<string> add = n =>
            {
                string key = ModNameKey(n);
                if (key.Length == 0) return;
                List<string> g;
                // Names that collapse to the same key share a group. For example, "Foo Bar" and
                // "FooBar" both give the key "foobar".
                if (!byKey.TryGetValue(key, out g)) { g = new List<string>(); byKey[key] = g; order.Add(key); }
                if (g.Any(x => x.Equals(n, StringComparison.OrdinalIgnoreCase))) return;
                // A name that is a prefix of an existing entry, or that an existing entry is a
                // prefix of, is not added. For example, "Foo" is not added after "Foo 1.0".
                if (g.Any(x => x.StartsWith(n, StringComparison.OrdinalIgnoreCase) || n.StartsWith(x, StringComparison.OrdinalIgnoreCase)))
                    return;
                g.Add(n);
            };
            // Local mods are added first, so within a group their spelling stays in front.
            foreach (string m in LocalMods) add(m);
            foreach (string m in KnownRpcMods.Values) add(m);
            foreach (string m in KnownPropertyMods.Values) add(m);
            foreach (string m in KnownGuidMods.Values) add(m);
            foreach (string m in CheatModGuids.Values) add(m);
            foreach (int actor in Players.Keys)
            {
                // GetModView creates an empty signal record for any listed actor that doesn't have
                // one yet.
                ModView v = GetModView(actor);
                foreach (string m in v.Mods) add(m);
                foreach (string m in v.NotDeclared) add(m);
            }
            // Groups are ordered by their first name, ignoring case.
            List<List<string>> groups = order.Select(k => byKey[k]).OrderBy(g => g[0], StringComparer.OrdinalIgnoreCase).ToList();
            knownGroupsCache = groups;
            return groups;
        }

        private static bool IsLocalActor(int actorNum)
        {
            Photon.Realtime.Player me = PhotonNetwork.LocalPlayer;
            return me != null && me.ActorNumber == actorNum;
        }

        private static ModView GetModView(int actorNum)
        {
            ModView v = new ModView { IsLocal = IsLocalActor(actorNum) };
            // For the local player, the installed list is the whole view.
            if (v.IsLocal) { v.Mods.AddRange(LocalMods); return v; }
            ModSignals sig = SignalsFor(actorNum);
            SharedList shared;
            if (SharedByActor.TryGetValue(actorNum, out shared) && shared != null)
            {
                v.Shared = true;
                v.FromHost = shared.FromHost;
                v.SharedTotal = shared.Total;
                v.Mods.AddRange(shared.Names.OrderBy(m => m));
                // A list taken from the host's plugin list can't be compared with what the player
                // declares, so no not-declared check is made.
                if (shared.FromHost)
                {
                    v.Unidentified.AddRange(sig.Unknown.OrderBy(m => m));
                    return v;
                }
                foreach (string seen in sig.Mods)
                {
                    // Removes the last space-separated word (the version) before comparing. For
                    // example, a seen "Foo 1.2" matches a shared "Foo 1.3", so it is not flagged.
                    string seenName = seen.IndexOf(' ') > 0 ? seen.Substring(0, seen.LastIndexOf(' ')) : seen;
                    if (!shared.Names.Any(n => n.StartsWith(seenName, StringComparison.OrdinalIgnoreCase)))
                        v.NotDeclared.Add(seen);
                }
                v.NotDeclared.Sort();
                v.Unidentified.AddRange(sig.Unknown.OrderBy(m => m));
            }
            else
            {
                // Without a shared list, only the observed signals make up the view.
                v.Mods.AddRange(sig.Mods.OrderBy(m => m));
                v.Unidentified.AddRange(sig.Unknown.OrderBy(m => m));
            }
            return v;
        }

        internal static string DescribeMods(int actorNum, int maxLength)
        {
            ModView v = GetModView(actorNum);
            string line;
            if (v.IsLocal) line = LocalMods.Count == 0 ? "Mods: (not read yet)" : string.Format("Mods: {0} installed | {1}", LocalMods.Count, string.Join(", ", LocalMods.ToArray()));
            else if (v.Shared) line = string.Format("Mods: {0} shared | {1}", v.Count, string.Join(", ", v.Mods.ToArray()))
                + (v.NotDeclared.Count > 0 ? " | NOT in their list: " + string.Join(", ", v.NotDeclared.ToArray()) : "");
            else if (v.Mods.Count == 0 && v.Unidentified.Count == 0) line = "Mods: none seen";
            else
            {
                List<string> parts = new List<string>();
                if (v.Mods.Count > 0) parts.Add(string.Format("{0} identified ({1})", v.Mods.Count, string.Join(", ", v.Mods.ToArray())));
                if (v.Unidentified.Count > 0) parts.Add(string.Format("{0} unidentified signal(s) ({1})", v.Unidentified.Count, string.Join(", ", v.Unidentified.ToArray())));
                line = "Mods: " + string.Join(" + ", parts.ToArray());
            }
            // Cuts to exactly maxLength characters, including the "...". It therefore needs a
            // maxLength of at least 3.
            return line.Length > maxLength ? line.Substring(0, maxLength - 3) + "..." : line;
        }

        private static Texture2D MakePillTexture(int width, int height, Color color)
        {
            Texture2D tex = new Texture2D(width, height, TextureFormat.RGBA32, false);
            tex.filterMode = FilterMode.Bilinear;
            tex.wrapMode = TextureWrapMode.Clamp;
            tex.hideFlags = HideFlags.HideAndDontSave;
            // The radius is half the height, which gives round ends. The texture needs to be at
            // least as wide as it is tall.
            float radius = height / 2f;
            Color[] pixels = new Color[width * height];
            // The circle is centered on the clamped x and the rect's middle y.
            for (int row = 0; row < height; row++)
            {
                for (int col = 0; col < width; col++)
                {
                    float px = col + 0.5f, py = row + 0.5f;
                    // Pixels between the two end centers get distance from the middle row only, so
                    // the body is solid. Near the ends, distance is measured from the nearest end
                    // center. For example, with width 10 and height 6, radius 3 and pixel (0, 2),
                    // the center x is 3, the distance is about 2.55 and alpha is about 0.95.
                    float cx = Mathf.Clamp(px, radius, width - radius), cy = radius;
                    float dist = Mathf.Sqrt((px - cx) * (px - cx) + (py - cy) * (py - cy));
                    // The +0.5 gives a one-pixel soft edge: full alpha inside the circle and
                    // fading to zero about half a pixel outside it.
                    float alpha = Mathf.Clamp01(radius - dist + 0.5f);
                    pixels[row * width + col] = new Color(color.r, color.g, color.b, color.a * alpha);
                }
            }
            tex.SetPixels(pixels);
            tex.Apply();
            return tex;
        }

        private static void FillModButtonTextures(GUIStyle style, Color normal, Color hover)
        {
            int height = ModButtonHeight;
            int cap = 11;
            // The texture is only the two caps plus 4 middle columns. The style border keeps the
            // caps fixed while the middle is stretched to the button width.
            int capsuleWidth = cap * 2 + 4;
            Texture2D normalTexture = MakePillTexture(capsuleWidth, height, normal);
            Texture2D hoverTexture = MakePillTexture(capsuleWidth, height, hover);
            style.normal.background = normalTexture;
            style.hover.background = hoverTexture;
            style.active.background = hoverTexture;
            style.focused.background = normalTexture;
            // The on* states use the same textures, so a toggled button looks the same as a plain
            // one.
            style.onNormal.background = normalTexture;
            style.onHover.background = hoverTexture;
            style.onActive.background = hoverTexture;
            style.onFocused.background = normalTexture;
        }

        private static GUIStyle BuildModButtonStyle(Color normal, Color hover, Color text)
        {
            int height = ModButtonHeight;
            int cap = 11;
            int capsuleWidth = cap * 2 + 4;
            Texture2D normalTexture = MakePillTexture(capsuleWidth, height, normal);
            Texture2D hoverTexture = MakePillTexture(capsuleWidth, height, hover);
            // Copies the skin's button style, so the skin itself is left unchanged. The cap size
            // is also used as the font size and the border width.
            GUIStyle style = new GUIStyle(GUI.skin.button)
            {
                fontSize = cap,
                fontStyle = FontStyle.Bold,
                alignment = TextAnchor.MiddleCenter,
                clipping = TextClipping.Overflow,
                wordWrap = false,
                border = new RectOffset(cap, cap, cap, cap),
                padding = new RectOffset(8, 8, 0, 0),
                margin = new RectOffset(3, 3, 3, 3),
                fixedHeight = height,
            };
            style.normal.background = normalTexture;
            style.hover.background = hoverTexture;
            style.active.background = hoverTexture;
            style.focused.background = normalTexture;
            style.onNormal.background = normalTexture;
            style.onHover.background = hoverTexture;
            style.onActive.background = hoverTexture;
            style.onFocused.background = normalTexture;
            // The same text color is set on all eight states, so the label doesn't change color on
            // hover or when toggled.
            style.normal.textColor = text;
            style.hover.textColor = text;
            style.active.textColor = text;
            style.focused.textColor = text;
            style.onNormal.textColor = text;
            style.onHover.textColor = text;
            style.onActive.textColor = text;
            style.onFocused.textColor = text;
            return style;
        }
    }
}
