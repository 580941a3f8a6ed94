/*
 * Inspects remote Photon RPCs on Unity characters, scores the suspicious ones as detector hits
 * and, when RPC blocking is on, drops some before they run. OnRpc gathers an RpcFacts record per
 * call and passes it to NetRules, so only non-null hits reach ExtraDetectorEngine. Authorize runs
 * the allow-or-drop decision: it returns false through Deny and records refused teleports that
 * CheckBypass later compares with where the target actually stands. Tick resets room state,
 * records when an actor stops being master, releases delayed self-warp hits and samples the map
 * segment. The paths share static state: the room join time, host grace times, kick windows set by
 * Authorize and warp times read by OnRpc.
 */
using Photon.Pun;
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace BadScoutWatcher.Detectors
{
    internal static class NetworkRuleEngine
    {
        /// <summary>
        /// Seconds after Tick sees a new room during which OnRpc ignores every RPC and Authorize
        /// allows every RPC.
        /// </summary>
        private const double JoinGraceSeconds = 10d;
        /// <summary>
        /// An actor who lost the master role is still treated as host for this many seconds after
        /// Tick recorded the change.
        /// </summary>
        private const double HostGraceSeconds = 30d;
        /// <summary>
        /// How long a warp item seen in a scout's hand by NoteCharacter still excuses that scout's
        /// self-warp.
        /// </summary>
        private const double WarpItemMemorySeconds = 60d;
        /// <summary>
        /// Used twice: as the delay before a self-warp hit is submitted, and as the window in which
        /// another actor's self-warp cancels it.
        /// </summary>
        private const double GroupWarpSeconds = 3d;
        /// <summary>
        /// Self-warps shorter than this distance are ignored by both OnRpc and Authorize.
        /// </summary>
        private const float MinSelfWarpDistance = 10f;
        /// <summary>
        /// Compared squared in NearSpawnPoint, so the real test is a squared distance of at most
        /// 400.
        /// </summary>
        private const float SpawnPointRadius = 20f;
        /// <summary>
        /// Mass-warp rule: a non-host who warps MassWarpTargets distinct other scouts within
        /// MassWarpSeconds gets a full-weight Puppeteer hit.
        /// </summary>
        private const double MassWarpSeconds = 2d;
        private const int MassWarpTargets = 3;
        /// <summary>
        /// After Authorize refuses a kick, force and fall RPCs from the same sender onto other
        /// scouts are dropped for this many seconds.
        /// </summary>
        private const double KickWindowSeconds = 3d;

        /// <summary>
        /// Compared by reference with PhotonNetwork.CurrentRoom each Tick; any change, including
        /// leaving to null, resets the per-room collections.
        /// </summary>
        private static object roomRef;
        /// <summary>
        /// Actor number of the master seen on the previous Tick, 0 when none or just after a room
        /// reset.
        /// </summary>
        private static int lastMaster;
        /// <summary>
        /// Last non-null segment text from ReadSegment; a null reading leaves it unchanged.
        /// </summary>
        private static string segment;
        private static double lastSlowTick;
        /// <summary>
        /// Each reflection result below is paired with a Looked flag so the lookup runs once, even
        /// when it finds nothing and the cached value stays null.
        /// </summary>
        private static Type mapHandlerType;
        private static bool mapHandlerLooked;
        private static PropertyInfo grappleItemProperty;
        private static bool grappleLooked;
        private static PropertyInfo kickModeProperty;
        private static bool kickModeLooked;
        /// <summary>
        /// Set when Authorize drops a teleport, and read and cleared by ConsumeBlockedWarp.
        /// </summary>
        private static bool blockedWarpPending;
        internal static int BlockedCount;
        private static MethodInfo runSettingsGetValue;
        private static string kickSettingKey;
        private static bool runSettingsLooked;
        /// <summary>
        /// Earliest WatchClock time for the next CheckBypass pass, which limits it to one pass per
        /// quarter second.
        /// </summary>
        private static double nextBypassCheck;

        /// <summary>
        /// Actor number to the time Tick saw them stop being master; read by both paths for the
        /// host grace period.
        /// </summary>
        private static readonly Dictionary<int, double> HostedAt = new Dictionary<int, double>();
        /// <summary>
        /// Only the latest self-warp time per actor, written by HandleWarp and scanned by Tick to
        /// spot group warps.
        /// </summary>
        private static readonly Dictionary<int, double> LastWarpAt = new Dictionary<int, double>();
        private static readonly Dictionary<int, double> WarpItemSeenAt = new Dictionary<int, double>();
        private static readonly List<PendingWarp> PendingWarps = new List<PendingWarp>();
        /// <summary>
        /// Per sender, a list of (time, target actor) pairs for warps of other scouts, pruned to
        /// the last MassWarpSeconds on each new warp.
        /// </summary>
        private static readonly Dictionary<int, List<KeyValuePair<double, int>>> WarpedOthers = new Dictionary<int, List<KeyValuePair<double, int>>>();
        /// <summary>
        /// Starts at negative infinity so the join grace test, now minus this, is never below ten
        /// until Tick has seen a room.
        /// </summary>
        private static double roomSeenAt = double.NegativeInfinity;
        /// <summary>
        /// Negative infinity keeps RecentSegmentChange false until a real segment change is seen.
        /// </summary>
        private static double segmentChangedAt = double.NegativeInfinity;
        /// <summary>
        /// Detector ids that OnRpc serves; if none is enabled, OnRpc returns before touching any
        /// state.
        /// </summary>
        private static readonly string[] NetworkIds = new string[] { "Puppeteer", "ForcedMute", "ForceWin", "HostKick", "HostTimer", "HugeForce", "SelfWarp", "SpawnRequest" };
        /// <summary>
        /// Packed sender and target pairs already traced, so each pair is logged once until
        /// Shutdown.
        /// </summary>
        private static readonly HashSet<long> BlockedStateTraced = new HashSet<long>();
        private static readonly Dictionary<int, double> KickWindowUntil = new Dictionary<int, double>();
        /// <summary>
        /// Refused teleports being watched by CheckBypass; WatchBlockedWarp keeps it at most 21
        /// entries.
        /// </summary>
        private static readonly List<BlockedWarpWatch> BlockedWarps = new List<BlockedWarpWatch>();

        /// <summary>
        /// One refused teleport: From is the target's position when it was refused, and Until is
        /// four seconds after that.
        /// </summary>
        private sealed class BlockedWarpWatch
        {
            public int Sender;
            public Vector3 From;
            public Vector3 Destination;
            public double Until;
            public Character Target;
        }

        /// <summary>
        /// A self-warp hit held back until Due, so that Tick can see whether other actors warped at
        /// about the same time.
        /// </summary>
        private struct PendingWarp
        {
            public int Actor;
            public Hit Hit;
            public double Due;
        }

        /// <summary>
        /// Returns true as soon as any id in NetworkIds is enabled, and false for none.
        /// </summary>
        private static bool AnyEnabled()
        {
            foreach (string id in NetworkIds)
            {
                if (ExtraDetectorEngine.IsEnabled(id))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The room check runs first and zeroes lastMaster, so the first master seen in a new room
        /// is never written to HostedAt. Example: master moves from actor 1 to actor 3 at t=100, so
        /// HostedAt[1]=100 and actor 1 passes host checks until t=130.
        /// </summary>
        internal static void Tick(double now)
        {
            object room = PhotonNetwork.CurrentRoom;

            if (room != roomRef)
            {
                roomRef = room;
                roomSeenAt = now;
                HostedAt.Clear();
                LastWarpAt.Clear();
                WarpItemSeenAt.Clear();
                PendingWarps.Clear();
                WarpedOthers.Clear();
                KickWindowUntil.Clear();
                lastMaster = 0;
            }

            Photon.Realtime.Player master = PhotonNetwork.MasterClient;
            int masterActor = master != null ? master.ActorNumber : 0;

            if (masterActor != lastMaster)
            {
                if (lastMaster > 0)
                {
                    HostedAt[lastMaster] = now;
                }

                lastMaster = masterActor;
            }

            // Walks backwards so RemoveAt does not shift entries that have not been visited yet.
            for (int i = PendingWarps.Count - 1; i >= 0; i--)
            {
                PendingWarp pending = PendingWarps[i];

                if (now < pending.Due)
                {
                    continue;
                }

                PendingWarps.RemoveAt(i);

                bool groupWarp = false;

                // Compares the hit's Time with every other actor's latest self-warp. Because the
                // hit waited three seconds, later warps count too. Example: hit Time 50 and actor
                // B last warped at 52.5, so |52.5-50| is at most 3 and the hit is dropped.
                foreach (KeyValuePair<int, double> entry in LastWarpAt)
                {
                    if (entry.Key != pending.Actor && Math.Abs(entry.Value - pending.Hit.Time) <= GroupWarpSeconds)
                    {
                        groupWarp = true;
                        break;
                    }
                }

                if (groupWarp)
                {
                    BadScoutWatcherPlugin.LogExtraInfo(string.Format("[Extra] Dropped SelfWarp for actor {0}: other players warped at the same moment.", pending.Actor));
                    BadScoutWatcherPlugin.LogSkip(pending.Actor, "Self warp", "other players warped at the same moment");
                }
                else
                {
                    ExtraDetectorEngine.SubmitNetworkHit(pending.Actor, pending.Hit);
                }
            }

            // Slow work happens at most once per second of WatchClock time.
            if (now - lastSlowTick >= 1d)
            {
                lastSlowTick = now;

                string current = ReadSegment();

                // A change is recorded only between two known segments, so the first reading and
                // readings after a null never mark a change.
                if (current != null && segment != null && current != segment)
                {
                    segmentChangedAt = now;
                }

                if (current != null)
                {
                    segment = current;
                }
            }
        }

        /// <summary>
        /// Stamps WarpItemSeenAt when the held item's lowercased type name and object name contain
        /// "warp", "teleport" or "portal", or when it carries a WarpOnThrow component. Dead
        /// characters and missing items are skipped.
        /// </summary>
        internal static void NoteCharacter(ExtraPlayerState st, double now)
        {
            Character character = st.Character;

            if (character == null || !GameFields.Alive(character))
            {
                return;
            }

            object item = GameFields.Get(character.data, "currentItem");

            if (!GameFields.Alive(item))
            {
                return;
            }

            // Lowercasing makes the substring tests below case-insensitive; an item that is not a
            // Unity object adds only its type name.
            string label = string.Concat(item.GetType().Name, " ", (item as UnityEngine.Object)?.name ?? string.Empty).ToLowerInvariant();

            bool warpItem = label.Contains("warp") || label.Contains("teleport") || label.Contains("portal");

            if (!warpItem && item is Component component)
            {
                warpItem = component.GetComponent<Peak.WarpOnThrow>() != null;
            }

            if (warpItem)
            {
                WarpItemSeenAt[st.Actor] = now;
            }
        }

        /// <summary>
        /// Logs an RPC_SetBlockedState call with its argument types and values, once per sender and
        /// target pair, and swallows any error.
        /// </summary>
        private static void TraceBlockedState(int sender, int targetOwner, object[] args)
        {
            try
            {
                // The sender fills the high 32 bits and the target the low 32 bits. The uint cast
                // stops sign extension from overwriting the sender half. Example: sender 2 and
                // target 5 give 0x0000000200000005.
                if (!BlockedStateTraced.Add((long)sender << 32 | (uint)targetOwner))
                {
                    return;
                }

                string argumentText = args == null
                    ? "no arguments"
                    : string.Join(", ", Array.ConvertAll(args, arg => arg == null ? "null" : arg.GetType().Name + "=" + arg.ToString()));

                BadScoutWatcherPlugin.LogExtraInfo(string.Format("[RpcTrace] RPC_SetBlockedState | from actor {0} | target owner actor {1} | {2}", sender, targetOwner, argumentText));
                BadScoutWatcherPlugin.LobbyNote("RPC", string.Format("RPC_SetBlockedState | from actor {0} | target owner actor {1} | {2}", sender, targetOwner, argumentText), null, 0f);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Drops one actor's host time, warp time, warp-item time and pending self-warp hits; the
        /// other collections are not touched here.
        /// </summary>
        internal static void Forget(int actor)
        {
            HostedAt.Remove(actor);
            LastWarpAt.Remove(actor);
            WarpItemSeenAt.Remove(actor);
            PendingWarps.RemoveAll(pending => pending.Actor == actor);
        }

        /// <summary>
        /// Clearing roomRef makes the next Tick treat the current room as new and run the per-room
        /// reset.
        /// </summary>
        internal static void Shutdown()
        {
            BlockedStateTraced.Clear();
            HostedAt.Clear();
            LastWarpAt.Clear();
            WarpItemSeenAt.Clear();
            PendingWarps.Clear();
            KickWindowUntil.Clear();
            BlockedWarps.Clear();
            roomRef = null;
        }

        /// <summary>
        /// Filters in order: detector switches, a real remote sender, join grace, and sender
        /// membership in the room. It then resolves the target character and owner, fills RpcFacts,
        /// and lets each method case add its own facts before scoring.
        /// </summary>
        internal static void OnRpc(object instance, string method, object[] args)
        {
            if (!ExtraDetectorEngine.MasterEnabled || !AnyEnabled())
            {
                return;
            }

            try
            {
                int sender = BadScoutWatcherPlugin.CurrentRpcSenderActorNumber;
                Photon.Realtime.Player local = PhotonNetwork.LocalPlayer;
                Photon.Realtime.Room room = PhotonNetwork.CurrentRoom;

                if (sender <= 0 || local == null || room == null || sender == local.ActorNumber)
                {
                    return;
                }

                // Counted before the join grace and membership checks, so RPCs dropped by those
                // checks still count.
                ExtraDetectorEngine.RpcsSeen++;

                double now = WatchClock.Now;

                if (now - roomSeenAt < JoinGraceSeconds)
                {
                    return;
                }

                if (room.Players == null || !room.Players.ContainsKey(sender))
                {
                    return;
                }

                Photon.Realtime.Player master = PhotonNetwork.MasterClient;
                ExtraPlayerState state = ExtraDetectorEngine.GetState(sender);
                Character character = ResolveCharacter(instance);
                PhotonView view = character != null ? character.photonView : null;
                Photon.Realtime.Player owner = view != null ? view.Owner : null;

                // For an instance whose type is named Player, the owner comes from its view field,
                // while TargetIsCharacter stays false.
                if (character == null && instance.GetType().Name == "Player")
                {
                    view = GameFields.Get(instance, "view") as PhotonView;
                    owner = view != null ? view.Owner : null;
                }

                double hostedAt;

                RpcFacts facts = new RpcFacts
                {
                    Time = now,
                    Method = method,
                    SenderActor = sender,
                    SenderIsHost = master != null && master.ActorNumber == sender,
                    SenderWasHostRecently = HostedAt.TryGetValue(sender, out hostedAt) && now - hostedAt < HostGraceSeconds,
                    TargetOwnerActor = owner != null ? owner.ActorNumber : 0,
                    TargetIsCharacter = character != null,
                    TargetName = owner != null && !string.IsNullOrEmpty(owner.NickName) ? owner.NickName : "another scout"
                };

                switch (method)
                {
                    case "RPCA_Die":
                    case "RPCA_PassOut":
                    case "RPC_PetrifyInstantly":
                    case "RPCA_Stick":
                        if (character == null)
                        {
                            return;
                        }

                        // The cannibalism flag is passed for all four methods here, and NetRules
                        // decides what it excuses.
                        facts.CannibalismPossible = GameFields.Bool(character.data, "cannibalismPermitted", false);
                        Submit(sender, NetRules.Puppeteer(in facts));
                        break;

                    case "WarpPlayerRPC":
                        {
                            // Without a Vector3 first argument there is no destination to measure,
                            // so the RPC is not scored.
                            if (character == null || args == null || args.Length < 1 || !(args[0] is Vector3 warpDestination))
                            {
                                return;
                            }

                            HandleWarp(state, character, facts, warpDestination, now);
                            break;
                        }

                    case "RPC_SetBlockedState":
                        TraceBlockedState(sender, facts.TargetOwnerActor, args);
                        break;

                    case "SyncInventoryRPC":
                        // Only recorded as a lobby note, not scored; the key ties the note to this
                        // sender and target pair.
                        if (!facts.SenderIsHost && facts.TargetOwnerActor > 0 && facts.TargetOwnerActor != sender)
                        {
                            BadScoutWatcherPlugin.LobbyNote(
                                "RPC",
                                string.Format("SyncInventoryRPC | from actor {0} onto the inventory of actor {1} (not the owner, not the host) | forced: {2}", sender, facts.TargetOwnerActor, args != null && args.Length > 1 ? args[1] : "?"),
                                "inv" + sender.ToString() + ">" + facts.TargetOwnerActor.ToString(),
                                30f);
                        }
                        break;

                    case "RPCEndGame_ForceWin":
                        Submit(sender, NetRules.NeverSent(in facts));
                        break;

                    case "RPC_GetKicked":
                    case "RPC_SyncTime":
                    case "RPCA_SyncTime":
                        Submit(sender, NetRules.HostOnly(in facts, 0.6f));
                        break;

                    case "RPCA_AddForceToBodyPart":
                    case "RPCA_AddForceAtPosition":
                    case "RPCA_Fall":
                        {
                            if (character == null || args == null)
                            {
                                return;
                            }

                            // Each method keeps its value at a different argument index. A call
                            // whose argument is not the expected type returns without scoring.
                            if (method == "RPCA_AddForceToBodyPart" && args.Length >= 2 && args[1] is Vector3 bodyForce)
                            {
                                facts.ForceMagnitude = bodyForce.magnitude;
                            }
                            else if (method == "RPCA_AddForceAtPosition" && args.Length >= 1 && args[0] is Vector3 positionForce)
                            {
                                facts.ForceMagnitude = positionForce.magnitude;
                            }
                            else if (method == "RPCA_Fall" && args.Length >= 1 && args[0] is float fallSeconds)
                            {
                                facts.FallSeconds = fallSeconds;
                            }
                            else
                            {
                                return;
                            }

                            bool holdingRescueHook;
                            bool heldByCreature;

                            // Fills the two exemption flags for NetRules, the rescue hook held by
                            // the sender and a creature holding the target.
                            ExtraDetectorEngine.ForceExemptions(state, character, out holdingRescueHook, out heldByCreature);
                            facts.SenderHoldingRescueHook = holdingRescueHook;
                            facts.TargetHeldByCreature = heldByCreature;
                            Submit(sender, NetRules.ImpossibleForce(in facts, 0.7f));
                            break;
                        }

                    case "RPC_SpawnItemInHandMaster":
                        {
                            string itemName = args != null && args.Length >= 1 ? args[0] as string : null;

                            if (string.IsNullOrEmpty(itemName))
                            {
                                return;
                            }

                            facts.Detail = itemName;
                            facts.SpawnItemAllowed = SpawnInHandAllowed(itemName);
                            Submit(sender, NetRules.SpawnInHand(in facts, 0.6f));
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                // Any failure while building facts is logged and the RPC goes unscored.
                BadScoutWatcherPlugin.LogExtraWarning("[Extra] Network rule check failed for " + method + ": " + ex.Message);
            }
        }

        /// <summary>
        /// A null hit means the rule did not fire.
        /// </summary>
        private static void Submit(int sender, Hit hit)
        {
            if (hit != null)
            {
                ExtraDetectorEngine.SubmitNetworkHit(sender, hit);
            }
        }

        /// <summary>
        /// Returns the instance when it is a Character, the character field of a type named
        /// CharacterAfflictions, or null otherwise.
        /// </summary>
        private static Character ResolveCharacter(object instance)
        {
            Character character = instance as Character;

            // The object cast uses reference comparison instead of Unity's overloaded null test,
            // so a destroyed Character is still returned.
            if ((object)character != null)
            {
                return character;
            }

            if (instance.GetType().Name == "CharacterAfflictions")
            {
                return GameFields.Get(instance, "character") as Character;
            }

            return null;
        }

        /// <summary>
        /// Splits warps by owner. Warping someone else goes to the mass-warp rule and then
        /// Puppeteer scoring. Warping oneself records LastWarpAt and, with SelfWarp enabled, queues
        /// a delayed hit.
        /// </summary>
        private static void HandleWarp(ExtraPlayerState st, Character target, RpcFacts facts, Vector3 destination, double now)
        {
            int sender = facts.SenderActor;
            Vector3 position = target.transform.position;

            if (facts.TargetOwnerActor != sender)
            {
                if (!facts.SenderIsHost && facts.TargetOwnerActor > 0)
                {
                    List<KeyValuePair<double, int>> recent;

                    // Repeat warps of the same scout add one target to the set. Example: actors 4,
                    // 5 and 6 warped at t=10, 10.5 and 11.2 leave three distinct targets within
                    // 2s, so the hit fires and the list is cleared.
                    if (!WarpedOthers.TryGetValue(sender, out recent) || recent == null)
                    {
                        recent = new List<KeyValuePair<double, int>>();
                        WarpedOthers[sender] = recent;
                    }

                    recent.RemoveAll(old => now - old.Key > MassWarpSeconds);
                    recent.Add(new KeyValuePair<double, int>(now, facts.TargetOwnerActor));

                    HashSet<int> targets = new HashSet<int>();

                    foreach (KeyValuePair<double, int> entry in recent)
                    {
                        targets.Add(entry.Value);
                    }

                    if (targets.Count >= MassWarpTargets)
                    {
                        recent.Clear();
                        Submit(sender, new Hit(
                            "Puppeteer",
                            1f,
                            string.Format("teleported {0} scouts at once (sent WarpPlayerRPC on scouts they don't control)", targets.Count),
                            string.Format("method=WarpPlayerRPC targets={0} within {1:0}s", targets.Count, MassWarpSeconds),
                            now,
                            true));
                        return;
                    }
                }

                // The scene-wide search runs only when the sender's own thrown item does not
                // explain the warp. Either result sets the exemption flag.
                bool ownsItem = OwnsThrownWarpItem(sender, target);
                bool itemInScene = !ownsItem && AnyWarpItemInScene();

                facts.SenderOwnsThrownWarpItemOfTarget = ownsItem || itemInScene;

                if (itemInScene)
                {
                    BadScoutWatcherPlugin.LogSkip(sender, "Puppeteer", "sent WarpPlayerRPC on " + facts.TargetName + ", but a warp item exists somewhere in the scene, so it counts as explained");
                }

                Submit(sender, NetRules.Puppeteer(in facts));
                return;
            }

            // Recorded even when SelfWarp is disabled, so other actors' pending hits can still be
            // dropped as group warps.
            LastWarpAt[sender] = now;

            if (!ExtraDetectorEngine.IsEnabled("SelfWarp"))
            {
                return;
            }

            float distance = Vector3.Distance(position, destination);

            // Short hops and warps outside a run are not scored here.
            if (distance < MinSelfWarpDistance || !PeakContext.InRun())
            {
                return;
            }

            object data = target.data;
            double seenAt;

            facts.WarpDistance = distance;
            // A warp item anywhere in the scene, or one in the sender's hand within the last 60
            // seconds, marks the warp as item-assisted.
            facts.SenderUsedWarpItemRecently = AnyWarpItemInScene() || (WarpItemSeenAt.TryGetValue(sender, out seenAt) && now - seenAt < WarpItemMemorySeconds);
            facts.RecentSegmentChange = now - segmentChangedAt < 120d;
            facts.TargetNearSpawnPoint = NearSpawnPoint(position) || NearSpawnPoint(destination);
            // Being hauled, dead, passed out, carried or in the airport marks the warp as a
            // possible rescue for NetRules.
            facts.SenderRescued =
                PeakContext.BeingHauled(target) ||
                GameFields.Bool(data, "dead", false) ||
                GameFields.Bool(data, "passedOut", false) ||
                GameFields.Bool(data, "fullyPassedOut", false) ||
                GameFields.Bool(data, "isCarried", false) ||
                GameFields.Bool(target, "inAirport", false);

            Hit hit = NetRules.SelfWarp(in facts, 0.5f);

            if (hit != null)
            {
                // Held back three seconds; Tick then submits it or drops it as a group warp.
                PendingWarps.Add(new PendingWarp { Actor = sender, Hit = hit, Due = now + GroupWarpSeconds });
            }
        }

        /// <summary>
        /// A failed search returns true, so an error counts as a warp item being present.
        /// </summary>
        private static bool AnyWarpItemInScene()
        {
            try
            {
                return UnityEngine.Object.FindObjectsByType<Peak.WarpOnThrow>(FindObjectsSortMode.None).Length != 0;
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// True when a WarpOnThrow item is owned over the network by the sender and its
        /// lastThrownCharacter field is this target; errors also return true.
        /// </summary>
        private static bool OwnsThrownWarpItem(int senderActor, Character target)
        {
            try
            {
                foreach (Peak.WarpOnThrow warp in UnityEngine.Object.FindObjectsByType<Peak.WarpOnThrow>(FindObjectsSortMode.None))
                {
                    if (warp == null)
                    {
                        continue;
                    }

                    Item item = warp.GetComponent<Item>();

                    if (item == null || item.photonView == null || item.photonView.Owner == null)
                    {
                        continue;
                    }

                    if (item.photonView.Owner.ActorNumber == senderActor && (GameFields.Get(item, "lastThrownCharacter") as Character) == target)
                    {
                        return true;
                    }
                }
            }
            catch
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True when the position is within 20 units of any spawn point; errors return true, which
        /// counts as near.
        /// </summary>
        private static bool NearSpawnPoint(Vector3 position)
        {
            try
            {
                foreach (SpawnPoint spawnPoint in SpawnPoint.allSpawnPoints)
                {
                    if (spawnPoint != null && (spawnPoint.transform.position - position).sqrMagnitude <= SpawnPointRadius * SpawnPointRadius)
                    {
                        return true;
                    }
                }
            }
            catch
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Read-and-clear: each refused teleport is reported to one caller at most.
        /// </summary>
        internal static bool ConsumeBlockedWarp()
        {
            bool pending = blockedWarpPending;
            blockedWarpPending = false;
            return pending;
        }

        /// <summary>
        /// Returns true (kicks allowed) when isKickMode is true, when the property cannot be found,
        /// or on error. Otherwise it falls back to the run setting.
        /// </summary>
        private static bool KickModeOn(object instance)
        {
            try
            {
                if (!kickModeLooked)
                {
                    kickModeLooked = true;
                    // Looked up on the type of the first instance passed and reused for later
                    // instances.
                    kickModeProperty = instance.GetType().GetProperty("isKickMode", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                }

                if (kickModeProperty == null)
                {
                    return true;
                }

                object value = kickModeProperty.GetValue(instance);

                if (value is bool on && on)
                {
                    return true;
                }

                return RunKickValueIsOn();
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// Finds RunSettings.GetValue(string, bool) and the name of the SETTINGTYPE enum member
        /// with value 10200 in the first Assembly-CSharp assembly that has RunSettings. It calls
        /// GetValue with that name, and kicks count as on only when the result is the int 1.
        /// </summary>
        private static bool RunKickValueIsOn()
        {
            try
            {
                if (!runSettingsLooked)
                {
                    runSettingsLooked = true;

                    foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        if (assembly.GetName().Name?.StartsWith("Assembly-CSharp", StringComparison.Ordinal) != true)
                        {
                            continue;
                        }

                        Type runSettingsType = assembly.GetType("RunSettings");

                        if (runSettingsType == null)
                        {
                            continue;
                        }

                        runSettingsGetValue = runSettingsType.GetMethod(
                            "GetValue",
                            BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static,
                            null,
                            new Type[] { typeof(string), typeof(bool) },
                            null);

                        Type settingType = assembly.GetType("SETTINGTYPE");

                        if (settingType != null && settingType.IsEnum)
                        {
                            kickSettingKey = Enum.GetName(settingType, Enum.ToObject(settingType, 10200));
                        }

                        break;
                    }

                    // The warning is written once, because this block runs only on the first call.
                    if (runSettingsGetValue == null || kickSettingKey == null)
                    {
                        LobbyLogger.Record("KICKRULE", "cannot read the lobby's kick setting (RunSettings.GetValue or SETTINGTYPE 10200 not found); kicks are allowed");
                    }
                }

                if (runSettingsGetValue == null || kickSettingKey == null)
                {
                    return true;
                }

                // true is passed as GetValue's bool argument, and the result must still be an int
                // 1 to count as on.
                object value = runSettingsGetValue.Invoke(null, new object[] { kickSettingKey, true });

                return value is int setting && setting == 1;
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// True when the resolved character stands inside a fixed box: z below -300, y below 50, x
        /// between 0 and 40. Example: (20, 10, -350) is inside. No character or an error gives
        /// false.
        /// </summary>
        private static bool InEndingArea(object instance)
        {
            try
            {
                Character character = ResolveCharacter(instance);

                if (character == null)
                {
                    return false;
                }

                Vector3 position = character.transform.position;

                return position.z < -300f && position.y < 50f && position.x > 0f && position.x < 40f;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Tries the character's view, then the instance's own PhotonView, then a view field, then
        /// a nested character field; returns 0 when none has an owner.
        /// </summary>
        private static int OwnerActorOf(object instance, Character character)
        {
            try
            {
                PhotonView view = character != null ? character.photonView : null;

                if (view == null && instance is MonoBehaviourPun behaviour)
                {
                    view = behaviour.photonView;
                }

                if (view == null)
                {
                    view = GameFields.Get(instance, "view") as PhotonView;
                }

                if (view == null && GameFields.Get(instance, "character") is Character nestedCharacter)
                {
                    view = nestedCharacter.photonView;
                }

                return view != null && view.Owner != null ? view.Owner.ActorNumber : 0;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// When the list holds more than 20 entries the oldest is removed first, so it never
        /// exceeds 21. Each watch lasts four seconds.
        /// </summary>
        private static void WatchBlockedWarp(int sender, Character target, Vector3 destination, double now)
        {
            if (BlockedWarps.Count > 20)
            {
                BlockedWarps.RemoveAt(0);
            }

            BlockedWarps.Add(new BlockedWarpWatch
            {
                Sender = sender,
                Target = target,
                From = target.transform.position,
                Destination = destination,
                Until = now + 4d
            });
        }

        /// <summary>
        /// Flags a sender when a teleport they were refused happens anyway: the target ends up
        /// within 3 units of the refused destination before the watch expires. Example: From
        /// (0,0,0), destination (50,0,0) and target now at (49,0,1) gives about 1.4 units, so the
        /// sender is flagged at score 100.
        /// </summary>
        internal static void CheckBypass()
        {
            if (BlockedWarps.Count == 0)
            {
                return;
            }

            double now = WatchClock.Now;

            if (now < nextBypassCheck)
            {
                return;
            }

            nextBypassCheck = now + 0.25;

            for (int i = BlockedWarps.Count - 1; i >= 0; i--)
            {
                BlockedWarpWatch watch = BlockedWarps[i];

                try
                {
                    // The Unity null check also removes watches whose character was destroyed.
                    if (watch.Target == null || now > watch.Until)
                    {
                        BlockedWarps.RemoveAt(i);
                        continue;
                    }

                    Vector3 current = watch.Target.transform.position;

                    // Teleports shorter than 6 units are kept but never flagged, since standing
                    // near the destination proves nothing for them.
                    if (Vector3.Distance(watch.From, watch.Destination) < 6f || Vector3.Distance(current, watch.Destination) > 3f)
                    {
                        continue;
                    }

                    BlockedWarps.RemoveAt(i);

                    BadScoutWatcherPlugin.PlayerData data;
                    string name = BadScoutWatcherPlugin.Players.TryGetValue(watch.Sender, out data) && data != null
                        ? data.PlayerName
                        : "actor " + watch.Sender.ToString();
                    string playerId = data != null ? data.PlayerId : string.Empty;

                    BadScoutWatcherPlugin.LobbyNote("RPC", string.Format("SHIELD BYPASSED | {0} (actor {1}) | a teleport that was blocked still happened | the scout now stands at the blocked destination", name, watch.Sender), "byp" + watch.Sender.ToString(), 5f);
                    BadScoutWatcherPlugin.FlagPlayer(watch.Sender, name, playerId, "RPC shield bypass", "High risk", "a teleport that the RPC shield dropped still happened (the cheat reaches the game by another route)", 100, true);
                }
                catch
                {
                    // A watch that throws is discarded so it cannot throw on every pass.
                    BlockedWarps.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Always returns false so callers can return it as the Authorize result. Each call counts
        /// toward BlockedCount and writes a lobby note keyed by sender and method.
        /// </summary>
        private static bool Deny(int sender, string method, string reason, string detail)
        {
            BlockedCount++;

            BadScoutWatcherPlugin.PlayerData data;
            string name = BadScoutWatcherPlugin.Players.TryGetValue(sender, out data) && data != null
                ? data.PlayerName
                : "actor " + sender.ToString();

            BadScoutWatcherPlugin.LobbyNote("RPC", string.Format("BLOCKED {0} | {1} (actor {2}) | {3} | {4}", method, name, sender, reason, detail), "blk" + sender.ToString() + method, 2f);
            BadScoutWatcherPlugin.LogExtraWarning(string.Format("[Block] {0} from {1} (actor {2}) dropped: {3}", method, name, sender, reason));

            return false;
        }

        /// <summary>
        /// Returns false to drop the RPC and true to let it run. It allows anything while blocking
        /// is off, from the local player, during join grace, from non-members, from the host or a
        /// recent host. Any exception is logged and the RPC is allowed.
        /// </summary>
        internal static bool Authorize(object instance, string method, object[] args)
        {
            try
            {
                if (!BadScoutWatcherPlugin.BlockRpcsOn)
                {
                    return true;
                }

                int sender = BadScoutWatcherPlugin.CurrentRpcSenderActorNumber;
                Photon.Realtime.Player local = PhotonNetwork.LocalPlayer;
                Photon.Realtime.Room room = PhotonNetwork.CurrentRoom;

                if (sender <= 0 || local == null || room == null || sender == local.ActorNumber)
                {
                    return true;
                }

                double now = WatchClock.Now;

                if (now - roomSeenAt < JoinGraceSeconds)
                {
                    return true;
                }

                if (room.Players == null || !room.Players.ContainsKey(sender))
                {
                    return true;
                }

                Photon.Realtime.Player master = PhotonNetwork.MasterClient;

                if (master != null && master.ActorNumber == sender)
                {
                    return true;
                }

                double hostedAt;

                if (HostedAt.TryGetValue(sender, out hostedAt) && now - hostedAt < HostGraceSeconds)
                {
                    return true;
                }

                switch (method)
                {
                    // These are dropped outright from any non-host who reaches this point.
                    case "RPC_GetKicked":
                    case "RPC_SyncTime":
                    case "RPCA_SyncTime":
                    case "RPCEndGame_ForceWin":
                    case "RPC_SyncAscent":
                    case "RPC_SyncRunSettings":
                    case "RPC_WarpToSegment":
                    case "RPCUpdateTimer":
                    case "SetRopeToClients":
                    case "RPCA_SpawnEruption":
                    case "RPC_SyncLava":
                    case "RPCA_ToggleWind":
                    case "RPC_NewPlayerSpawn":
                    case "RPC_MiniRunPlayerSpawn":
                    case "BeginIslandLoadRPC":
                    case "BeginAirportLoadRPC":
                        return Deny(sender, method, "a host-only command sent by a player who is not the host", "-");

                    case "RPCA_Die":
                    case "RPCA_PassOut":
                    case "RPC_PetrifyInstantly":
                    case "RPCA_Stick":
                        {
                            Character victim = ResolveCharacter(instance);
                            int victimOwner = OwnerActorOf(instance, victim);

                            // Allowed when the victim or its owner cannot be resolved, or when the
                            // sender owns the victim.
                            if (victim == null || victimOwner <= 0 || victimOwner == sender)
                            {
                                return true;
                            }

                            // Only RPCA_Die is excused by the cannibalism flag here; the other
                            // three are dropped for another's character regardless.
                            if (method == "RPCA_Die" && GameFields.Bool(victim.data, "cannibalismPermitted", false))
                            {
                                return true;
                            }

                            return Deny(sender, method, "a command that only the scout's own game sends, sent for another scout", "target actor " + victimOwner.ToString());
                        }

                    case "SyncStatusesRPC":
                    case "SyncAfflictionsRPC":
                    case "SyncThornsRPC_Remote":
                    case "RPCA_SetCrouch":
                    case "JumpRpc":
                    case "JetpackRPC":
                    case "RocketRPC":
                    case "RocketExplodeRPC":
                    case "CharacterDied":
                    case "CharacterPassedOut":
                    case "SetCharacterIdle_RPC":
                    case "EquipSlotRpc":
                    case "RPC_InitHoldingItem":
                    case "RefreshAllCharacterCarryWeightRPC":
                    case "RPCRemoveItemFromSlot":
                    case "RPC_SetInventory":
                        {
                            int targetOwner = OwnerActorOf(instance, ResolveCharacter(instance));

                            // Allowed when no owner is found or when the sender owns the target.
                            if (targetOwner <= 0 || targetOwner == sender)
                            {
                                return true;
                            }

                            return Deny(sender, method, "a command that only the scout's own game sends, sent for another scout", "target actor " + targetOwner.ToString());
                        }

                    case "RPCA_Kick":
                    case "RPCA_KickImpact":
                        // Allowed with kick mode on, during the end cutscene, or inside the ending
                        // box. Otherwise the sender's kick window opens and the RPC is dropped.
                        if (KickModeOn(instance) || BadScoutWatcherPlugin.IsEndCutscene() || InEndingArea(instance))
                        {
                            return true;
                        }

                        KickWindowUntil[sender] = now + KickWindowSeconds;

                        // Only RPCA_Kick produces a Puppeteer hit; RPCA_KickImpact is dropped
                        // without one.
                        if (method == "RPCA_Kick")
                        {
                            Submit(sender, new Hit("Puppeteer", 1f, "kicked while kick mode is off in this run", "method=RPCA_Kick", now, true));
                        }

                        return Deny(sender, method, "kick mode is off in this run", "the kick animation and its push are dropped");

                    case "RPCA_Fall":
                    case "RPCA_AddForceAtPosition":
                    case "RPCA_AddForceToBodyPart":
                        {
                            double kickUntil;

                            // Force RPCs are dropped only inside the sender's kick window and only
                            // onto other scouts. Example: a kick refused at t=100 sets 103, so a
                            // push at 101.5 is dropped and one at 103 is allowed.
                            if (!KickWindowUntil.TryGetValue(sender, out kickUntil) || now >= kickUntil)
                            {
                                return true;
                            }

                            Character pushed = ResolveCharacter(instance);
                            int pushedOwner = pushed != null && pushed.photonView != null && pushed.photonView.Owner != null
                                ? pushed.photonView.Owner.ActorNumber
                                : 0;

                            if (pushedOwner <= 0 || pushedOwner == sender)
                            {
                                return true;
                            }

                            return Deny(sender, method, "push from a kick that is not allowed in this run", "victim actor " + pushedOwner.ToString());
                        }

                    case "WarpPlayerRPC":
                        {
                            Character warped = ResolveCharacter(instance);

                            if (warped == null || args == null || args.Length < 1 || !(args[0] is Vector3 destination))
                            {
                                return true;
                            }

                            int warpedOwner = warped.photonView != null && warped.photonView.Owner != null
                                ? warped.photonView.Owner.ActorNumber
                                : 0;

                            if (warpedOwner <= 0)
                            {
                                return true;
                            }

                            if (warpedOwner != sender)
                            {
                                // Another scout's teleport is allowed when the sender threw a warp
                                // item at that target or any warp item exists in the scene.
                                if (OwnsThrownWarpItem(sender, warped) || AnyWarpItemInScene())
                                {
                                    return true;
                                }

                                blockedWarpPending = true;
                                WatchBlockedWarp(sender, warped, destination, now);

                                return Deny(sender, method, "teleported another scout with no warp item", string.Format("target actor {0} to ({1:F1}, {2:F1}, {3:F1})", warpedOwner, destination.x, destination.y, destination.z));
                            }

                            // Self-warps during a run are always allowed here; OnRpc scores those
                            // instead.
                            if (PeakContext.InRun())
                            {
                                return true;
                            }

                            if (Vector3.Distance(warped.transform.position, destination) < MinSelfWarpDistance)
                            {
                                return true;
                            }

                            object warpedData = warped.data;

                            // The rescue states mirror OnRpc's list except inAirport, which is not
                            // checked here.
                            if (PeakContext.BeingHauled(warped) ||
                                GameFields.Bool(warpedData, "dead", false) ||
                                GameFields.Bool(warpedData, "passedOut", false) ||
                                GameFields.Bool(warpedData, "fullyPassedOut", false) ||
                                GameFields.Bool(warpedData, "isCarried", false))
                            {
                                return true;
                            }

                            if (AnyWarpItemInScene())
                            {
                                return true;
                            }

                            // Marks the refusal, starts the bypass watch and submits a SelfWarp
                            // hit before returning Deny's false.
                            blockedWarpPending = true;
                            WatchBlockedWarp(sender, warped, destination, now);
                            Submit(sender, new Hit("SelfWarp", 0.8f, "teleported themselves in the airport with no warp item", "method=WarpPlayerRPC", now, false));

                            return Deny(sender, method, "teleported themselves in the airport with no warp item", string.Format("to ({0:F1}, {1:F1}, {2:F1})", destination.x, destination.y, destination.z));
                        }

                    case "RPC_SpawnItemInHandMaster":
                        {
                            string requested = args != null && args.Length >= 1 ? args[0] as string : null;

                            if (string.IsNullOrEmpty(requested))
                            {
                                return true;
                            }

                            // A missing or empty item name is allowed, since there is nothing to
                            // check.
                            if (SpawnInHandAllowed(requested))
                            {
                                return true;
                            }

                            return Deny(sender, method, "asked the host to put an item in their hand that the game would not", requested);
                        }
                }
            }
            catch (Exception ex)
            {
                BadScoutWatcherPlugin.LogExtraWarning("[Block] Authorize failed for " + method + ": " + ex.Message);
            }

            return true;
        }

        /// <summary>
        /// True when the name equals RunSettings.GRAPPLE_MODE_ITEM, or the game object name of any
        /// SpawnItemInHand component's item in the scene. Errors return true.
        /// </summary>
        private static bool SpawnInHandAllowed(string itemName)
        {
            try
            {
                if (!grappleLooked)
                {
                    grappleLooked = true;
                    // The RunSettings type is taken from the assembly that defines Character, and
                    // the property is looked up once.
                    Type runSettingsType = typeof(Character).Assembly.GetType("RunSettings");
                    grappleItemProperty = runSettingsType?.GetProperty("GRAPPLE_MODE_ITEM", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static);
                }

                if (grappleItemProperty != null && grappleItemProperty.GetValue(null) as string == itemName)
                {
                    return true;
                }

                foreach (SpawnItemInHand spawner in UnityEngine.Object.FindObjectsByType<SpawnItemInHand>(FindObjectsSortMode.None))
                {
                    if (spawner != null && spawner.item != null && spawner.item.gameObject.name == itemName)
                    {
                        return true;
                    }
                }
            }
            catch
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the text of MapHandler's current segment, or null when the type, instance or
        /// method is missing or a call fails.
        /// </summary>
        private static string ReadSegment()
        {
            try
            {
                if (!mapHandlerLooked)
                {
                    mapHandlerLooked = true;
                    mapHandlerType = typeof(Character).Assembly.GetType("MapHandler");
                }

                if (mapHandlerType == null)
                {
                    return null;
                }

                BindingFlags staticFlags = BindingFlags.FlattenHierarchy | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static;

                // The static Instance is read as a property first and as a field when that gives
                // nothing.
                object handler = mapHandlerType.GetProperty("Instance", staticFlags)?.GetValue(null);

                if (handler == null)
                {
                    handler = mapHandlerType.GetField("Instance", staticFlags)?.GetValue(null);
                }

                if (!GameFields.Alive(handler))
                {
                    return null;
                }

                // This method lookup is not cached and runs again on each slow tick.
                MethodInfo getCurrentSegment = mapHandlerType.GetMethod("GetCurrentSegment", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

                return getCurrentSegment?.Invoke(handler, null)?.ToString();
            }
            catch
            {
                return null;
            }
        }
    }
}
