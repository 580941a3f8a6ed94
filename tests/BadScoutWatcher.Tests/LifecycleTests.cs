/*
 * Runs two lifecycle scenarios and reads only the lobby log, checking the threat each player had
 * when leaving and the JOIN and LEAVE lines keyed by actor number.
 */
using Xunit;

namespace BadScoutWatcher.Tests
{
    /// <summary>Section A of the jobs: the frame and poll loop (A2) and the room callbacks (A3).</summary>
    public class LifecycleTests
    {
        [Fact]
        public void PollTickFlagsAndThreatDecaysTenAMinuteFromTheLastFlagNeverBelowZero()
        {
            string log = HostRun.Start("LifecyclePollAndDecay").LobbyLog;
            Assert.Contains("FLAG     Bob (actor 2) | Teleport | Low risk | +60 -> threat 100%", log);
            // Bob peaked at 100%, so 90% on leaving is one minute of the ten-a-minute decay.
            Assert.Contains("LEAVE    Bob (actor 2) | last threat 90%", log);
            Assert.Contains("LEAVE    Cat (actor 3) | last threat 80%", log);
            Assert.Contains("LEAVE    Dan (actor 4) | last threat 100%", log);
            // Eve leaves at 0%, the floor the decay never goes below.
            Assert.Contains("LEAVE    Eve (actor 5) | last threat 0%", log);
        }

        [Fact]
        public void JoinAndLeaveAreLoggedAndARejoinUnderANewActorNumberStartsClean()
        {
            string log = HostRun.Start("LifecycleRoomCallbacks").LobbyLog;
            Assert.Contains("JOIN     Bob (actor 2) | id #", log);
            Assert.Contains("LEAVE    Bob (actor 2) | last threat 10%", log);
            // The rejoin gets actor 3 and a fresh record, so it leaves at 0% instead of keeping
            // the earlier 10%.
            Assert.Contains("JOIN     Bob (actor 3) | id #", log);
            Assert.Contains("LEAVE    Bob (actor 3) | last threat 0%", log);
            Assert.Contains("Bob -> CLEAN", log);
        }
    }
}
