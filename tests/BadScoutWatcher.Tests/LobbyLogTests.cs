/*
 * Checks the per-lobby log folders, the capture of engine and loader messages, the Logs tab and
 * its export, retention and the redaction of ids and addresses. Most tests run scenarios through
 * HostRun and inspect files under the game folder it used. The last three call code in this
 * process instead: LogRetention's private FolderTime through reflection, and
 * LogRedactor.CleanForExport directly.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace BadScoutWatcher.Tests
{
    /// <summary>Lobby log, log capture, Logs tab, export, retention and cleaning (jobs L5-L9).</summary>
    public class LobbyLogTests
    {
        /// <summary>
        /// Folder names carry a yyyy-MM-dd_HH-mm stamp, so sorting by name puts the earlier lobby
        /// first.
        /// </summary>
        private static string[] LobbyFolders(HostRun run) =>
            Directory.GetDirectories(Path.Combine(run.Game, "BepInEx", "BSWLobbyLogs"), "LobbyLog *").OrderBy(f => f).ToArray();

        [Fact]
        public void EachLobbyGetsItsOwnFolderAndResultBlock()
        {
            HostRun run = HostRun.Start("LobbyLogTwoLobbies");
            string[] folders = LobbyFolders(run);
            Assert.Equal(2, folders.Length);
            string first = File.ReadAllText(Path.Combine(folders[0], "BSWLogs.log"));
            string second = File.ReadAllText(Path.Combine(folders[1], "BSWLogs.log"));
            // The ^ requires the SESSION header, with its bracketed timestamp, to be the very
            // first text of the file.
            Assert.Matches(@"^\[\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\] SESSION  BadScoutWatcher v2\.0\.2 \| lobby ""Lobby1"" \| you are the host", first);
            Assert.Contains("LEAVE    Cat (actor 3) | last threat 0%", first);
            Assert.Contains("==================== LOBBY RESULT ====================", first);
            // Both other players were seen, and both count as clean.
            Assert.Contains("other players seen: 2 | likely cheating: 0 | flagged: 0 | clean: 2", first);
            Assert.Contains("SESSION  Ended: Left the lobby", first);
            Assert.Contains("lobby \"Lobby2\" | you are a client", second);
            Assert.Contains("PRESENT  Host (actor 1) | id #", second);
            Assert.Contains("==================== LOBBY RESULT ====================", second);
            Assert.Contains("SESSION  Ended: Plugin unloaded", second);
            // Two lobbies in the same minute: the second folder is numbered.
            if (Path.GetFileName(folders[1]).StartsWith(Path.GetFileName(folders[0])))
                Assert.EndsWith(" (2)", folders[1]);
        }

        [Fact]
        public void EngineAndLoaderMessagesOfTheLobbyAreCapturedWithoutIds()
        {
            HostRun run = HostRun.Start("LobbyLogCapture");
            string unity = run.Read("BepInEx/BSWLobbyLogs", "UnityLogs.log");
            string loader = run.Read("BepInEx/BSWLobbyLogs", "BepInExLogs.log");
            // Ids inside captured messages are replaced with [id].
            Assert.Contains("] Error | NullReferenceException in OtherMod for [id]", unity);
            Assert.Contains("] Log | Received RPC for an unknown PhotonView", unity);
            // Messages from outside the lobby must not reach the lobby's capture files.
            Assert.DoesNotContain("apples", unity);
            Assert.DoesNotContain("Before the lobby", unity);
            Assert.Contains("[Warning:  OtherMod] OtherMod saw player [id]", loader);
            // No raw account id may remain in either capture file.
            Assert.DoesNotContain("7656119", unity + loader);
        }

        [Fact]
        public void LogsTabShowsTheLobbiesAndExportWritesACleanedCopy()
        {
            HostRun run = HostRun.Start("LobbyLogViewerExport");
            Assert.Contains("button \"▼ 2099-01-02_10-00\"", run.Output);
            // The Logs tab shows the stored text unchanged, with its id and address.
            Assert.Contains("SESSION old lobby with 76561190000000009 from 10.1.2.3", run.Output);
            Assert.Contains("Saved: BSWLobbyLogs/Shared/LobbyLog 2099-01-02_10-00", run.Output);
            string shared = run.Read("BepInEx/BSWLobbyLogs/Shared/LobbyLog 2099-01-02_10-00", "BSWLogs.log");
            // The exported copy under Shared has the id and address replaced.
            Assert.Contains("SESSION old lobby with [id] from [ip]", shared);
        }

        [Fact]
        public void RetentionDeletesOnlyOldLobbyLogsAndCleanLogsHidesAddresses()
        {
            HostRun run = HostRun.Start("LobbyLogRetention");
            string logs = Path.Combine(run.Game, "BepInEx", "BSWLobbyLogs");
            // The old folder loses its log files but keeps the other file, notes.txt, and so the
            // folder itself stays.
            Assert.False(File.Exists(Path.Combine(logs, "LobbyLog 2020-01-02_10-00", "BSWLogs.log")));
            Assert.False(File.Exists(Path.Combine(logs, "LobbyLog 2020-01-02_10-00", "UnityLogs.log")));
            Assert.True(File.Exists(Path.Combine(logs, "LobbyLog 2020-01-02_10-00", "notes.txt")));
            // A folder holding nothing but old logs is removed entirely.
            Assert.False(Directory.Exists(Path.Combine(logs, "LobbyLog 2020-01-03_10-00")));
            Assert.True(File.Exists(Path.Combine(logs, "LobbyLog 2099-01-02_10-00", "BSWLogs.log")));
            // Future-dated folders and copies under Shared are not touched by retention.
            Assert.True(File.Exists(Path.Combine(logs, "Shared", "LobbyLog 2020-01-02_10-00", "BSWLogs.log")));
            // Picks this run's log by the current year while excluding Shared; Single fails if
            // more than one matches.
            string log = File.ReadAllText(Directory.GetFiles(logs, "BSWLogs.log", SearchOption.AllDirectories).Single(f => f.Contains(System.DateTime.Now.Year + "-") && !f.Contains("Shared")));
            Assert.Contains("JOIN     Bob [ip] (actor 2)", log);
        }

        /// <summary>A folder name written in a culture's own calendar reads back as the same time.</summary>
        [Fact]
        public void RetentionReadsAFolderDateInTheCalendarItWasWrittenIn()
        {
            // FolderTime is private and static, so it is reached through reflection.
            MethodInfo folderTime = typeof(LogRetention).GetMethod("FolderTime", BindingFlags.NonPublic | BindingFlags.Static);
            CultureInfo before = CultureInfo.CurrentCulture;
            try
            {
                var started = new DateTime(2026, 3, 14, 21, 7, 0);
                // ar-SA defaults to the Umm al-Qura calendar and th-TH to the Thai Buddhist one,
                // so the stamp is not written with a Gregorian year; in th-TH, 2026 is written as
                // 2569.
                foreach (string culture in new[] { "ar-SA", "th-TH" })
                {
                    CultureInfo.CurrentCulture = new CultureInfo(culture);
                    // ToString writes the stamp in the current culture's calendar, and FolderTime
                    // must read it back as the same instant.
                    Assert.Equal(started, folderTime.Invoke(null, new object[] { "LobbyLog " + started.ToString("yyyy-MM-dd_HH-mm") }));
                }
            }
            finally
            {
                // Restores the culture so later tests on this thread do not run under a foreign
                // calendar.
                CultureInfo.CurrentCulture = before;
            }
        }

        [Fact]
        public void KeepLogDaysZeroKeepsEverythingAndCleanLogsOffKeepsTheText()
        {
            // KeepLogDays 0 must leave the 2020 log in place, and CleanLogs false must keep the
            // address in the player's name.
            HostRun run = HostRun.Start(
                "file \"BepInEx/BSWLobbyLogs/LobbyLog 2020-01-02_10-00/BSWLogs.log\" old\n" +
                "config Logging KeepLogDays 0\nconfig Privacy CleanLogs false\n" +
                "join host Lobby1 Me 76561190000000001\nplayer \"Bob 192.168.1.20\" 76561190000000002\nwait 0.3\n");
            string logs = Path.Combine(run.Game, "BepInEx", "BSWLobbyLogs");
            Assert.True(File.Exists(Path.Combine(logs, "LobbyLog 2020-01-02_10-00", "BSWLogs.log")));
            Assert.Contains("JOIN     Bob 192.168.1.20 (actor 2)", string.Concat(Directory.GetFiles(logs, "BSWLogs.log", SearchOption.AllDirectories).Select(File.ReadAllText)));
        }

        [Fact]
        public void RedactorHidesUserFoldersAddressesAndIdsButKeepsHarmlessNumbers()
        {
            Assert.Equal("C:\\Users\\<user>\\x and /home/<user>/y", LogRedactor.CleanForExport("C:\\Users\\alice\\x and /home/bob/y"));
            // The Public folder is not a user name, so it is kept.
            Assert.Equal("C:\\Users\\Public\\x", LogRedactor.CleanForExport("C:\\Users\\Public\\x"));
            // Only the first address is replaced; loopback, 10.x, a Version= number and a
            // five-part number are kept.
            Assert.Equal("[ip] 127.0.0.1 10.1.0.0 Version=1.2.3.4 1.2.3.4.5", LogRedactor.CleanForExport("8.8.8.8 127.0.0.1 10.1.0.0 Version=1.2.3.4 1.2.3.4.5"));
            // The full-length id becomes [id], while the shorter number with the same prefix is
            // kept.
            Assert.Equal("[id] 7656119123", LogRedactor.CleanForExport("76561190000000002 7656119123"));
        }
    }
}
