/*
 * Checks the movement detectors end to end. Each test runs one scripted host scenario and searches
 * its output or lobby log for exact FLAG, SKIP, LOADOUT or collision lines, or for property reads
 * the scenario prints. Together they cover remote airborne and speed flags, the local warp back,
 * teleport and fall flags, and the exemptions. They also cover the collision guard, the landing
 * injury call, the frozen camera and the original checks' limits.
 */
using Xunit;

namespace BadScoutWatcher.Tests
{
    /// <summary>Section E of the jobs: the movement checks, each run through the host example.</summary>
    public class MovementChecksTests
    {
        [Fact]
        public void E1_RemoteAirborneAndSpeedAreFlaggedWithBannerAndThreat()
        {
            HostRun run = HostRun.Start("MovementRemoteAirborne");
            string log = run.LobbyLog;
            // A FLAG line holds the detector, risk, points added, resulting threat and measured
            // detail, so these strings pin the whole format as well as the values.
            Assert.Contains("FLAG     Bob (actor 2) | Airborne | High risk | +15 -> threat 15% | Airborne 10.0 s, no ground contact; 15.0 m", log);
            Assert.Contains("label \"Bob · Airborne\"", run.Output);
            Assert.Contains("FLAG     Carl (actor 3) | Velocity | Medium risk | +10 -> threat 10% | Speed 40.0 m/s sustained over 3 frames", log);
            // Dana has been off the ground for longer than Bob's 10 s, yet stays unflagged because
            // she is standing on the floor; that is recorded as a SKIP line.
            Assert.Contains("SKIP     Dana (actor 4) | Airborne not flagged | not grounded for 10.2 s but standing on the floor (0.5 m)", log);
        }

        [Fact]
        public void E2_LocalScoutLongInTheAirIsWarpedBackWithTheAntiFlingBanner()
        {
            HostRun run = HostRun.Start("MovementLocalSnapback");
            // The first read shows the scout 30 units up in the air; the read expected below shows
            // it back at the origin.
            Assert.Contains("get Me Character.transform.position = (0.00, 30.00, 0.00)", run.Output);
            // The warp puts the scout's centre back at the stored centre: it stands where it left the ground.
            Assert.Contains("get Me Character.transform.position = (0.00, 0.00, 0.00)", run.Output);
            Assert.Contains("label \"Me returned to last ground point after 5s airborne\"", run.Output);
        }

        [Fact]
        public void E3_TeleportAndUnhurtLongFallAreFlaggedInThePollTick()
        {
            string log = HostRun.Start("MovementTeleportLanding").LobbyLog;
            Assert.Contains("FLAG     Carl (actor 3) | Teleport | Low risk | +10 -> threat 10% | Moved 80.0 m", log);
            Assert.Contains("FLAG     Dana (actor 4) | Landing / Height Damageable Fall | Low risk | +5 -> threat 5% | Fell 25.0 m", log);
            // Bob's case in this scenario must not produce any FLAG.
            Assert.DoesNotContain("FLAG     Bob", log);
        }

        [Fact]
        public void E4_HoverItemWarpLagAndCutsceneKeepTheOriginalChecksQuiet()
        {
            string log = HostRun.Start("MovementExemptions").LobbyLog;
            Assert.Contains("SKIP     Bob (actor 2) | air checks not flagged | carrying configured hover item SkyLift-2", log);
            Assert.Contains("SKIP     Eve (actor 5) | air checks not flagged | carrying Glider", log);
            Assert.Contains("SKIP     Dana (actor 4) | Airborne not flagged | they warped / respawned less than 10 s ago", log);
            Assert.Contains("SKIP     Carl (actor 3) | Velocity not flagged | the lobby is lagging", log);
            Assert.Contains("SKIP     Carl (actor 3) | Velocity not flagged | the ending cutscene / credits is playing", log);
            // Every case here is exempted, so no FLAG line may appear anywhere in the log.
            Assert.DoesNotContain("FLAG     ", log);
        }

        [Fact]
        public void E5_ContactWithAFlingingPlayerIsSwitchedOffAndRestored()
        {
            string output = HostRun.Start("MovementCollisionGuard").Output;
            // Order is checked by position in the output: Bob's collision must be switched off
            // before it is switched back on, while Carl's stays on. The output is passed as the
            // failure message so a failed run shows what was printed.
            int ignored = output.IndexOf("collision Me Bob ignored");
            Assert.True(ignored >= 0, output);
            Assert.Contains("collision Me Carl on", output);
            Assert.True(output.IndexOf("collision Me Bob on") > ignored, output);
        }

        [Fact]
        public void E6_TheGamesInjuryCallOnLandingClearsTheFallCheck()
        {
            string log = HostRun.Start("MovementLandingInjury").LobbyLog;
            Assert.Contains("FLAG     Bob (actor 2) | Landing / Height Damageable Fall", log);
            // Carl's landing injury call clears his pending fall check, so only Bob is flagged.
            Assert.DoesNotContain("FLAG     Carl", log);
        }

        [Fact]
        public void E7_CameraStaysStillWhileTheMenuIsOpen()
        {
            string output = HostRun.Start("MovementCameraFreeze").Output;
            // The zero look input read while the menu is open must appear before the later
            // non-zero read.
            int frozen = output.IndexOf("get Me CharacterInput.lookInput = (0.00, 0.00)");
            Assert.True(frozen >= 0, output);
            Assert.True(output.IndexOf("get Me CharacterInput.lookInput = (40.00, -20.00)") > frozen, output);
        }

        [Fact]
        public void OriginalChecksFlagOnlyPastTheirLimitsAndHonourCooldownPointsAndSwitch()
        {
            HostRun run = HostRun.Start("MovementThresholds");
            string log = run.LobbyLog;
            // Cuts out the text between the "-- under" and "-- over" markers, so the under-limit
            // cases are checked on their own; a missing marker makes IndexOf -1 and Substring
            // throws.
            string under = run.Output.Substring(run.Output.IndexOf("-- under"), run.Output.IndexOf("-- over") - run.Output.IndexOf("-- under"));
            Assert.DoesNotContain("FLAG:", under);
            // The over-limit cases are flagged with the measured value in their reason.
            Assert.Contains("FLAG     Bob (actor 2) | Teleport | Low risk | +10 -> threat 10% | Moved 51.0 m", log);
            Assert.Contains("FLAG     Carl (actor 3) | Landing / Height Damageable Fall | Low risk | +5 -> threat 5% | Fell 23.0 m", log);
            // Regex.Matches counts every occurrence, so Single fails both on a second FLAG line
            // for Dana and on none.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(log, "FLAG     Dana"));
            Assert.Contains("Speed 28.3 m/s", log);
            // Actor 5's Airborne check shows up as a LOADOUT line, and Eve must have no FLAG at
            // all.
            Assert.Contains("LOADOUT  actor 5 | Airborne", log);
            Assert.DoesNotContain("FLAG     Eve", log);
        }
    }
}
