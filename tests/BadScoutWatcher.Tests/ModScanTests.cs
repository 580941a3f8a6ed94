/*
 * Drives the mod scan through scripted host runs and checks what it writes to the console output
 * and the lobby log. The tests cover the local plugin list and the property that publishes it,
 * lists read from other players' properties and RPCs, and cheat markers with auto-kick. They also
 * cover the known-mods file, keys learned from installed plugin DLLs, and the behaviour with
 * sharing and kicking off. Each test starts its own run and only reads the finished text.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace BadScoutWatcher.Tests
{
    public class ModScanTests
    {
        [Fact]
        public void ModScanListsOwnModsPublishesThemAndReadsOtherPlayersAfterItsDelay()
        {
            HostRun run = HostRun.Start("ModScanLobby");
            // The lobby log is read once into a local, so every assertion below searches the same
            // text.
            string log = run.LobbyLog;
            // The scan waits for its start delay, then names the plugins the loader gave it.
            int delay = run.Output.IndexOf("before the scan delay");
            // IndexOf returns -1 when the text is missing, so the delay >= 0 check is needed:
            // without it, any found mod-list line would count as later than a missing delay
            // message.
            Assert.True(delay >= 0 && run.Output.IndexOf("[ModScan] You have 1 mod(s): BadScoutWatcher 2.0.2") > delay);
            // The exact property string the scan publishes for the local player is pinned here, so
            // any change to its layout breaks this assertion.
            Assert.Contains("prop Me BSW=1;1;BadScoutWatcher 2.0.2", run.Output);
            Assert.Contains("MODS     Ace (actor 2) | Mods: 1 identified (MoreHatsColor) + 1 unidentified signal(s) (rpc RPC_HatSync)", log);
            Assert.Contains("MODS     Bob (actor 3) | shared list: 2 mod(s) | MoreHats 1.0, Emotes 2.1", log);
            // No shared-list line may appear for Dan, while Bob's above shows the count and names
            // of his list.
            Assert.DoesNotContain("Dan (actor 4) | shared list", log);
            Assert.Contains("CHEATMOD Eve (actor 5) | Cherry cheat user | marker property 'CherryUser'", log);
            // One cheat marker must lead to both an AUTOKICK log line and the on-screen label
            // checked next.
            Assert.Contains("AUTOKICK Eve (actor 5) | uses a known cheat mod (Cherry cheat user)", log);
            Assert.Contains("label \"Auto-kicked Eve\"", run.Output);
            Assert.Contains("label \"•  rpc RPC_HatSync\"", run.Output);
        }

        [Fact]
        public void APlayerGivenTheActorNumberOfACheatModUserWhoLeftStartsClean()
        {
            HostRun run = HostRun.Start("ModScanTwoLobbies");
            // Each lobby writes its own BSWLogs.log somewhere below BSWLobbyLogs, so all such
            // files are found with AllDirectories and joined into one text.
            string logs = string.Concat(Directory.GetFiles(Path.Combine(run.Game, "BepInEx", "BSWLobbyLogs"), "BSWLogs.log", SearchOption.AllDirectories).Select(File.ReadAllText));
            // Eve and Dan both carry actor number 3, in different lobbies; Dan gets a PROPS line,
            // and the absence of any AUTOKICK shows Eve's cheat flag was not carried over to him.
            Assert.Contains("CHEATMOD Eve (actor 3) | Cherry cheat owner", logs);
            Assert.Contains("PROPS    Dan (actor 3)", logs);
            Assert.DoesNotContain("AUTOKICK", logs);
        }

        [Fact]
        public void KnownModsFileNamesPropertiesRpcsAndHostPluginIds()
        {
            HostRun run = HostRun.Start("ModScanKnownModsFile");
            string log = run.LobbyLog;
            // The comment and the line without '=' are skipped.
            Assert.Contains("1 RPC name(s), 1 property key(s), 1 plugin id(s)", run.Output);
            // Ace is named by two friendly mod names taken from the known-mods file.
            Assert.Contains("MODS     Ace (actor 3) | Mods: 2 identified (Emote Wheel, Hat Pack)", log);
            Assert.Contains("host plugin list (PEAKLib.Core): 2 plugin(s) | Hat Pack, PEAK-MX", log);
            // The host's own plugin list can raise a CHEATMOD report, yet no AUTOKICK line may
            // follow.
            Assert.Contains("CHEATMOD Host (actor 1) | PEAK-MX is in the host's plugin list", log);
            Assert.DoesNotContain("AUTOKICK", log);
        }

        [Fact]
        public void KeysReadFromAnInstalledModDllNameThatModOnOtherPlayers()
        {
            HostRun run = HostRun.Start("ModScanInstalledModKeys");
            string log = run.LobbyLog;
            Assert.Contains("You have 2 mod(s): BadScoutWatcher 2.0.2, Glow Trail 1.2.0", run.Output);
            // The learned key is written both to the learned-mods file and to the known-mods file
            // under BepInEx/config.
            Assert.Contains("prop: gtx_tint = Glow Trail", run.Read("BepInEx/config", "BadScoutWatcher.LearnedMods.txt"));
            Assert.Contains("prop: gtx_tint = Glow Trail", run.Read("BepInEx/config", "BadScoutWatcher.KnownMods.txt"));
            Assert.Contains("MODS     Ace (actor 2) | Mods: 1 identified (Glow Trail)", log);
            Assert.Contains("MODS     Bob (actor 3) | Mods: 1 identified (zq_other)", log);
        }

        [Fact]
        public void WithSharingAndCheatModKickOffCheatMarkersAreOnlyReported()
        {
            HostRun run = HostRun.Start("ModScanRulesOff");
            string log = run.LobbyLog;
            // With sharing off, the local list is never published as a property.
            Assert.DoesNotContain("prop Me BSW", run.Output);
            Assert.Contains("CHEATMOD Eve (actor 2) | Cherry cheat user", log);
            Assert.Contains("CHEATMOD Ned (actor 3) | PeakConsole user (admin console)", log);
            // Markers are still reported as CHEATMOD, but neither a kick nor a ban line is
            // written.
            Assert.DoesNotContain("AUTOKICK", log);
            Assert.DoesNotContain("BAN ", log);
        }
    }
}
