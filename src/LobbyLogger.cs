/*
 * Keeps one timestamped log file per lobby and appends a per-player verdict summary when the lobby
 * ends. Tick compares Photon's room state with the open session: it starts a fresh folder on
 * entering or changing room and ends the session on leaving. Every line goes through Write, which
 * appends redacted text under a lock and then hands the same message to Collect. Collect parses
 * the "Name (actor N)" prefix back into per-actor ResultStat counters, which WriteSummary turns
 * into verdicts at EndSession. File errors reach the Unity log only once per session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using BepInEx;
using Photon.Pun;
using UnityEngine;

namespace BadScoutWatcher
{
internal static class LobbyLogger
{
    // --- Per-lobby results -------------------------------------------------
    private sealed class ResultStat
    {
        /// <summary>
        /// Host and You come from PRESENT and JOIN lines; Kicked is set only by BAN or KICK lines
        /// without "FAILED".
        /// </summary>
        public bool Host, You, Kicked;
        /// <summary>
        /// MaxThreat is the highest threat percentage parsed from FLAG and LEAVE lines and
        /// LastThreat the most recent; Evidence, Spawns and Blocked count EVIDENCE lines, item
        /// spawns and blocked RPCs.
        /// </summary>
        public int MaxThreat, LastThreat, Evidence, Spawns, Blocked;
        public string Name = "";
        /// <summary>
        /// Counts per flag name, taken from the second " | " field of a FLAG line.
        /// </summary>
        public readonly Dictionary<string, int> Flags = new Dictionary<string, int>();
        public readonly List<string> CheatMods = new List<string>();
        public string Mods = "";
    }

    private const string FolderName = "BSWLobbyLogs";
    private static readonly object Sync = new object();
    /// <summary>
    /// Keyed by actor number and cleared whenever a new session starts.
    /// </summary>
    private static readonly Dictionary<int, ResultStat> Results = new Dictionary<int, ResultStat>();

    /// <summary>
    /// Non-null exactly while a session is open; Write and WriteSummary do nothing when it is null.
    /// </summary>
    private static string currentFile;
    private static string currentRoomName;
    private static DateTime sessionStart;
    private static bool failureReported;

    /// <summary>
    /// A missing config entry counts as enabled.
    /// </summary>
    private static bool Enabled =>
        BadScoutWatcherPlugin.ConfigSaveLobbyLogs == null || BadScoutWatcherPlugin.ConfigSaveLobbyLogs.Value;

    public static string LogDirectory => System.IO.Path.Combine(Paths.BepInExRootPath, FolderName);
    /// <summary>
    /// Null outside a lobby.
    /// </summary>
    public static string CurrentFolder => currentFile == null ? null : System.IO.Path.GetDirectoryName(currentFile);

    // Begins or ends a lobby log depending on PhotonNetwork state.
    public static void Tick()
    {
        if (!Enabled) return;
        try
        {
            var room = PhotonNetwork.InRoom ? PhotonNetwork.CurrentRoom : null;
            if (room == null)
            {
                // Leaving the room closes the open session; with none open there is nothing to do.
                if (currentFile != null) EndSession("Left the lobby");
                return;
            }
            UnityLogCapture.Flush();

            string name = room.Name ?? "unknown";
            // The same room name keeps the current session; a different name closes it and starts
            // a new one.
            if (currentFile != null && name == currentRoomName) return;
            if (currentFile != null) EndSession("Switched lobby");
            StartSession(name);
        }
        catch (Exception ex) { ReportFailure(ex); }
    }

    private static void StartSession(string roomName)
    {
        // Retention runs before the new folder is created.
        LogRetention.Run();
        lock (Sync)
        {
            System.IO.Directory.CreateDirectory(LogDirectory);
            sessionStart = DateTime.Now;
            // The folder name has minute resolution, so a second lobby in the same minute gets "
            // (2)", the next " (3)", and so on.
            string baseName = "LobbyLog " + sessionStart.ToString("yyyy-MM-dd_HH-mm");
            string folder = System.IO.Path.Combine(LogDirectory, baseName);
            int n = 2;
            while (System.IO.Directory.Exists(folder)) folder = System.IO.Path.Combine(LogDirectory, baseName + " (" + n++ + ")");
            System.IO.Directory.CreateDirectory(folder);

            currentFile = System.IO.Path.Combine(folder, "BSWLogs.log");
            currentRoomName = roomName;

            // Clearing the flag lets each new lobby report one write failure of its own.
            failureReported = false;
            UnityLogCapture.SetLobby(folder);
            Results.Clear();
        }

        Write("SESSION", "BadScoutWatcher v2.0.2 | lobby \"" + roomName + "\" | you are "
            + (PhotonNetwork.IsMasterClient ? "the host" : "a client"));
        string unityFile = UnityLogCapture.CurrentUnityFileName;
        string bepFile = UnityLogCapture.CurrentBepInExFileName;
        if (unityFile != null || bepFile != null)
            Write("SESSION", "Also in this folder: " + (unityFile ?? "(Unity log off)") + " | " + (bepFile ?? "(BepInEx log off)"));
        // Every player in the room, including yourself, gets a PRESENT line; Collect reads its " |
        // host" and " | you" markers.
        foreach (var p in PhotonNetwork.PlayerList)
        {
            if (p == null) continue;
            Write("PRESENT", string.Format("{0} (actor {1}) | id {2}{3}{4}",
                DisplayName(p), p.ActorNumber, IdOf(p), p.IsMasterClient ? " | host" : "", p.IsLocal ? " | you" : ""));
        }
    }

    public static void EndSession(string reason)
    {
        if (currentFile == null) return;
        // The duration is measured before flushing and summarising, so it covers only the time in
        // the lobby.
        TimeSpan length = DateTime.Now - sessionStart;
        // Flush, then finish the per-lobby summary and close the session.
        UnityLogCapture.Flush();
        // The summary and the closing line must be written before currentFile is cleared, since
        // Write and WriteSummary ignore a null file.
        WriteSummary();
        Write("SESSION", "Ended: " + reason + " | duration " + (int)length.TotalMinutes + "m " + length.Seconds + "s");
        lock (Sync) { currentFile = null; currentRoomName = null; }
        UnityLogCapture.SetLobby(null);
    }

    public static void PlayerJoined(Photon.Realtime.Player player)
    {
        if (player == null) return;
        // Tick first, so a join that arrives before any tick has opened the session still lands in
        // the right lobby log.
        Tick();
        Write("JOIN", string.Format("{0} (actor {1}) | id {2} | players now {3}",
            DisplayName(player), player.ActorNumber, IdOf(player), PhotonNetwork.PlayerList.Length));
    }

    public static void PlayerLeft(Photon.Realtime.Player player)
    {
        if (player == null) return;
        string threat = "";
        // The last threat is only added when this actor already has a record.
        if (BadScoutWatcherPlugin.Players.TryGetValue(player.ActorNumber, out var data) && data != null)
            threat = " | last threat " + data.ThreatScore + "%";
        Write("LEAVE", string.Format("{0} (actor {1}){2}", DisplayName(player), player.ActorNumber, threat));
    }

    public static void Record(string category, string message)
    {
        if (!Enabled) return;
        // Tick ensures the line goes to the log for the current room.
        Tick();
        Write(category, message);
    }

    // Writes one line into whatever lobby log is current; silently does nothing outside a lobby.
    private static void Write(string category, string message)
    {
        // A local copy keeps the target fixed even if EndSession clears currentFile during this
        // write.
        string file = currentFile;
        if (file == null) return;
        try
        {
            // The category is left-aligned in eight characters, e.g. "[...] FLAG     message".
            string line = string.Format("[{0:yyyy-MM-dd HH:mm:ss}] {1,-8} {2}{3}",
                DateTime.Now, category, message, Environment.NewLine);
            // Redaction applies to every line, subject to the clean-logs setting.
            lock (Sync) { System.IO.File.AppendAllText(file, LogRedactor.Clean(line)); }
        }
        catch (Exception ex) { ReportFailure(ex); }
        // The per-lobby summary is an add-on: inability to collect it must never
        // affect logging or detection.
        try { Collect(category, message); }
        catch { }
    }

    private static ResultStat StatFor(string message)
    {
        // The lazy group takes the text before the first " (actor N)", e.g. "Bob (actor 4) | id x"
        // gives name "Bob" and actor 4; a line without that prefix is ignored.
        var m = Regex.Match(message, @"^(.*?) \(actor (\d+)\)");
        int actor;
        if (!m.Success || !int.TryParse(m.Groups[2].Value, out actor)) return null;
        ResultStat r;
        if (!Results.TryGetValue(actor, out r)) { r = new ResultStat(); Results[actor] = r; }
        // The name is overwritten on every match, so the summary shows the latest name seen for
        // that actor.
        r.Name = m.Groups[1].Value;
        return r;
    }

    private static void Collect(string category, string message)
    {
        // Fields are split on " | ", so parts[1] is the second field, such as the flag name on a
        // FLAG line.
        string[] parts = message.Split(new string[] { " | " }, StringSplitOptions.None);
        switch (category)
        {
            case "PRESENT":
            case "JOIN":
            {
                var r = StatFor(message); if (r == null) break;
                // Or-assignment means a player once marked host or you stays marked for the rest
                // of the session.
                r.Host |= message.Contains(" | host");
                r.You |= message.Contains(" | you");
                break;
            }
            case "FLAG":
            {
                var r = StatFor(message); if (r == null || parts.Length < 2) break;
                // Repeated flags with the same name increment one counter.
                int c; r.Flags[parts[1]] = (r.Flags.TryGetValue(parts[1], out c) ? c : 0) + 1;
                var t = Regex.Match(message, @"threat (\d+)%");
                int v;
                if (t.Success && int.TryParse(t.Groups[1].Value, out v)) { r.LastThreat = v; r.MaxThreat = Math.Max(r.MaxThreat, v); }
                break;
            }
            case "EVIDENCE":
            {
                var r = StatFor(message); if (r != null) r.Evidence++;
                break;
            }
            case "CHEATMOD":
            {
                var r = StatFor(message); if (r == null || parts.Length < 2) break;
                if (!r.CheatMods.Contains(parts[1])) r.CheatMods.Add(parts[1]);
                break;
            }
            case "MODS":
            {
                var r = StatFor(message); if (r == null || parts.Length < 2) break;
                // All fields after the first are joined back into one string, replacing any
                // earlier mod list.
                r.Mods = string.Join(" | ", parts, 1, parts.Length - 1);
                break;
            }
            case "BAN":
            case "KICK":
            {
                var r = StatFor(message);
                if (r != null && !message.Contains("FAILED")) r.Kicked = true;
                break;
            }
            case "LEAVE":
            {
                var r = StatFor(message);
                var t = Regex.Match(message, @"last threat (\d+)%");
                int v;
                if (r != null && t.Success && int.TryParse(t.Groups[1].Value, out v)) { r.LastThreat = v; r.MaxThreat = Math.Max(r.MaxThreat, v); }
                break;
            }
            case "RPC":
            {
                // For blocked RPCs the player is named in the second field, e.g. "BLOCKED x | Bob
                // (actor 4)" counts against actor 4.
                if (!message.StartsWith("BLOCKED ") || parts.Length < 2) break;
                var r = StatFor(parts[1]); if (r != null) r.Blocked++;
                break;
            }
            case "ITEM":
            {
                if (!message.StartsWith("spawn | ")) break;
                // Eight characters skip "spawn | ", leaving the player prefix; host spawns are not
                // counted once the actor is known to be host.
                var r = StatFor(message.Substring(8));
                if (r != null && !r.Host) r.Spawns++;
                break;
            }
        }
    }

    // Appends a per-player breakdown at the bottom of the current lobby log.
    private static void WriteSummary()
    {
        string file = currentFile;
        if (file == null) return;
        try
        {
            var sb = new System.Text.StringBuilder();
            string nl = Environment.NewLine;
            TimeSpan length = DateTime.Now - sessionStart;
            int flagged = 0, suspected = 0;

            var lines = new List<string>();
            // Players are listed by peak threat, highest first, ties by name.
            foreach (var r in Results.Values.OrderByDescending(x => x.MaxThreat).ThenBy(x => x.Name))
            {
                // Your own entry is never listed or counted.
                if (r.You) continue;

                // Any cheat-mod marker, a kick, a peak threat of 50% or more, or a blocked RPC
                // gives LIKELY CHEATING; flags alone give FLAGGED.
                bool cheated = r.CheatMods.Count > 0 || r.Kicked || r.MaxThreat >= 50 || r.Blocked > 0;
                bool traced = r.Flags.Count > 0;
                string verdict = cheated ? "LIKELY CHEATING" : traced ? "FLAGGED" : "CLEAN";
                if (cheated) suspected++; else if (traced) flagged++;

                var block = new System.Text.StringBuilder();
                block.AppendFormat("  {0}{1} -> {2} | peak threat {3}%, last {4}%", r.Name, r.Host ? " (host)" : "", verdict, r.MaxThreat, r.LastThreat).Append(nl);
                // Flags are sorted by count and repeats shown with a multiplier, e.g. "Velocity
                // x3".
                if (traced) block.Append("      flags: ").Append(string.Join(", ", r.Flags.OrderByDescending(k => k.Value).Select(k => k.Value > 1 ? k.Key + " x" + k.Value : k.Key).ToArray())).Append(nl);
                if (r.CheatMods.Count > 0) block.Append("      cheat-mod markers: ").Append(string.Join(", ", r.CheatMods.ToArray())).Append(nl);
                // The mod list is cut to 300 characters plus "...".
                if (r.Mods.Length > 0) block.Append("      mods seen: ").Append(r.Mods.Length > 300 ? r.Mods.Substring(0, 300) + "..." : r.Mods).Append(nl);
                if (r.Evidence > 0) block.AppendFormat("      confirmed evidence lines: {0}", r.Evidence).Append(nl);
                // Item spawns are listed only from 40 upwards.
                if (r.Spawns >= 40) block.AppendFormat("      created {0} items during the lobby", r.Spawns).Append(nl);
                if (r.Blocked > 0) block.AppendFormat("      {0} network command(s) from them were blocked (kicks, warps, host-only commands)", r.Blocked).Append(nl);
                if (r.Kicked) block.Append("      you removed them from the lobby").Append(nl);
                lines.Add(block.ToString());
            }

            sb.Append(nl).Append("==================== LOBBY RESULT ====================").Append(nl);
            sb.AppendFormat("Length {0}m {1}s | other players seen: {2} | likely cheating: {3} | flagged: {4} | clean: {5}",
                (int)length.TotalMinutes, length.Seconds, lines.Count, suspected, flagged, lines.Count - suspected - flagged).Append(nl);
            foreach (var l in lines) sb.Append(l);
            sb.Append("A flag is a signal, not proof. Check the FLAG/SKIP/EVIDENCE lines above before accusing anyone.").Append(nl);
            sb.Append("======================================================").Append(nl);

            lock (Sync) { System.IO.File.AppendAllText(file, LogRedactor.Clean(sb.ToString())); }
        }
        catch (Exception ex) { ReportFailure(ex); }
    }

    private static string DisplayName(Photon.Realtime.Player p) =>
        !string.IsNullOrEmpty(p.NickName) ? BadScoutWatcherPlugin.CleanName(p.NickName) : "Scout #" + p.ActorNumber;

    private static string IdOf(Photon.Realtime.Player p) => BadScoutWatcherPlugin.PublicId(p.UserId);

    private static void ReportFailure(Exception ex)
    {
        // Only the first failure per session is reported, so a broken path does not flood the
        // Unity log.
        if (failureReported) return;
        failureReported = true;
        Debug.LogWarning("[BadScoutWatcher] Lobby log could not be written: " + ex.Message);
    }
}
}
