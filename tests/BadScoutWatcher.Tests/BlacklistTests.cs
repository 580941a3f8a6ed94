/*
 * Runs three named scenarios of the host example through HostRun and checks what the blacklist
 * feature leaves behind: lobby log lines, console output and the BadScoutWatcher.blacklist.txt
 * file under BepInEx/config, where players are stored as P|id|name|… lines and mods as M| lines.
 */
using Xunit;

namespace BadScoutWatcher.Tests
{
    public class BlacklistTests
    {
        [Fact]
        public void BlacklistTabCardAndModsPageAddPlayersAndModsAndTheHostKicksThem()
        {
            HostRun run = HostRun.Start("BlacklistTab");
            string log = run.LobbyLog;
            // Adding a player by name fails when no player, or more than one, has that name; these
            // messages go to the console output, not to the lobby log.
            Assert.Contains("No player with that name is in the lobby.", run.Output);
            Assert.Contains("More than one player here has that name.", run.Output);
            Assert.Contains("BLACKLIST added Bob", log);
            Assert.Contains("KICK     Bob (actor 2)", log);
            Assert.Contains("BLACKLIST kicking Zed (actor 6) | blacklisted player", log);
            Assert.Contains("BLACKLIST kicking Ace (actor 5) | blacklisted mod: Glow Trail 1.2.0", log);
            Assert.Contains("BLACKLIST kicking Sam (actor 3) | blacklisted player", log);
            // From the first BLACKLIST line on, the log must never name the Sam who is actor 4, so
            // only actor 3 is removed.
            Assert.DoesNotContain("Sam (actor 4) |", log.Substring(log.IndexOf("BLACKLIST")));
            string file = run.Read("BepInEx/config", "BadScoutWatcher.blacklist.txt");
            Assert.Contains("P|76561190000000002|Bob|", file);
            Assert.Contains("P|76561190000000009|Zed|", file);
            Assert.Contains("P|76561190000000003|Sam|", file);
            Assert.Contains("M|Glow Trail 1.2.0", file);
        }

        [Fact]
        public void BlacklistFileIsReadOnStartWarnsAsClientAndBansAsHost()
        {
            HostRun run = HostRun.Start("BlacklistFile");
            string log = run.LobbyLog;
            // While this side is a client, a listed player or mod is only logged with the reason
            // it stays; the BAN lines below come when the host acts on the same file.
            Assert.Contains("BLACKLIST Ned (actor 3) | blacklisted player | not removed: only the host can remove players", log);
            Assert.Contains("BLACKLIST Ace (actor 4) | blacklisted mod: Glow Trail 1.2.0 | not removed", log);
            Assert.Contains("BAN      Ned (actor 3)", log);
            Assert.Contains("BAN      Ace (actor 4)", log);
            Assert.DoesNotContain("Bob (actor 5) | blacklisted", log);
            // Written back in its format: the name follows the player, the unknown line is dropped.
            Assert.Contains("P|76561190000000007|Ned|2026-01-02\nM|Glow Trail\n", run.Read("BepInEx/config", "BadScoutWatcher.blacklist.txt").Replace("\r", ""));
        }

        [Fact]
        public void OldEnabledSwitchOffTurnsBothListsOffOnce()
        {
            // A false value in the older single switch is carried over to both newer switches, and
            // with both off no blacklist line is logged at all.
            HostRun run = HostRun.Start("BlacklistOldSwitchOff");
            Assert.Contains("PlayersEnabled = false", run.Output);
            Assert.Contains("ModsEnabled = false", run.Output);
            Assert.DoesNotContain("BLACKLIST", run.LobbyLog);
        }
    }
}
