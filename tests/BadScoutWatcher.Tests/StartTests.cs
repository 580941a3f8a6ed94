/*
 * Starts a minimal one-player host run from inline script text, then checks that the plugin loads,
 * that all 16 patch classes apply with none failing, and that the scenario completes.
 */
using Xunit;

namespace BadScoutWatcher.Tests
{
    public class StartTests
    {
        [Fact]
        public void HostExampleLoadsThePluginWithEveryPatchClassApplied()
        {
            HostRun run = HostRun.Start("join host Lobby1 Me 76561190000000001\nwait 1\n");
            Assert.Contains("BadScoutWatcher v2.0.2 loaded!", run.Output);
            Assert.Contains("Harmony patches registered: 16 applied, 0 failed.", run.Output);
            Assert.DoesNotContain("could not be applied", run.Output);
            Assert.Contains("scenario done", run.Output);
        }
    }
}
