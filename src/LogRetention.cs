/*
 * Deletes lobby logs that are older than the Logging/KeepLogDays setting; 0 keeps everything. It
 * runs when the plugin loads, before each new lobby folder is made, and whenever the setting
 * changes. Only "LobbyLog ..." folders directly under BepInEx/BSWLobbyLogs are considered, and
 * only the log files this mod writes there are deleted. A folder's age comes from the date and
 * minute in its name, which LobbyLogger sets when the lobby starts; a folder whose name holds no
 * readable date falls back to its last write time. The folder itself is removed only once it is
 * empty, so anything else a user put in it survives, and the folder of the open lobby is never
 * touched. Errors are reported to the Unity log once and never stop the caller.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

namespace BadScoutWatcher
{
    /// <summary>
    /// Removes lobby log folders older than the configured number of days.
    /// </summary>
    internal static class LogRetention
    {
        /// <summary>
        /// The files LobbyLogger and UnityLogCapture write into a lobby folder.
        /// </summary>
        private static readonly string[] OwnFiles = { "BSWLogs.log", "UnityLogs.log", "BepInExLogs.log" };

        /// <summary>
        /// Matches LobbyLogger's folder names, e.g. "LobbyLog 2025-03-14_21-07" or
        /// "LobbyLog 2025-03-14_21-07 (2)".
        /// </summary>
        private static readonly Regex FolderName = new Regex(@"^LobbyLog (\d{4}-\d{2}-\d{2}_\d{2}-\d{2})(?: \(\d+\))?$");

        private static bool failureReported;

        /// <summary>
        /// Deletes every lobby log folder older than KeepLogDays days.
        /// </summary>
        public static void Run()
        {
            try
            {
                // Without the setting, or with 0, nothing is deleted.
                int days = BadScoutWatcherPlugin.ConfigKeepLogDays != null ? BadScoutWatcherPlugin.ConfigKeepLogDays.Value : 0;
                string root = LobbyLogger.LogDirectory;
                if (days <= 0 || !Directory.Exists(root))
                    return;

                DateTime cutoff = DateTime.Now.AddDays(-days);
                string open = LobbyLogger.CurrentFolder;
                foreach (string folder in Directory.GetDirectories(root, "LobbyLog *"))
                {
                    if (open != null && string.Equals(Path.GetFullPath(folder), Path.GetFullPath(open), StringComparison.OrdinalIgnoreCase))
                        continue;
                    if (FolderTime(folder) >= cutoff)
                        continue;
                    DeleteFolder(folder);
                }
            }
            catch (Exception ex)
            {
                ReportFailure(ex);
            }
        }

        /// <summary>
        /// When the lobby of this folder started: the date in its name, else its last write time.
        /// The name is read in the current culture's calendar, the one LobbyLogger writes it in.
        /// </summary>
        private static DateTime FolderTime(string folder)
        {
            Match match = FolderName.Match(Path.GetFileName(folder));
            DateTime started;
            if (match.Success && DateTime.TryParseExact(match.Groups[1].Value, "yyyy-MM-dd_HH-mm",
                CultureInfo.CurrentCulture, DateTimeStyles.None, out started))
            {
                return started;
            }
            return Directory.GetLastWriteTime(folder);
        }

        /// <summary>
        /// Deletes this mod's files in the folder, then the folder if nothing else is left in it.
        /// </summary>
        private static void DeleteFolder(string folder)
        {
            try
            {
                foreach (string name in OwnFiles)
                {
                    string file = Path.Combine(folder, name);
                    if (File.Exists(file))
                        File.Delete(file);
                }
                if (Directory.GetFileSystemEntries(folder).Length == 0)
                    Directory.Delete(folder, false);
            }
            catch (Exception ex)
            {
                // One folder that cannot be deleted, e.g. a file open elsewhere, does not stop
                // the others.
                ReportFailure(ex);
            }
        }

        private static void ReportFailure(Exception ex)
        {
            // Only the first failure is reported, so a locked folder does not flood the log on
            // every lobby.
            if (failureReported)
                return;
            failureReported = true;
            Debug.LogWarning("[BadScoutWatcher] Old lobby logs could not be deleted: " + ex.Message);
        }
    }
}
