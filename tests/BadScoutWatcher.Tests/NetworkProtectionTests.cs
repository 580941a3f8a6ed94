/*
 * Runs the network protection scenarios and looks for three kinds of evidence: property reads
 * showing whether a forged RPC reached the game, BLOCKED and SHIELD lines in the log, and EVIDENCE
 * lines naming the rule that was hit. The tests cover the command rules and the shield's handling
 * of malformed payloads and bursts. They also cover the block on RPCs that neither the game nor a
 * plugin defines, the join grace, host trust, self-warp sightings, and the shield's limits and
 * cooldowns.
 */
using Xunit;

namespace BadScoutWatcher.Tests
{
    /// <summary>Section G of the jobs: network rules, the RPC shield and the unidentified-RPC block.</summary>
    public class NetworkProtectionTests
    {
        [Fact]
        public void G1_ForgedCommandsAreBlockedBeforeTheGameAndComeOutAsHits()
        {
            HostRun run = HostRun.Start("NetworkRules");
            string log = run.LobbyLog;
            // Each read shows game state the blocked call would have changed and did not: Me is
            // not dead, the run timer is still 0, Gus keeps his place. Hal's held item reads
            // empty, so that line ends right at the newline.
            foreach (string effect in new[] { "get Me Character.data._dead = False", "get Me Character.gameWonByForce = False",
                "get Me:player Player.kicked = False", "get @RunManager RunManager.timeSinceRunStarted = 0",
                "get Gus Character.transform.position = (20.00, 0.00, 5.00)", "get Hal Character.data.currentItem = \n" })
                Assert.Contains(effect, run.Output);
            // A BLOCKED line names the RPC method first and then the sender.
            foreach (string blocked in new[] { "RPCA_Die | Bob", "RPCEndGame_ForceWin | Carl", "RPC_GetKicked | Dana",
                "RPC_SyncTime | Eve", "WarpPlayerRPC | Gus", "RPC_SpawnItemInHandMaster | Hal" })
                Assert.Contains("RPC      BLOCKED " + blocked, log);
            // Every rule hit is logged as confirmed evidence with the sender's name and actor
            // number.
            foreach (string hit in new[] { "Bob (actor 2) | Puppeteer", "Carl (actor 3) | Forced run end", "Dana (actor 4) | Kick without being host",
                "Eve (actor 5) | Timer change without being host", "Finn (actor 6) | Impossible push", "Gus (actor 7) | Self-warp",
                "Hal (actor 8) | Spawn request to host" })
                Assert.Contains("EVIDENCE " + hit + " confirmed", log);
            // Ivy's call is logged as having got past the shield.
            Assert.Contains("RPC      SHIELD BYPASSED | Ivy (actor 9)", log);
        }

        [Fact]
        public void G2_MalformedPayloadsAreDroppedBurstsWarnedAndValidCallsArrive()
        {
            string output = HostRun.Start("NetworkShield").Output;
            Assert.Contains("RPC Shield blocked malformed incoming RPC from Bob (actor 2): invalid view id.", output);
            Assert.Contains("RPC Shield blocked malformed incoming RPC from Carl (actor 3): missing RPC method name.", output);
            Assert.Contains("RPC Shield blocked malformed incoming RPC from Dana (actor 4): invalid RPC argument list.", output);
            // Bob's crouch still arrives despite his malformed RPC, and Dana's crouch state stays
            // False.
            Assert.Contains("get Bob CharacterMovement.crouching = True", output);
            Assert.Contains("get Dana CharacterMovement.crouching = False", output);
            // A burst is only warned about: Eve's jump count still reaches 70, so her calls were
            // not dropped.
            Assert.Contains("RPC Shield observed a high RPC rate from Eve (actor 5)", output);
            Assert.Contains("get Eve CharacterMovement.jumps = 70", output);
        }

        [Fact]
        public void G3_AnRpcNoGameOrPluginDefinesIsDropped()
        {
            HostRun run = HostRun.Start("NetworkUnidentified");
            Assert.Contains("RPC      BLOCKED-UNIDENTIFIED RPC_CheatMenuSync | Bob (actor 2) | not the game's and not from a mod you have installed", run.LobbyLog);
            // The game's missing-method error must not appear, showing that the unidentified call
            // was dropped before it reached the game.
            Assert.DoesNotContain("no (non-static) method \"RPC_CheatMenuSync\"", run.Output);
            // Carl's call in the same run still takes effect.
            Assert.Contains("get Carl CharacterMovement.crouching = True", run.Output);
            Assert.DoesNotContain("BLOCKED-UNIDENTIFIED RPC_GlowTrailSync", run.LobbyLog);
        }

        [Fact]
        public void RpcsInsideTheJoinGraceAreNotJudgedAndSwitchedOffBlockingStillFlags()
        {
            HostRun run = HostRun.Start("NetworkGrace");
            string log = run.LobbyLog;
            // Inside the join grace Carl's pass-out call takes effect and is not logged. With
            // blocking off, Bob's call still kills Me, yet an EVIDENCE line is written for it.
            Assert.Contains("get Carl Character.data.passedOut = True", run.Output);
            Assert.Contains("get Me Character.data._dead = True", run.Output);
            Assert.DoesNotContain("BLOCKED", log);
            Assert.DoesNotContain("RPCA_PassOut", log);
            Assert.Contains("EVIDENCE Bob (actor 2) | Puppeteer confirmed | made Me die", log);
        }

        [Fact]
        public void TheHostAndTheRecentHostAreTrustedOthersAreBlocked()
        {
            HostRun run = HostRun.Start("NetworkHostGrace");
            string log = run.LobbyLog;
            // The timer values show which calls got through: 100 and 200 are applied, 300 is not.
            Assert.Contains("timeSinceRunStarted = 100", run.Output);
            Assert.DoesNotContain("timeSinceRunStarted = 300", run.Output);
            Assert.Contains("timeSinceRunStarted = 200", run.Output);
            Assert.Contains("RPC      BLOCKED RPC_SyncTime | Carl (actor 4)", log);
            // No BLOCKED line may name the host.
            Assert.DoesNotContain("BLOCKED RPC_SyncTime | Host", log);
        }

        [Fact]
        public void SelfWarpInARunWaitsAndIsDroppedForAGroupTeleport()
        {
            HostRun run = HostRun.Start("NetworkSelfWarpInRun");
            string log = run.LobbyLog;
            // Bob's self-warp takes effect and is only noted, pending a second sighting. Carl and
            // Dana warped at the same moment as others, so each gets a SKIP line instead.
            Assert.Contains("get Bob Character.Center = (60.00, 0.00, 0.00)", run.Output);
            Assert.Contains("NOTE     Bob (actor 2) | Self-warp noted, waiting for a second sighting | teleported themselves 60 m", log);
            Assert.Contains("SKIP     Carl (actor 3) | Self warp not flagged | other players warped at the same moment", log);
            Assert.Contains("SKIP     Dana (actor 4) | Self warp not flagged | other players warped at the same moment", log);
            Assert.DoesNotContain("BLOCKED", log);
            Assert.DoesNotContain("5 m with no warp item", log);
        }

        [Fact]
        public void ShieldWarningsKeepTheirLimitsAndCooldowns()
        {
            string output = HostRun.Start("NetworkShieldLimits").Output;
            // The output is split at the "-- 5 s later" marker. Before it, Bob's invalid-view-id
            // warning appears but not his missing-name warning; that one only shows up later in
            // the full output.
            string first = output.Substring(0, output.IndexOf("-- 5 s later"));
            Assert.Contains("from Bob (actor 2): invalid view id.", first);
            Assert.DoesNotContain("missing RPC method name", first);
            Assert.Contains("from Bob (actor 2): missing RPC method name.", output);
            // Carl never gets a rate warning, and Dana gets exactly one, however often she sends.
            Assert.DoesNotContain("high RPC rate from Carl", output);
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(output, "high RPC rate from Dana"));
            // No shield warning is ever written about the local player.
            Assert.DoesNotContain("from Me", output);
            Assert.Contains("Received RPC \"RPCA_SetCrouch\" for viewID -5", output);
        }

        [Fact]
        public void UnidentifiedRpcsPassUntilTheModMapsExistAndAreNotedOncePerSender()
        {
            HostRun run = HostRun.Start("NetworkUnidentifiedGates");
            string log = run.LobbyLog;
            // The game's own missing-method error appears for view 2001, so that call was passed
            // on. Bob is then logged as blocked exactly once, Carl gets his own entry, and the
            // error for view 1001 also appears.
            Assert.Contains("PhotonView with ID 2001 has no (non-static) method \"RPC_CheatMenuSync\"", run.Output);
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(log, "BLOCKED-UNIDENTIFIED RPC_CheatMenuSync \\| Bob"));
            Assert.Contains("BLOCKED-UNIDENTIFIED RPC_CheatMenuSync | Carl (actor 3)", log);
            Assert.Contains("PhotonView with ID 1001 has no (non-static) method \"RPC_CheatMenuSync\"", run.Output);
        }
    }
}
