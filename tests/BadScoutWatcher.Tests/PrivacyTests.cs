/*
 * Checks the privacy features through host runs and direct calls. These cover ids shown as short
 * hex tags in the lobby log, streamer mode replacing names in labels, and the custom name being
 * dropped. They also cover the id shield handing other plugins fake ids, and the cleaning rules of
 * CustomName.Clean.
 */
using System.IO;
using Xunit;

namespace BadScoutWatcher.Tests
{
    /// <summary>Hidden ids, streamer mode, custom name and the id shield (jobs M1-M4).</summary>
    public class PrivacyTests
    {
        [Fact]
        public void IdsBecomeTagsNamesAreHiddenAndTheCustomNameComesAndGoes()
        {
            HostRun run = HostRun.Start("PrivacyNames");
            string log = run.LobbyLog;
            // The log shows a six-digit hex tag in place of the numeric id, and the id's leading
            // digits must appear nowhere in it.
            Assert.Matches(@"PRESENT  Zed \(actor 1\) \| id #[0-9a-f]{6} \| host \| you", log);
            Assert.Matches(@"JOIN     Bob \(actor 2\) \| id #[0-9a-f]{6}", log);
            Assert.DoesNotContain("7656119", log);
            // Carriage returns are removed so that matching does not depend on line endings.
            string output = run.Output.Replace("\r", "");
            // The output is split at the message that the own name is back. Before it, labels use
            // "Player N" and "You"; after it, the real names return.
            int off = output.IndexOf("CustomName: your own name is back.");
            Assert.True(off > 0);
            string streaming = output.Substring(0, off), normal = output.Substring(off);
            // The game reads the real id in both parts; only the name it reads changes, from Zed
            // to Me.
            Assert.Contains("game reads Zed = 76561190000000001", streaming);
            Assert.Contains("label \"Player 2\"", streaming);
            Assert.Contains("label \"You\"", streaming);
            Assert.DoesNotContain("label \"Bob\"", streaming);
            Assert.Contains("(High risk, +100)  ·  made Player 3 die", streaming);
            Assert.DoesNotContain("label \"made Cat die", streaming);
            Assert.Contains("game reads Me = 76561190000000001", normal);
            Assert.Contains("label \"Bob\"", normal);
        }

        [Fact]
        public void OtherPluginsReadFakeIdsUnlessExceptedWhileTheGameAndPluginReadRealOnes()
        {
            // SampleReader is a separate test plugin, built with the same configuration; its
            // quoted path is put into the scenario text in place of {SampleReader}.
            string reader = Path.Combine(HostRun.Root, "tests", "SampleReader", "bin", HostRun.BuildName, "net10.0", "SampleReader.dll");
            string scenario = File.ReadAllText(Path.Combine(HostRun.Root, "tests", "BadScoutWatcher.Tests", "Scenarios", "PrivacyIdShield.txt"));
            HostRun run = HostRun.Start(scenario.Replace("{SampleReader}", "\"" + reader + "\""));
            string output = run.Output.Replace("\r", "");
            // The first "game reads" line is the split point. Before it, SampleReader gets a fake
            // id of the same shape; after it, the exception lets it read the real ids.
            int excepted = output.IndexOf("game reads");
            Assert.True(excepted > 0);
            string before = output.Substring(0, excepted), after = output.Substring(excepted);
            Assert.Contains("the mod 'SampleReader' read a Steam id and got a fake one", before);
            Assert.Matches(@"SampleReader read Bob = 7656119\d{10}", before);
            Assert.DoesNotContain("SampleReader read Bob = 76561190000000002", before);
            Assert.Contains("game reads Me = 76561190000000001, Bob = 76561190000000002", after);
            Assert.Contains("SampleReader read Bob = 76561190000000002", after);
            Assert.Contains("SampleReader read Cat = 76561190000000003", after);
            // With the shield scenario, the lobby log shows the full numeric id rather than a hex
            // tag.
            Assert.Contains("JOIN     Bob (actor 2) | id 76561190000000002", run.LobbyLog);
        }

        [Fact]
        public void CustomNameIsStrippedOfTagsAndControlsAndCappedAt32()
        {
            // Tags and the surrounding spaces and newline go, and a lone '<' with no closing '>'
            // stays. Forty characters are cut to 32, and a name made only of tags ends up empty.
            Assert.Equal("Zed", CustomName.Clean("  <b>Zed</b>\n"));
            Assert.Equal("a<b", CustomName.Clean("a<b"));
            Assert.Equal(new string('x', 32), CustomName.Clean(new string('x', 40)));
            Assert.Equal("", CustomName.Clean("<b></b>"));
        }
    }
}
