using Xunit;

namespace BadScoutWatcher.Tests
{
    /// <summary>
    /// Items (jobs H1-H4): spawns, pick-ups and drops traced to their sender, item floods and their
    /// removal, host-only spawns.
    /// </summary>
    public class ItemsTests
    {
        [Fact]
        public void AsHostItemsAreTracedFloodsFlaggedAndRemovedForEveryone()
        {
            HostRun run = HostRun.Start("ItemsHost");
            string log = run.LobbyLog;
            // H1/H4: a spawn, the pick-up of Cat's lantern by Bob, and Bob's drop of it.
            Assert.Contains("ITEM     spawn | Cat (actor 3) | Lantern", log);
            Assert.Matches(@"ITEM     inventory\+ \| Bob \(actor 2\) \| Lantern \| id \w+ \| created by 3 \| added to their inventory", log);
            Assert.Matches(@"ITEM     drop \| Bob \(actor 2\) \| Lantern \| id \w+ \| created by 3 \| rpc sender 2", log);
            Assert.Matches(@"\[ItemTrace\] drop \| Bob \(actor 2\) \| Lantern", run.Output);
            // Bob sets his bugle's data (its name and origin are kept) and throws it from his hand.
            Assert.Matches(@"ITEM     drop \| Bob \(actor 2\) \| Bugle \| id \w+ \| created by 2 \| rpc sender 2", log);
            // The drop from the empty slot 2 gives nothing.
            Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(log, @"ITEM     drop").Count);
            // H2: six ropes at once flood and are removed for everyone; twelve apples in 10 s flood.
            Assert.Contains("FLAG     Bob (actor 2) | Item Flood | High risk | +30 -> threat 30% | 6 item spawns in 500 ms", log);
            Assert.Contains("Item flood from actor 2: removed spam item(s) for everyone.", run.Output);
            Assert.Contains("DELETE   Bob (actor 2) | item-flood deletion ended, 6 item(s) removed", log);
            Assert.Contains("count Rope: 0", run.Output);
            Assert.Contains("FLAG     Dan (actor 4) | Item Spam | High risk | +30 -> threat 30% | 12 x Apple created in 10 s", log);
            // H3: a non-host's ghost ball.
            Assert.Contains("EVIDENCE Cat (actor 3) | Host-only object confirmed | created 'GhostBall'", log);
            Assert.Contains("FLAG     Cat (actor 3) | Host-only object | High risk | +100", log);
        }

        [Fact]
        public void AsClientPickUpsAreTracedFromTheSyncAndFloodedItemsAreRemovedLocally()
        {
            HostRun run = HostRun.Start("ItemsClient");
            Assert.Matches(@"ITEM     inventory\+ \| Bob \(actor 4\) \| Lantern \| id \w+ \| created by 3 \| added to their inventory", run.LobbyLog);
            Assert.Contains("FLAG: Cat | +30% Threat | Reason: 6 item spawns in 500 ms", run.Output);
            Assert.Contains("removed spam item(s) from your game only", run.Output);
            Assert.Contains("count Apple: 0", run.Output);
        }

        [Fact]
        public void FloodNeedsSixInHalfASecondAndTheHostAndSwitchesAreExempt()
        {
            // Five at once and five more 0.6 s later is no flood; the host's own six are exempt;
            // with DeleteItems off a flood is flagged but nothing is removed; with the Item Flood
            // check off and DeleteItems on, a flood is removed without a flag.
            HostRun run = HostRun.Start(string.Join("\n",
                "config \"Original Checks\" \"Item Flood\" true",
                "config \"Host Rules\" DeleteItems false",
                "join host Lobby1 Me 76561190000000001",
                "player Bob 76561190000000002 10 0 0",
                "player Cat 76561190000000003 15 0 0",
                "key F2",
                "spawn Bob Rope 5",
                "wait 0.6",
                "spawn Bob Rope 5",
                "wait 0.6",
                "spawn Me Rope 6",
                "wait 0.6",
                "spawn Cat Apple 6",
                "wait 0.3",
                "count Apple",
                "config \"Original Checks\" \"Item Flood\" false",
                "config \"Host Rules\" DeleteItems true",
                "wait 6",
                "spawn Cat Apple 6",
                "wait 0.3",
                "count Apple",
                ""));
            Assert.DoesNotContain("Item-spam threshold reached for actor 2", run.Output);
            Assert.DoesNotContain("threshold reached for actor 1", run.Output);
            Assert.Contains("Item flood from actor 3 was detected, but Anti-Item Flooding is disabled.", run.Output);
            Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(run.Output, "count Apple: 6").Count);
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(run.Output, @"FLAG: Cat \| \+30% Threat"));
            Assert.Contains("Item flood from actor 3: removed spam item(s) for everyone.", run.Output);
        }
    }
}
