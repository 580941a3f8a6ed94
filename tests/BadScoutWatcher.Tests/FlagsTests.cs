/*
 * Checks flagging, auto-kick, kick and ban, and mute by running named scenarios through HostRun in
 * a separate process and matching exact lines in the lobby log and in the printed output. The
 * expected lines keep the log's padded columns, so "FLAG     " and "KICK     " must match
 * character for character. The last test runs in this process instead: it points the plugin at a
 * fresh temp folder, joins a room through the stub PhotonHost and calls ExecuteKick directly.
 */
using System.IO;
using System.Text.RegularExpressions;
using BepInEx;
using Photon.Pun;
using Xunit;

namespace BadScoutWatcher.Tests
{
    /// <summary>Flags, auto-kick, kick and ban, mute (jobs L1-L4).</summary>
    public class FlagsTests
    {
        [Fact]
        public void TwoTeleportsRaiseThreatToTheCapWithBannerHistoryAndFlagLines()
        {
            HostRun run = HostRun.Start("FlagsThreatAndBanner");
            string log = run.LobbyLog;
            Assert.Contains("FLAG     Bob (actor 2) | Teleport | Low risk | +60 -> threat 60%", log);
            // Each Teleport flag adds 60, but the second reads 100% rather than 120%: 60 + 60 =
            // 120, which is held at 100.
            Assert.Contains("FLAG     Bob (actor 2) | Teleport | Low risk | +60 -> threat 100%", log);
            // The banner pairs the latest increment with the threat it led to.
            Assert.Contains("(+60 · 100%)", run.Output);
            // The History count matches the two Teleport flag lines.
            Assert.Contains("toggle \"History (2)\"", run.Output);
            // Velocity is on but worth 0 points: no flag for Cat.
            Assert.DoesNotContain("Cat (actor 3) | Velocity", log);
            Assert.Contains("Cat -> CLEAN", log);
        }

        [Fact]
        public void AutoKickWaitsOutLagSparesTheTrustedAndKicksOnce()
        {
            HostRun run = HostRun.Start("FlagsAutoKick");
            string log = run.LobbyLog;
            Assert.Contains("TRUSTED  Bob (actor 3) | Velocity observed, score suppressed (trusted)", log);
            // The auto-kick line reports how many flags and how many distinct checks led to the
            // full threat.
            Assert.Contains("threat 100% from 3 flags by 2 different checks", log);
            // Exactly one AUTOKICK line must exist, so the kick is not repeated once the threat
            // stays at 100%.
            Assert.Single(Regex.Matches(log, "AUTOKICK"));
            // Not while lagging (ping 500), then once the lobby is calm.
            Assert.Matches("kicked Bob = False, in room = True\\s+\\[Unity Log\\] \\[BadScoutWatcher\\] BAN requested for Cat", run.Output);
            Assert.Contains("kicked Cat = True, in room = False", run.Output);
            // Bob is trusted, so his observed velocity must never turn into a threat line.
            Assert.DoesNotContain("Bob (actor 3) | threat", log);
        }

        [Fact]
        public void KickAndBanFromTheCardsCloseTheConnectionAndLogIt()
        {
            HostRun run = HostRun.Start("FlagsKickAndBan");
            string log = run.LobbyLog;
            // Bob is out of the room even though his kicked reading stays False, while Cat's reads
            // True.
            Assert.Contains("kicked Bob = False, in room = False", run.Output);
            Assert.Contains("kicked Cat = True, in room = False", run.Output);
            // The KICK line records whether Photon accepted the close request.
            Assert.Contains("KICK     Bob (actor 2) | threat 0% | Photon close accepted: True", log);
            Assert.Contains("BAN      Cat (actor 3) | threat 0%", log);
            Assert.Contains("you removed them from the lobby", log);
        }

        [Fact]
        public void MuteSetsTheGamesFlagAndKeepsItSet()
        {
            HostRun run = HostRun.Start("FlagsMute");
            // Removing "\r" makes the expected multi-line text match on either line-ending style;
            // the sequence is mute Bob, Cat left alone, unmute Bob, mute Bob again.
            Assert.Contains("muted Bob = True\nmuted Cat = False\nmuted Bob = False\nmuted Bob = True", run.Output.Replace("\r", ""));
            Assert.Contains("button \"Unmute\"", run.Output);
            Assert.Contains("MUTE     Bob (actor 2) muted", run.LobbyLog);
        }

        [Fact]
        public void KickAsAClientIsRefusedAndLoggedAsFailed()
        {
            // The card shows no Kick to a client, so the refusal is checked on the routine itself.
            string root = Path.Combine(Path.GetTempPath(), "bsw-kick-" + System.Guid.NewGuid().ToString("N"));
            // Sends the plugin's log folder to this temp root so the log can be found below it
            // afterwards.
            Paths.BepInExRootPath = root;
            // Joins with false as the last argument; the expected FAILED line below shows the
            // plugin then does not see this player as the room host.
            PhotonHost.JoinRoom("Solo", "Me", "76561190000000001", false);
            Photon.Realtime.Player bob = PhotonHost.AddRemotePlayer("Bob", "76561190000000002");
            try
            {
                // Builds a PlayerData by hand with only the name, actor number and network player
                // that the kick routine uses.
                BadScoutWatcherPlugin.ExecuteKick(new BadScoutWatcherPlugin.PlayerData { PlayerName = "Bob", ActorNumber = bob.ActorNumber, NetPlayer = bob }, false);
                // Bob must still be in the room after the refused kick.
                Assert.NotNull(PhotonNetwork.CurrentRoom.GetPlayer(bob.ActorNumber));
                // Ends the session before the log file is read.
                LobbyLogger.EndSession("test over");
                // Searches every subfolder because the log sits in a lobby folder below the root,
                // and takes the first match.
                string log = File.ReadAllText(Directory.GetFiles(root, "BSWLogs.log", SearchOption.AllDirectories)[0]);
                Assert.Contains("KICK     FAILED for Bob (actor 3): you are not the room host", log);
                Assert.DoesNotContain("you removed them", log);
            }
            finally
            {
                // Leaves the room in finally because PhotonNetwork state is static and would
                // otherwise stay joined for later tests in this process.
                PhotonNetwork.LeaveRoom();
            }
        }
    }
}
