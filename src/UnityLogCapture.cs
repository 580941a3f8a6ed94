/*
 * Collects Unity and BepInEx log messages during a lobby and appends them to two files in that
 * lobby's folder. Start and Stop attach and detach both callbacks. SetLobby with a folder opens
 * capture, and SetLobby(null) closes it and drops anything still queued. The callbacks only
 * filter, stamp and enqueue, bounded by interlocked counters. Flush empties the enabled queues on
 * the caller's thread, grouping repeated Unity lines, capping lines per flush and masking SteamId
 * matches before appending. Write failures are caught and warned about at most once per lobby.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using BepInEx.Logging;
using UnityEngine;

namespace BadScoutWatcher
{
    /// <summary>
    /// Captures messages from Unity and BepInEx while a lobby is running.
    /// </summary>
    /// <remarks>
    /// Unity may call Application.logMessageReceivedThreaded from several threads,
    /// and BepInEx listeners may be called from anywhere, so messages are only
    /// queued there; Flush writes them to UnityLogs.log and BepInExLogs.log in
    /// the lobby folder. UnityLogs.log keeps every Error, Exception and Assert
    /// plus any other message whose text contains one of Keywords.
    /// </remarks>
    internal static class UnityLogCapture
    {
        /// <summary>
        /// Caps each queue on entry, and also caps how many entries one flush takes from a queue.
        /// </summary>
        private const int MaxQueued = 3000;
        /// <summary>
        /// The Unity cap counts distinct lines after grouping, while the BepInEx cap counts raw
        /// messages. The surplus is summed into one extra line.
        /// </summary>
        private const int MaxUnityLinesPerFlush = 40;
        private const int MaxBepInExLinesPerFlush = 300;
        /// <summary>
        /// The length limits apply after trimming and masking, and Limit appends "..." beyond them,
        /// so a written Unity message can reach 263 characters.
        /// </summary>
        private const int MaxUnityLength = 260;
        private const int MaxBepInExLength = 1500;
        /// <summary>
        /// The messages UnityLogs.log keeps.
        /// </summary>
        /// <remarks>
        /// A game writes thousands of Debug.Log lines a session and nearly
        /// all of them are noise. Errors, exceptions and asserts are always
        /// kept; any other message must contain one of these, which concern
        /// networked objects and the connection.
        /// </remarks>
        private static readonly string[] Keywords = new string[]
        {
            "RPC",
            "PhotonView",
            "DefaultPool",
            "Photon",
            "Ev Destroy",
            "Instantiate",
            "OnEvent",
            "Master",
            "Kicked",
            "Disconnected",
        };
        /// <summary>
        /// Matches are replaced with "[id]" in both files before the length limits apply.
        /// </summary>
        private static readonly Regex SteamId = new Regex("7656119\\d{10}", RegexOptions.Compiled);
        private static readonly ConcurrentQueue<Entry> UnityQueue = new ConcurrentQueue<Entry>();
        private static readonly ConcurrentQueue<Entry> BepInExQueue = new ConcurrentQueue<Entry>();
        private static readonly object FileSync = new object();
        /// <summary>
        /// Running estimates of each queue's length. Each is raised before an entry is queued,
        /// lowered when the entry is refused or dequeued, and reset to zero when a lobby ends.
        /// </summary>
        private static int unityQueued;
        private static int bepinexQueued;
        /// <summary>
        /// Volatile because the callbacks read these on whichever thread logs, while SetLobby
        /// writes them.
        /// </summary>
        private static volatile bool inLobby;
        private static volatile string lobbyFolder;
        /// <summary>
        /// Stops a second Start from subscribing twice, and a Stop without Start from
        /// unsubscribing.
        /// </summary>
        private static bool hooked;
        private static BepInExListener listener;
        private static bool failureReported;

        /// <summary>
        /// A null config entry counts as enabled.
        /// </summary>
        private static bool UnityEnabled
        {
            get { return BadScoutWatcherPlugin.ConfigLogUnityMessages == null ||
                    BadScoutWatcherPlugin.ConfigLogUnityMessages.Value; }
        }

        private static bool BepInExEnabled
        {
            get { return BadScoutWatcherPlugin.ConfigLogBepInExMessages == null ||
                    BadScoutWatcherPlugin.ConfigLogBepInExMessages.Value; }
        }

        /// <summary>
        /// Starts receiving Unity and BepInEx messages.
        /// </summary>
        public static void Start()
        {
            if (hooked)
            {
                return;
            }
            hooked = true;
            // The Unity hook stays attached even if adding the BepInEx listener throws. In that
            // case listener is null and Stop skips removing it.
            Application.logMessageReceivedThreaded += OnUnityLog;
            try
            {
                listener = new BepInExListener();
                BepInEx.Logging.Logger.Listeners.Add(listener);
            }
            catch
            {
                listener = null;
            }
        }

        /// <summary>
        /// Stops receiving Unity and BepInEx messages.
        /// </summary>
        public static void Stop()
        {
            if (!hooked)
            {
                return;
            }
            hooked = false;
            Application.logMessageReceivedThreaded -= OnUnityLog;
            try
            {
                if (listener != null)
                {
                    BepInEx.Logging.Logger.Listeners.Remove(listener);
                }
            }
            catch
            {
            }
            listener = null;
        }

        /// <summary>
        /// Begins or ends capture for the current session.
        /// </summary>
        /// <param name="folder">The lobby folder, or null to end capture.</param>
        /// <remarks>
        /// Any remaining messages are discarded when the lobby ends.
        /// </remarks>
        public static void SetLobby(string folder)
        {
            if (folder == null)
            {
                // inLobby is cleared before draining so the callbacks stop adding entries. The
                // counters are then zeroed to match the emptied queues.
                inLobby = false;
                lobbyFolder = null;
                Entry ignored;
                while (UnityQueue.TryDequeue(out ignored))
                {
                }
                while (BepInExQueue.TryDequeue(out ignored))
                {
                }
                unityQueued = 0;
                bepinexQueued = 0;
                return;
            }
            // The folder is stored before inLobby turns true, so an entry queued for the new lobby
            // already has a folder. Clearing failureReported allows one warning per lobby.
            failureReported = false;
            lobbyFolder = folder;
            inLobby = true;
        }

        /// <summary>
        /// The name of the current session's Unity log, or null when it is not
        /// being written.
        /// </summary>
        public static string CurrentUnityFileName
        {
            // Returns null outside a lobby or when the matching setting is off.
            get { return lobbyFolder != null && UnityEnabled ? "UnityLogs.log" : null; }
        }

        /// <summary>
        /// The name of the current session's BepInEx log, or null when it is
        /// not being written.
        /// </summary>
        public static string CurrentBepInExFileName
        {
            get { return lobbyFolder != null && BepInExEnabled ? "BepInExLogs.log" : null; }
        }

        /// <summary>
        /// stackTrace is not used; only the message, its type and the local time are kept.
        /// Exceptions are swallowed so none propagate back into Unity's logging call.
        /// </summary>
        private static void OnUnityLog(string condition, string stackTrace, LogType type)
        {
            try
            {
                if (!inLobby || string.IsNullOrEmpty(condition))
                {
                    return;
                }
                bool important = type == LogType.Error || type == LogType.Exception ||
                                 type == LogType.Assert;
                if (!important && !MatchesKeyword(condition))
                {
                    return;
                }
                // Incrementing before checking reserves a slot without a lock. Example: with 3000
                // queued, the next message raises the counter to 3001, lowers it back and is
                // dropped.
                if (Interlocked.Increment(ref unityQueued) > MaxQueued)
                {
                    Interlocked.Decrement(ref unityQueued);
                    return;
                }
                UnityQueue.Enqueue(new Entry
                {
                    Text = condition,
                    Time = DateTime.Now.ToString("HH:mm:ss"),
                    Kind = type.ToString(),
                });
            }
            catch
            {
            }
        }

        private static bool MatchesKeyword(string text)
        {
            for (int i = 0; i < Keywords.Length; i++)
            {
                // This is a case-insensitive substring search, so a keyword inside a longer word
                // also matches.
                if (text.IndexOf(Keywords[i], StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Time is formatted when the entry is queued. Kind is the LogType name for Unity entries
        /// and "log" for BepInEx ones.
        /// </summary>
        private struct Entry
        {
            public string Text;
            public string Time;
            public string Kind;
        }

        /// <summary>
        /// Writes queued messages. Returns silently if there are not any.
        /// </summary>
        public static void Flush()
        {
            // lobbyFolder is read once, so a SetLobby(null) during the flush cannot change the
            // path midway.
            string folder = lobbyFolder;
            if (folder == null)
            {
                return;
            }
            try
            {
                // A disabled queue is not touched here. Its entries stay until the lobby ends, and
                // once the cap is reached new ones are refused.
                if (UnityEnabled && !UnityQueue.IsEmpty)
                {
                    FlushUnity(folder);
                }
                if (BepInExEnabled && !BepInExQueue.IsEmpty)
                {
                    FlushBepInEx(folder);
                }
            }
            catch (Exception ex)
            {
                // Entries already taken from a queue before the failure are not put back.
                ReportFailure(ex);
            }
        }

        private static void FlushUnity(string folder)
        {
            // Repeats of a line are counted instead of written.
            List<string> order = new List<string>();
            Dictionary<string, int> counts = new Dictionary<string, int>();
            Dictionary<string, string> times = new Dictionary<string, string>();
            int taken = 0;
            Entry entry;
            while (taken < MaxQueued && UnityQueue.TryDequeue(out entry))
            {
                taken++;
                Interlocked.Decrement(ref unityQueued);
                // The key joins Kind and the cleaned text, so one message logged at two types
                // stays as two lines, each written with the first time it was seen. LogType names
                // contain no '|', so the first '|' splits the key back into type and text.
                string line = entry.Kind + "|" + CleanUnity(entry.Text);
                int count;
                if (counts.TryGetValue(line, out count))
                {
                    counts[line] = count + 1;
                }
                else
                {
                    counts[line] = 1;
                    order.Add(line);
                    times[line] = entry.Time;
                }
            }
            StringBuilder text = new StringBuilder();
            int listed = 0;
            int unlisted = 0;
            // Example: with 50 distinct lines where the last ten each appeared twice, 40 lines are
            // listed and 20 more are reported as not listed.
            foreach (string line in order)
            {
                if (listed >= MaxUnityLinesPerFlush)
                {
                    unlisted += counts[line];
                    continue;
                }
                listed++;
                int split = line.IndexOf('|');
                int count = counts[line];
                text.Append('[').Append(times[line]).Append("] ")
                    .Append(line.Substring(0, split)).Append(" | ")
                    .Append(line.Substring(split + 1));
                if (count > 1)
                {
                    text.Append(" (x").Append(count).Append(')');
                }
                text.AppendLine();
            }
            if (unlisted > 0)
            {
                text.Append('[').Append(DateTime.Now.ToString("HH:mm:ss")).Append("] ")
                    .Append(unlisted).AppendLine(" more Unity message(s) not listed " +
                                                 "(too many at once)");
            }
            Append(folder, "UnityLogs.log", text.ToString());
        }

        private static void FlushBepInEx(string folder)
        {
            StringBuilder text = new StringBuilder();
            int taken = 0;
            int unlisted = 0;
            Entry entry;
            // BepInEx messages are not grouped. The first 300 are written in order, and the rest
            // taken in this flush are only counted.
            while (taken < MaxQueued && BepInExQueue.TryDequeue(out entry))
            {
                taken++;
                Interlocked.Decrement(ref bepinexQueued);
                if (taken > MaxBepInExLinesPerFlush)
                {
                    unlisted++;
                    continue;
                }
                text.Append('[').Append(entry.Time).Append("] ")
                    .AppendLine(Limit(SteamId.Replace(entry.Text, "[id]"), MaxBepInExLength));
            }
            if (unlisted > 0)
            {
                // Uses millisecond time like the BepInEx entries, while the Unity summary uses
                // whole seconds.
                text.Append('[').Append(DateTime.Now.ToString("HH:mm:ss.fff")).Append("] ")
                    .Append(unlisted).AppendLine(" more BepInEx message(s) not listed " +
                                                 "(too many at once)");
            }
            Append(folder, "BepInExLogs.log", text.ToString());
        }

        private static string CleanUnity(string text)
        {
            // Only the first line of a Unity message is kept.
            int lineBreak = text.IndexOfAny(new[] { '\r', '\n' });
            if (lineBreak >= 0)
            {
                text = text.Substring(0, lineBreak);
            }
            // Masking happens before truncation, so an id near the cut is replaced whole rather
            // than left partly visible.
            return Limit(SteamId.Replace(text, "[id]"), MaxUnityLength);
        }

        private static string Limit(string text, int max)
        {
            // Example: a 300-character Unity line becomes its first 260 characters followed by
            // "...".
            return text.Length > max ? text.Substring(0, max) + "..." : text;
        }

        private static void Append(string folder, string fileName, string text)
        {
            if (text.Length == 0)
            {
                return;
            }
            // The lock serialises appends from concurrent Flush calls. The folder is created on
            // every write in case it does not exist yet.
            lock (FileSync)
            {
                Directory.CreateDirectory(folder);
                File.AppendAllText(Path.Combine(folder, fileName), text);
            }
        }

        private static void ReportFailure(Exception ex)
        {
            if (failureReported)
            {
                return;
            }
            failureReported = true;
            // This Warning-type message matches none of the Keywords unless ex.Message adds one,
            // so OnUnityLog normally does not capture it.
            Debug.LogWarning("[BadScoutWatcher] Unity/BepInEx lobby logs could not be written: " +
                             ex.Message);
        }

        private sealed class BepInExListener : ILogListener
        {
            public void LogEvent(object sender, LogEventArgs eventArgs)
            {
                try
                {
                    // Uses the same lobby gate and counter cap as OnUnityLog, but keeps every
                    // message with no keyword filter.
                    if (!inLobby || eventArgs == null)
                    {
                        return;
                    }
                    if (Interlocked.Increment(ref bepinexQueued) > MaxQueued)
                    {
                        Interlocked.Decrement(ref bepinexQueued);
                        return;
                    }
                    // The level is padded to 7 characters and the source right-aligned in 10,
                    // followed by the data. A missing source shows as "?".
                    string source = eventArgs.Source != null ? eventArgs.Source.SourceName : "?";
                    BepInExQueue.Enqueue(new Entry
                    {
                        Text = string.Format("[{0,-7}:{1,10}] {2}",
                                             eventArgs.Level, source, eventArgs.Data),
                        Time = DateTime.Now.ToString("HH:mm:ss.fff"),
                        Kind = "log",
                    });
                }
                catch
                {
                }
            }

            /// <summary>
            /// The listener holds nothing that needs releasing.
            /// </summary>
            public void Dispose()
            {
            }
        }
    }
}
