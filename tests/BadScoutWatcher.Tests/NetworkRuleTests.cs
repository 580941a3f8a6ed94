/*
 * Calls the network rule functions directly with hand-built RpcFacts and checks which Hit, if any,
 * each returns. Null means the RPC is not flagged; otherwise the detector name, weight, proof flag
 * or reason is compared. A reflection test also checks that the patch's list of target game
 * methods is complete and has no duplicates. Each case starts from Facts and then changes one
 * field to show a threshold or an exemption.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BadScoutWatcher.Detectors;
using Photon.Pun;
using Xunit;

namespace BadScoutWatcher.Tests
{
    /// <summary>The network rules G1 rests on: what each rule flags, its thresholds and its exemptions.</summary>
    public class NetworkRuleTests
    {
        /// <summary>
        /// By default actor 2 calls the method on Carl's character, owned by actor 3. Passing the
        /// same number for sender and owner makes a call on one's own character instead.
        /// </summary>
        private static RpcFacts Facts(string method, int sender = 2, int owner = 3) => new RpcFacts
        {
            Method = method, SenderActor = sender, TargetOwnerActor = owner, TargetIsCharacter = true, TargetName = "Carl"
        };

        [Fact]
        public void EveryGuardedRpcResolvesToAPunRpcMethodOfTheGame()
        {
            // TargetMethods is a non-public static method on the patch class; it is invoked by
            // reflection with no arguments, and its result is cast to the MethodBase sequence it
            // returns.
            var targets = ((IEnumerable<MethodBase>)typeof(AntiCheatNetworkRulePatch)
                .GetMethod("TargetMethods", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, null)).ToList();
            // Exactly 45 targets, none repeated, and each must carry PunRPC declared on the method
            // itself (inherit false); the failure message names the method that lacks it.
            Assert.Equal(45, targets.Count);
            Assert.Equal(45, targets.Distinct().Count());
            Assert.All(targets, m => Assert.True(m.IsDefined(typeof(PunRPC), false), m.DeclaringType + "." + m.Name));
        }

        [Fact]
        public void ForceIsFlaggedOnlyAboveTheGamesCeilingAndNotWhenExplained()
        {
            RpcFacts f = Facts("RPCA_AddForceToBodyPart");
            f.ForceMagnitude = 500f;
            // A force of 500 passes and 500.5 is flagged; the weight passed in, 0.7, comes back as
            // the hit's weight.
            Assert.Null(NetRules.ImpossibleForce(in f, 0.7f));
            f.ForceMagnitude = 500.5f;
            Hit hit = NetRules.ImpossibleForce(in f, 0.7f);
            Assert.Equal("HugeForce", hit.Detector);
            Assert.Equal(0.7f, hit.Weight);

            // Force at a position has a far higher ceiling: 20000 passes and 20001 is flagged.
            RpcFacts p = Facts("RPCA_AddForceAtPosition");
            p.ForceMagnitude = 20000f;
            Assert.Null(NetRules.ImpossibleForce(in p, 0.7f));
            p.ForceMagnitude = 20001f;
            Assert.NotNull(NetRules.ImpossibleForce(in p, 0.7f));

            // For RPCA_Fall the duration is judged instead of the force: 30 s passes, 31 s is
            // flagged, and the reason names the target and the seconds.
            RpcFacts fall = Facts("RPCA_Fall");
            fall.FallSeconds = 30f;
            Assert.Null(NetRules.ImpossibleForce(in fall, 0.7f));
            fall.FallSeconds = 31f;
            Assert.Contains("knocked Carl down for 31 s", NetRules.ImpossibleForce(in fall, 0.7f).Reason);

            // Each explanation below clears an otherwise flagged force on its own: host sender,
            // sender equal to owner, a held rescue hook, or a target held by a creature. The hook
            // is cleared before the creature case, so only one explanation is set at a time.
            f.SenderIsHost = true;
            Assert.Null(NetRules.ImpossibleForce(in f, 0.7f));
            f = Facts("RPCA_AddForceToBodyPart", 3, 3);
            f.ForceMagnitude = 900f;
            Assert.Null(NetRules.ImpossibleForce(in f, 0.7f));
            f = Facts("RPCA_AddForceToBodyPart");
            f.ForceMagnitude = 900f;
            f.SenderHoldingRescueHook = true;
            Assert.Null(NetRules.ImpossibleForce(in f, 0.7f));
            f.SenderHoldingRescueHook = false;
            f.TargetHeldByCreature = true;
            Assert.Null(NetRules.ImpossibleForce(in f, 0.7f));
        }

        [Fact]
        public void PuppeteerSparesOwnHostCannibalAndWarpItemCases()
        {
            // A death forced on another player is proof with full weight 1; Puppeteer takes no
            // weight argument.
            Hit die = NetRules.Puppeteer(Facts("RPCA_Die"));
            Assert.True(die.Proof);
            Assert.Equal(1f, die.Weight);
            RpcFacts f = Facts("RPCA_Die");
            // Possible cannibalism excuses RPCA_Die but not RPCA_PassOut.
            f.CannibalismPossible = true;
            Assert.Null(NetRules.Puppeteer(in f));
            f = Facts("RPCA_PassOut");
            f.CannibalismPossible = true;
            Assert.NotNull(NetRules.Puppeteer(in f));
            Assert.Null(NetRules.Puppeteer(Facts("RPCA_Die", 3, 3)));
            f = Facts("RPCA_Stick");
            f.SenderIsHost = true;
            Assert.Null(NetRules.Puppeteer(in f));
            f = Facts("WarpPlayerRPC");
            f.SenderOwnsThrownWarpItemOfTarget = true;
            Assert.Null(NetRules.Puppeteer(in f));
            f = Facts("RPCA_Die");
            // Only calls aimed at a character are judged.
            f.TargetIsCharacter = false;
            Assert.Null(NetRules.Puppeteer(in f));
        }

        [Fact]
        public void HostOnlyCommandsSpareTheHostAndTheRecentHost()
        {
            // A kick is proof with weight 1 whatever weight is passed, while the timer sync uses
            // the passed 0.6 and is not proof.
            Hit kick = NetRules.HostOnly(Facts("RPC_GetKicked"), 0.6f);
            Assert.Equal("HostKick", kick.Detector);
            Assert.Equal(1f, kick.Weight);
            Assert.True(kick.Proof);
            Hit timer = NetRules.HostOnly(Facts("RPCA_SyncTime"), 0.6f);
            Assert.Equal("HostTimer", timer.Detector);
            Assert.Equal(0.6f, timer.Weight);
            Assert.False(timer.Proof);
            RpcFacts f = Facts("RPC_SyncTime");
            f.SenderIsHost = true;
            Assert.Null(NetRules.HostOnly(in f, 0.6f));
            f.SenderIsHost = false;
            f.SenderWasHostRecently = true;
            Assert.Null(NetRules.HostOnly(in f, 0.6f));
            // NeverSent takes no weight and reports a forced win as ForceWin.
            Assert.Equal("ForceWin", NetRules.NeverSent(Facts("RPCEndGame_ForceWin")).Detector);
        }

        [Fact]
        public void SelfWarpAndSpawnRequestAreSparedWhenTheGameExplainsThem()
        {
            // A 40 m warp of one's own character (sender 3, owner 3) is flagged as SelfWarp.
            RpcFacts f = Facts("WarpPlayerRPC", 3, 3);
            f.WarpDistance = 40f;
            Assert.Equal("SelfWarp", NetRules.SelfWarp(in f, 0.5f).Detector);
            foreach (System.Action<RpcFacts[]> explain in new System.Action<RpcFacts[]>[]
            {
                a => a[0].SenderIsHost = true, a => a[0].SenderUsedWarpItemRecently = true, a => a[0].RecentSegmentChange = true,
                a => a[0].TargetNearSpawnPoint = true, a => a[0].SenderRescued = true
            })
            {
                // Each lambda sets one explanation through the array element, and that element,
                // not f, is what SelfWarp then reads.
                var box = new[] { f };
                explain(box);
                Assert.Null(NetRules.SelfWarp(in box[0], 0.5f));
            }
            // With the default facts the sender is warping someone else's character, so it is not
            // a self-warp at all.
            Assert.Null(NetRules.SelfWarp(Facts("WarpPlayerRPC"), 0.5f));

            // A spawn into one's own hand is flagged unless SpawnItemAllowed is set.
            RpcFacts spawn = Facts("RPC_SpawnItemInHandMaster", 3, 3);
            spawn.Detail = "Dynamite";
            Assert.Equal("SpawnRequest", NetRules.SpawnInHand(in spawn, 0.6f).Detector);
            spawn.SpawnItemAllowed = true;
            Assert.Null(NetRules.SpawnInHand(in spawn, 0.6f));
        }
    }
}
