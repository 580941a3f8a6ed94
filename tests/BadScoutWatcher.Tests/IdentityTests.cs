/*
 * Runs identity scenarios through HostRun and checks the IDENTITY, PROPS, LAG and STATE lines of
 * the lobby log. The third test puts two config lines in front of the IdentityLobby scenario text;
 * because the result has several lines, HostRun writes it to a temp file instead of looking up a
 * named scenario.
 */
using Xunit;

namespace BadScoutWatcher.Tests
{
    public class IdentityTests
    {
        [Fact]
        public void RenamesAndSharedAccountsGiveIdentityLines()
        {
            HostRun run = HostRun.Start("IdentityLobby");
            string log = run.LobbyLog;
            Assert.Contains("IDENTITY Bobby (actor 2) | renamed themselves mid-game (first seen as 'Bob')", log);
            // Every rename names the first name seen, 'Bob', not the name just before it.
            Assert.Contains("IDENTITY Robert (actor 2) | renamed themselves mid-game (first seen as 'Bob')", log);
            Assert.Contains("IDENTITY Eve (actor 4) and Cal (actor 3) | report the same account (possible impersonation)", log);
            // Only one pair shares an account, and Dan is never named in one.
            Assert.DoesNotContain("Dan (actor 5) and", log);
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(log, "same account"));
        }

        [Fact]
        public void DetailedLoggingWritesPropertyChangesAndTheMinuteLagAndStateLines()
        {
            HostRun run = HostRun.Start("IdentityDetailLines");
            string log = run.LobbyLog;
            Assert.Contains("PROPS    Bob (actor 2) | player properties: HatColor", log);
            Assert.Contains("PROPS    Bob (actor 2) | player properties: EmoteSet", log);
            Assert.Contains("LAG      1 lag episode(s) in the last minute (1 from high ping", log);
            Assert.Contains("STATE    Bob (actor 2) | threat 0% | at (0.0, 1.0, 1.0) | grounded", log);
            // Cal gets a STATE line too, so every player present is reported.
            Assert.Contains("STATE    Cal (actor 3) | threat 0%", log);
        }

        [Fact]
        public void WithIdentityChecksOffNoIdentityLineIsWritten()
        {
            // The two config lines come before the scenario's own lines, so they are in force from
            // the start.
            string scenario = "config Logging Detailed true\nconfig Logging IdentityChecks false\n"
                + System.IO.File.ReadAllText(System.IO.Path.Combine(HostRun.Root, "tests", "BadScoutWatcher.Tests", "Scenarios", "IdentityLobby.txt"));
            string log = HostRun.Start(scenario).LobbyLog;
            Assert.Contains("PROPS    Cal (actor 3)", log);
            Assert.DoesNotContain("IDENTITY", log);
        }
    }
}
