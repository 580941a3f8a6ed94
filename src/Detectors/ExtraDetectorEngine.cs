/*
 * Runs per-player checks on remote scouts and turns their findings into flags through
 * BadScoutWatcherPlugin.FlagPlayer. Each actor gets an ExtraPlayerState, created on demand in a
 * static dictionary, that holds its own detector instances, timestamps and pending hits. Movement
 * packets, force RPCs, voice blocks, network rules and a ten-second cold/heat comparison all hand
 * their hits to Queue, which stores each with a due time. Tick later flushes due hits into Emit,
 * where cooldown, exemptions and repeat sightings decide whether a flag is raised. Tick also
 * prunes departed actors once a second. GameFields reads game members by name through cached
 * reflection and returns null or a fallback when a member is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

namespace BadScoutWatcher.Detectors
{
    /// <summary>
    /// Coordinates the extra detectors that run beside the built-in ones.
    ///
    /// Reads game data from three places:
    ///  1. Movement packets, handed over through OnMovementPacket.
    ///  2. Voice blocks captured by a VoiceTap attached to a Character's voice.
    ///  3. Watched force and jump RPCs and teleport events.
    ///
    /// Each remote player has his own bundle of detectors, each with its own
    /// state and cooldown. Every confirmed hit goes through
    /// BadScoutWatcherPlugin.FlagPlayer, the same pipeline as the built-in detectors.
    /// </summary>
    internal static class ExtraDetectorEngine
    {
        /// <summary>
        /// Movement hits wait this long before they are emitted, so a warp or
        /// revive reported just after them can still cancel them.
        /// </summary>
        private const double DeferSeconds = 0.6;

        /// <summary>Window in which repeat sightings of the same detector are counted.</summary>
        private const double SightingWindowSeconds = 120.0;

        /// <summary>Scouts closer than this to each other are treated as huddling.</summary>
        private const float HuddleDistance = 3.2f;

        /// <summary>
        /// Keyed by Photon actor number. GetState adds entries on demand, Forget removes them, and
        /// Shutdown clears them all. OnJumpRpc, OnTeleportEvent, ResetPlayer and TeleportedRecently
        /// only look up existing entries and do not create any.
        /// </summary>
        private static readonly Dictionary<int, ExtraPlayerState> States = new Dictionary<int, ExtraPlayerState>();
        /// <summary>
        /// Reused snapshot of States.Values, so loops run over a fixed list without allocating each
        /// frame. Tick fills it for its drain/flush loop, and RunStatusWindow refills it
        /// afterwards. The two uses follow one another and do not overlap.
        /// </summary>
        private static readonly List<ExtraPlayerState> Scratch = new List<ExtraPlayerState>();
        /// <summary>
        /// Maintain collects departed actors here while it enumerates States and calls Forget only
        /// after the loop, because removing dictionary entries during enumeration throws.
        /// </summary>
        private static readonly List<int> StaleActors = new List<int>();

        /// <summary>
        /// Recent force RPC senders per target. When a target receives force RPCs
        /// from 3 or more distinct senders within 2 s, the pushes are ignored.
        /// </summary>
        private static readonly Dictionary<int, List<KeyValuePair<double, int>>> ForceCrowd = new Dictionary<int, List<KeyValuePair<double, int>>>();

        /// <summary>
        /// Time of the last one-second maintenance pass. Maintain also passes it to
        /// NetworkRuleEngine.NoteCharacter as the time of the current pass.
        /// </summary>
        private static double lastMaintenance;
        private static double lastStatusWindow;
        /// <summary>
        /// Latches after the first exception, so LogFailure writes a single warning and swallows
        /// every later failure without output.
        /// </summary>
        private static bool failureLogged;

        /// <summary>Same-frame reusable rise list; single-threaded Update path.</summary>
        private static readonly List<float> PeerRises = new List<float>();

        /// <summary>
        /// Throttles the status line in Tick to one every 30 s of WatchClock time.
        /// </summary>
        private static double lastStatusLog;

        /// <summary>Counters reported in the periodic status line.</summary>
        internal static int PacketsSeen;

        /// <summary>
        /// These counters are only incremented in this class. Shutdown does not reset them, so the
        /// status line shows running totals.
        /// </summary>
        internal static int RpcsSeen;
        internal static int HitsQueued;
        internal static int FlagsRaised;

        /// <summary>
        /// Master switch for the extra detectors. On unless the config entry
        /// exists and is switched off.
        /// </summary>
        public static bool MasterEnabled => BadScoutWatcherPlugin.ConfigExtraDetectors == null || BadScoutWatcherPlugin.ConfigExtraDetectors.Value;

        /// <summary>
        /// Unlike MasterEnabled, a detector counts as off unless its id is present in
        /// ConfigDetectors with a non-null entry set to true. An unknown id therefore disables it.
        /// </summary>
        public static bool IsEnabled(string id)
        {
            // Filled by TryGetValue; a null entry also fails the check.
            BepInEx.Configuration.ConfigEntry<bool> entry;
            return BadScoutWatcherPlugin.ConfigDetectors.TryGetValue(id, out entry) && entry != null && entry.Value;
        }

        /// <summary>
        /// Lazily creates the bundle for an actor, and also replaces a stored null. Every caller
        /// receives a usable state.
        /// </summary>
        internal static ExtraPlayerState GetState(int actor)
        {
            ExtraPlayerState state;
            // Filled by TryGetValue; a missing or null value leads to a fresh state.
            if (!States.TryGetValue(actor, out state) || state == null)
            {
                state = new ExtraPlayerState(actor);
                States[actor] = state;
            }

            return state;
        }

        /// <summary>
        /// Returns 0 for a null character, a missing PhotonView or a view without owner. Callers
        /// treat any value of 0 or below as "no actor".
        /// </summary>
        private static int ActorOf(Character character)
        {
            if (character == null)
                return 0;

            // An unowned view fails the test on the next line and yields 0.
            PhotonView view = character.photonView;
            return view != null && view.Owner != null ? view.Owner.ActorNumber : 0;
        }

        // ---- Game events ----

        internal static void OnMovementPacket(Character character, BadScoutWatcherPlugin.PlayerData player, CharacterSyncData packet, bool rawGrounded, bool grounded, bool flightExempt, Component tracked)
        {
            // Called for each movement packet of a player. Every enabled sample detector sees one
            // shared Sample, and any hit it returns is queued with DeferSeconds of delay so a warp
            // reported shortly after can still cancel it.
            if (!MasterEnabled)
                return;

            try
            {
                // The character reference is refreshed on every packet. Maintain relies on it to
                // attach voice taps and to feed NetworkRuleEngine.
                ExtraPlayerState st = GetState(player.ActorNumber);
                st.Character = character;

                double now = WatchClock.Now;
                // LastPacketAt is NaN after creation or ResetMotion, so the first packet gets dt
                // 0. A packet under 4 ms after the last accepted one is dropped without moving
                // LastPacketAt. For example, with packets at 1.000, 1.003 and 1.005 s, the middle
                // one is dropped and the last one gets dt 0.005.
                double dt = double.IsNaN(st.LastPacketAt) ? 0.0 : now - st.LastPacketAt;
                if (!double.IsNaN(st.LastPacketAt) && dt < 0.004)
                    return;

                // Set before the enabled check below, so the packet gap stays accurate even while
                // every sample detector is off.
                st.LastPacketAt = now;
                PacketsSeen++;

                // While the local game is lagging, the sample is built with an interval of at
                // least one second, e.g. a 0.05 s gap becomes 1.0.
                if (BadScoutWatcherPlugin.IsLagging())
                    dt = Math.Max(dt, 1.0);

                // Skips building a Sample when no sample detector is enabled. The packet has still
                // been counted and timed above.
                bool anyEnabled = false;
                foreach (ISampleDetector detector in st.SampleDetectors)
                {
                    if (IsEnabled(detector.Id))
                    {
                        anyEnabled = true;
                        break;
                    }
                }
                if (!anyEnabled)
                    return;

                // The sample is built once per packet. The enabled state of GroundedInAir, Noclip
                // and Landing and the player's injury event count are passed to the sampler as
                // well.
                Sample sample = GameSampler.Build(character, st, packet, grounded, flightExempt, tracked, now, (float)dt,
                    IsEnabled("GroundedInAir"), IsEnabled("Noclip"), IsEnabled("Landing"), player.InjuryEventCount);

                foreach (ISampleDetector detector in st.SampleDetectors)
                {
                    if (!IsEnabled(detector.Id))
                        continue;

                    // GroundedInAir alone is given the raw grounded flag rather than the processed
                    // one passed to the sampler.
                    Sample input = sample;
                    if (detector.Id == "GroundedInAir")
                        input.Grounded = rawGrounded;

                    Hit hit = detector.Observe(input);
                    // Hits are deferred rather than emitted. FlushPending and ResetMotion get the
                    // chance to drop them once a teleport is known.
                    if (hit != null)
                        Queue(st, hit, DeferSeconds);
                }
            }
            catch (Exception ex)
            {
                // Any exception ends handling of this packet, and only the first one is ever
                // logged.
                LogFailure(ex);
            }
        }

        /// <summary>
        /// Only stamps the jump time on an actor that already has a state. It does not check
        /// MasterEnabled.
        /// </summary>
        internal static void OnJumpRpc(CharacterMovement movement)
        {
            try
            {
                // The owning character is read by reflection from a member named "character". A
                // missing member gives null, and ActorOf then returns 0.
                Character character = GameFields.Get(movement, "character") as Character;
                int actor = ActorOf(character);
                if (actor > 0 && States.TryGetValue(actor, out ExtraPlayerState st) && st != null)
                    st.LastJumpRpcAt = WatchClock.Now;
            }
            catch (Exception ex)
            {
                LogFailure(ex);
            }
        }

        /// <summary>
        /// Stamps the teleport time and resets motion for an existing state. ResetMotion also
        /// clears Pending, so every queued hit of that player is discarded, including voice and
        /// network hits.
        /// </summary>
        internal static void OnTeleportEvent(Character character)
        {
            try
            {
                int actor = ActorOf(character);
                if (actor <= 0 || !States.TryGetValue(actor, out ExtraPlayerState st) || st == null)
                    return;

                // This stamp drives the 1.5 s drop in FlushPending, the 30 s cold/heat exclusion
                // and TeleportedRecently.
                st.LastTeleportEventAt = WatchClock.Now;
                st.ResetMotion();
            }
            catch (Exception ex)
            {
                LogFailure(ex);
            }
        }

        /// <summary>True when the target has been pushed by 3 or more distinct senders in the last 2 s.</summary>
        private static bool CrowdPush(int targetActor, int sender, double now)
        {
            // The new push is appended before pruning, so it counts towards its own test. For
            // example, pushes from A at 10.0, B at 11.0 and C at 11.5 give three distinct senders
            // and true. A fourth push at 12.5 first prunes A's 2.5 s old entry. Repeat pushes from
            // one sender count once.
            if (!ForceCrowd.TryGetValue(targetActor, out List<KeyValuePair<double, int>> pushes) || pushes == null)
            {
                pushes = new List<KeyValuePair<double, int>>();
                ForceCrowd[targetActor] = pushes;
            }

            pushes.Add(new KeyValuePair<double, int>(now, sender));
            // Entries older than 2 s are removed on every call, so each list only grows with
            // pushes inside that window.
            pushes.RemoveAll(e => now - e.Key > 2.0);

            HashSet<int> senders = new HashSet<int>();
            foreach (KeyValuePair<double, int> push in pushes)
                senders.Add(push.Value);

            // Targets without an owner all share key 0, since OnForceRpc passes TargetOwnerActor 0
            // for them.
            return senders.Count >= 3;
        }

        /// <summary>
        /// Handles one watched force RPC aimed at a character. The RPC is attributed to its sender
        /// and fed, after the crowd and same-frame filters, into that sender's ForceSpam detector
        /// for this target.
        /// </summary>
        internal static void OnForceRpc(Character target, string method)
        {
            if (!MasterEnabled || !IsEnabled("ForceSpam"))
                return;

            try
            {
                // The sender comes from the RPC currently being handled. Unknown senders and the
                // local player's own RPCs are ignored.
                int senderActor = BadScoutWatcherPlugin.CurrentRpcSenderActorNumber;
                Photon.Realtime.Player local = PhotonNetwork.LocalPlayer;
                if (senderActor <= 0 || local == null || senderActor == local.ActorNumber)
                    return;

                // Creates a state for the sender if needed, so a player who only sends RPCs still
                // gets tracked.
                ExtraPlayerState st = GetState(senderActor);
                // A sender whose live character has its dead flag set is ignored.
                if (st.Character != null && GameFields.Alive(st.Character) && GameFields.Bool(st.Character.data, "dead", false))
                    return;

                PhotonView view = target.photonView;
                Photon.Realtime.Player owner = view != null ? view.Owner : null;
                Photon.Realtime.Player host = PhotonNetwork.MasterClient;

                // The exemptions are not applied here. They travel in RpcFacts, and the detector
                // decides what they change.
                ForceExemptions(st, target, out bool senderHoldsHook, out bool targetHeld);

                RpcFacts facts = new RpcFacts
                {
                    Time = WatchClock.Now,
                    Method = method,
                    SenderActor = senderActor,
                    SenderIsHost = host != null && host.ActorNumber == senderActor,
                    TargetOwnerActor = owner != null ? owner.ActorNumber : 0,
                    TargetIsCharacter = true,
                    TargetName = owner != null && !string.IsNullOrEmpty(owner.NickName) ? owner.NickName : "another scout",
                    SenderHoldingRescueHook = senderHoldsHook,
                    TargetHeldByCreature = targetHeld,
                };

                // The crowd check runs before the frame filter, so every RPC, including same-frame
                // repeats, is recorded in the crowd list.
                if (CrowdPush(facts.TargetOwnerActor, senderActor, facts.Time))
                    return;
                // Only the first RPC per target per frame reaches the detector, so a burst of RPCs
                // within one frame counts once.
                if (!st.NewForceFrame(facts.TargetOwnerActor, Time.frameCount))
                    return;

                // Each target has its own ForceSpamDetector on the sender's state, so pushes
                // against different scouts are counted apart.
                Hit hit = st.ForceSpamFor(facts.TargetOwnerActor).Observe(in facts);
                // ForceSpam hits skip the movement delay and are due at once.
                if (hit != null)
                    Queue(st, hit, 0.0);
            }
            catch (Exception ex)
            {
                LogFailure(ex);
            }
        }

        /// <summary>
        /// A force RPC is a legitimate push while the sender holds a hook, rope or
        /// other helper item, or while the target is held, carried, webbed or trapped.
        /// </summary>
        internal static void ForceExemptions(ExtraPlayerState st, Character target, out bool senderHoldsHook, out bool targetHeld)
        {
            // All reads go through GameFields, so a member the game lacks reads as null or false
            // and counts as not exempt.
            object targetData = target.data;
            // Get returns null for a null target, so the chained lookup yields null when "refs" is
            // missing.
            object targetAfflictions = GameFields.Get(GameFields.Get(target, "refs"), "afflictions");

            // Either a helper item matched by name, or PeakContext's own rescue-hook check on the
            // sender's live character, sets the flag.
            senderHoldsHook = SenderHoldsHelperItem(st)
                || (st.Character != null && GameFields.Alive(st.Character) && PeakContext.HoldingRescueHook(st.Character));

            // Has requires a live value, so a destroyed Unity object in one of these members does
            // not count as a grab or carry.
            targetHeld = GameFields.Has(targetData, "grabbingPlayer")
                || GameFields.Has(targetData, "grabbedPlayer")
                || GameFields.Has(targetData, "carrier")
                || GameFields.Has(targetData, "carriedPlayer")
                || GameFields.Bool(targetData, "isCarried", false)
                || GameFields.Bool(targetAfflictions, "isWebbed", false)
                || GameFields.Bool(targetAfflictions, "isFlyTrapped", false)
                || PeakContext.BeingHauled(target);
        }

        /// <summary>Queues a hit found by the network rules for its sender.</summary>
        internal static void SubmitNetworkHit(int senderActor, Hit hit)
        {
            // Checked here and again in Emit, so a detector switched off after queueing still
            // raises no flag.
            if (!MasterEnabled || !IsEnabled(hit.Detector))
                return;
            Queue(GetState(senderActor), hit, 0.0);
        }

        private static bool SenderHoldsHelperItem(ExtraPlayerState sender)
        {
            // Without a live character or a live current item, the sender is treated as holding
            // nothing.
            Character attacker = sender.Character;
            if (attacker == null || !GameFields.Alive(attacker))
                return false;

            object item = GameFields.Get(attacker.data, "currentItem");
            if (!GameFields.Alive(item))
                return false;

            // `+` binds tighter than `??`, so the whole string is built first. For an item that is
            // not a Unity object, the name part is null, and the text ends with the type name and
            // a space.
            string text = item.GetType().Name + " " + (item as UnityEngine.Object)?.name ?? string.Empty;
            string lowered = text.ToLowerInvariant();
            // Case-insensitive substring match. For example, an object named "Rope Coil" gives "…
            // rope coil", which contains "rope" and exempts the push.
            return lowered.Contains("hook") || lowered.Contains("rescue") || lowered.Contains("rope") || lowered.Contains("grapple") || lowered.Contains("launch");
        }


        // ---- Per-frame work ----

        internal static void Tick()
        {
            // Per-frame driver. It advances the network rules, logs status, then for each player
            // drains voice and flushes due hits. Maintenance runs once a second and the cold/heat
            // window once every ten seconds.
            if (!MasterEnabled)
                return;

            try
            {
                double now = WatchClock.Now;
                // Network rules tick every frame before any hits are flushed, so hits they submit
                // in this call can be flushed in the loop below once due.
                NetworkRuleEngine.Tick(now);

                if (now - lastStatusLog >= 30.0)
                {
                    lastStatusLog = now;
                    // The status line is only written while in a room, but the 30 s timer restarts
                    // either way.
                    if (PhotonNetwork.InRoom)
                        BadScoutWatcherPlugin.LogExtraInfo($"[Extra] status: {(PhotonNetwork.IsMasterClient ? "host" : "client")}, watching {States.Count} remote player(s), "
                            + $"{PacketsSeen} movement packets, {RpcsSeen} watched RPCs, {HitsQueued} hits, {FlagsRaised} flags raised.");
                }

                Scratch.Clear();
                Scratch.AddRange(States.Values);
                foreach (ExtraPlayerState st in Scratch)
                {
                    // Voice is drained before the flush, so FlushPending sees any voice hit
                    // already queued for this player.
                    DrainVoice(st, now);
                    FlushPending(st, now);
                }

                if (now - lastMaintenance >= 1.0)
                {
                    lastMaintenance = now;
                    // lastMaintenance is updated before Maintain runs, so Maintain passes the
                    // current pass time to NoteCharacter.
                    Maintain();
                }

                // Cold / heat sums are compared once every ten seconds.
                if (now - lastStatusWindow >= 10.0)
                {
                    lastStatusWindow = now;
                    RunStatusWindow(now);
                }
            }
            catch (Exception ex)
            {
                LogFailure(ex);
            }
        }

        private static void DrainVoice(ExtraPlayerState st, double now)
        {
            // A missing or destroyed tap means no voice data for this player in this frame.
            VoiceTap tap = st.Tap;
            if (tap == null || !GameFields.Alive(tap))
                return;

            int budget = 0;
            // At most 600 blocks per player per frame. The budget check comes first, so no block
            // is dequeued and lost once the budget is spent, and the rest wait for the next frame.
            while (budget++ < 600 && tap.Blocks.TryDequeue(out VoiceBlock block))
            {
                foreach (IVoiceDetector detector in st.VoiceDetectors)
                {
                    if (!IsEnabled(detector.Id))
                        continue;

                    Hit hit = detector.Observe(block);
                    if (hit != null)
                        Queue(st, hit, 0.0);
                }
            }

            // Each enabled voice detector also gets a time tick, even in a frame with no blocks.
            foreach (IVoiceDetector detector in st.VoiceDetectors)
            {
                if (!IsEnabled(detector.Id))
                    continue;

                Hit hit = detector.Tick(now);
                if (hit != null)
                    Queue(st, hit, 0.0);
            }
        }

        private static void Queue(ExtraPlayerState st, Hit hit, double deferSeconds)
        {
            // Counts every queued hit, including ones later dropped by FlushPending, Emit or
            // ResetMotion.
            HitsQueued++;
            // Due is WatchClock.Now plus the delay. With delay 0, the hit is emitted at the first
            // flush whose time has reached it.
            st.Pending.Add(new ExtraPlayerState.PendingHit
            {
                Hit = hit,
                Due = WatchClock.Now + deferSeconds,
            });
        }

        /// <summary>
        /// Emits every due hit. Movement hits are dropped while the ending cutscene
        /// plays or when a warp / revive came within 1.5 s of them; voice, network,
        /// ForceSpam, ColdHeat and HostOnlySpawn hits are not.
        /// </summary>
        private static void FlushPending(ExtraPlayerState st, double now)
        {
            // Walks backwards, so RemoveAt does not shift entries that have not been visited yet.
            // Due hits are therefore handled newest first.
            for (int i = st.Pending.Count - 1; i >= 0; i--)
            {
                ExtraPlayerState.PendingHit entry = st.Pending[i];
                if (now < entry.Due)
                    continue;

                st.Pending.RemoveAt(i);

                // Any id that is not a voice or network id and not one of the three named ones is
                // treated as a movement hit; in practice these are the sample detectors' hits.
                bool isMovementHit = !ExtraDetectorCatalog.IsVoice(entry.Hit.Detector)
                    && !ExtraDetectorCatalog.IsNetwork(entry.Hit.Detector)
                    && entry.Hit.Detector != "ForceSpam" && entry.Hit.Detector != "ColdHeat" && entry.Hit.Detector != "HostOnlySpawn";

                if (isMovementHit && BadScoutWatcherPlugin.IsEndCutscene())
                {
                    BadScoutWatcherPlugin.LogSkip(st.Actor, DetectorIds.DisplayName(entry.Hit.Detector), $"the ending cutscene / credits is playing | {entry.Hit.Raw}");
                    continue;
                }
                // Drops a movement hit when a teleport stamp is no more than 1.5 s older than the
                // hit. For example, a hit at 100.0 is dropped after a teleport at 98.6 but kept
                // after one at 98.4. A teleport after queueing has already emptied Pending through
                // ResetMotion.
                if (isMovementHit && st.LastTeleportEventAt >= entry.Hit.Time - 1.5)
                {
                    BadScoutWatcherPlugin.LogExtraInfo($"[Extra] Dropped {entry.Hit.Detector} for actor {st.Actor}: a warp / revive happened at the same moment.");
                    BadScoutWatcherPlugin.LogSkip(st.Actor, DetectorIds.DisplayName(entry.Hit.Detector), $"a warp / revive happened at the same moment | {entry.Hit.Raw}");
                    continue;
                }

                // Only hits that survive both checks go on to Emit, which may still reject them.
                Emit(st, entry.Hit);
            }
        }

        /// <summary>
        /// The last step before a hit becomes a flag. Applies the cooldown, the
        /// item and floor exemptions and the repeat-sighting rule, then hands off
        /// to the shared pipeline.
        /// </summary>
        private static void Emit(ExtraPlayerState st, Hit hit)
        {
            // Hits for players no longer in the plugin's player table are discarded silently.
            string id = hit.Detector;
            if (!MasterEnabled || !IsEnabled(id))
                return;
            if (!BadScoutWatcherPlugin.Players.TryGetValue(st.Actor, out BadScoutWatcherPlugin.PlayerData player) || player == null)
                return;

            double now = WatchClock.Now;
            // The cooldown counts from the last flag actually raised for this detector. Skipped
            // and noted hits do not restart it, and hits inside the cooldown add no sighting.
            if (st.LastFlagAt.TryGetValue(id, out double last) && now - last < ExtraDetectorCatalog.CooldownSeconds(id))
                return;

            // A scout holding a hover item may legitimately leave the ground.
            if (id == "Flight" || id == "DefyGravity" || id == "GroundedInAir" || id == "SuperJump" || id == "Landing")
            {
                // Hover-item exemption is silent: no skip is logged.
                if (BadScoutWatcherPlugin.HasHoverItem(st.Actor))
                    return;

                // A floor less than 1 m below them points to a ground check glitch, not flight.
                if ((id == "Flight" || id == "DefyGravity")
                    && player.FloorHeightNow >= 0f && player.FloorHeightNow < 1.0f
                    && player.FloorHeightPeak < 1.0f)
                {
                    BadScoutWatcherPlugin.LogSkip(st.Actor, DetectorIds.DisplayName(id), $"floor is only {player.FloorHeightNow:F1} m below them: ground check glitch, not flight | {hit.Raw}");
                    return;
                }

                // Reached only by the five listed ids when neither exemption applied.
                BadScoutWatcherPlugin.LogLoadout(st.Actor, DetectorIds.DisplayName(id));
            }

            string name = DetectorIds.DisplayName(id);
            // For detectors needing several sightings, each hit adds a timestamp, and timestamps
            // older than the window are pruned first. With a need of 2, a hit at 10 s is only
            // noted. A second one at 90 s confirms it, but one at 140 s does not, because the 10 s
            // entry is pruned (130 > 120) and the count stays at 1.
            int need = ExtraDetectorCatalog.SightingsNeeded(id);
            if (need > 1)
            {
                if (!st.Sightings.TryGetValue(id, out List<double> times) || times == null)
                {
                    times = new List<double>();
                    st.Sightings[id] = times;
                }
                // Hunger reports at most once per 480 s window, so its sightings are kept for two.
                times.RemoveAll(t => now - t > (id == "Hunger" ? 960.0 : SightingWindowSeconds));
                times.Add(now);
                if (times.Count < need)
                {
                    string logMessage = $"{player.PlayerName} (actor {st.Actor}) | {name} noted, waiting for a second sighting | {hit.Reason} [{hit.Raw}]";
                    BadScoutWatcherPlugin.LogExtraInfo("[Extra] " + logMessage);
                    LobbyLogger.Record("NOTE", logMessage);
                    return;
                }

                // Two or more other scouts with a ColdHeat sighting within 5 s of this
                // one point to weather or a campfire rather than a cheat.
                if (id == "ColdHeat" && times.Count > 0)
                {
                    // Other scouts are compared against now, the current sighting in this
                    // player's window.
                    int simultaneous = 0;
                    foreach (KeyValuePair<int, ExtraPlayerState> other in States)
                    {
                        if (other.Key == st.Actor || other.Value == null)
                            continue;
                        if (other.Value.Sightings.TryGetValue(id, out List<double> otherTimes)
                            && otherTimes != null && otherTimes.Exists(t => Math.Abs(t - now) <= 5.0))
                            simultaneous++;
                    }
                    if (simultaneous >= 2)
                    {
                        // Clearing means the player must build up the full number of sightings
                        // again.
                        times.Clear();
                        BadScoutWatcherPlugin.LogSkip(st.Actor, name, $"{simultaneous + 1} scouts showed the same result within 5 s: weather or a campfire, not a cheat | {hit.Raw}");
                        return;
                    }
                }
                // Cleared on confirmation, so the next flag again needs a full set of fresh
                // sightings.
                times.Clear();
            }

            // The cooldown starts here, only when a flag is actually raised.
            st.LastFlagAt[id] = now;
            FlagsRaised++;

            BadScoutWatcherPlugin.LogExtraInfo($"[Extra] Evidence for {player.PlayerName}: {name} [{hit.Raw}]");
            BadScoutWatcherPlugin.LobbyNote("EVIDENCE", $"{player.PlayerName} (actor {st.Actor}) | {name} confirmed | {hit.Reason} [{hit.Raw}]", null, 0f);
            BadScoutWatcherPlugin.FlagPlayer(
                st.Actor,
                player.PlayerName,
                player.PlayerId,
                name,
                ExtraDetectorCatalog.Severity(id),
                hit.Reason,

                // Full-threat detectors give 100 points, enough to release the vote on their own.
                ExtraDetectorCatalog.FullThreat(id) ? 100 : ExtraDetectorCatalog.PointsFor(id, hit.Weight),
                hit.Proof
            );
        }

        /// <summary>
        /// Once-a-second upkeep. It drops actors the plugin no longer lists, clears references to
        /// destroyed objects, feeds live characters to NetworkRuleEngine, and attaches or toggles
        /// voice taps.
        /// </summary>
        private static void Maintain()
        {
            StaleActors.Clear();
            bool wantTaps = false;
            foreach (string id in ExtraDetectorCatalog.Implemented)
            {
                // Taps are wanted as soon as any one implemented voice detector is enabled.
                if (ExtraDetectorCatalog.IsVoice(id) && IsEnabled(id))
                {
                    wantTaps = true;
                    break;
                }
            }

            foreach (KeyValuePair<int, ExtraPlayerState> entry in States)
            {
                ExtraPlayerState st = entry.Value;
                // An actor missing from the plugin's player table is forgotten after the loop,
                // together with its tap and network rule state.
                if (!BadScoutWatcherPlugin.Players.ContainsKey(entry.Key))
                {
                    StaleActors.Add(entry.Key);
                    continue;
                }

                // Destroyed Unity objects compare equal to null, so stale references are replaced
                // by plain null here.
                if (st.Character != null && !GameFields.Alive(st.Character))
                    st.Character = null;
                if (st.Tap != null && !GameFields.Alive(st.Tap))
                    st.Tap = null;
                if (st.Character == null)
                    continue;

                NetworkRuleEngine.NoteCharacter(st, lastMaintenance);

                // A tap is attached only when one is wanted. If AttachTap returns null, it is
                // tried again on the next pass.
                if (st.Tap == null && wantTaps)
                    st.Tap = AttachTap(st.Character);
                // Voice detectors turning off only deactivates an existing tap. It stays attached
                // and is reused when they turn back on.
                if (st.Tap != null)
                    st.Tap.Active = wantTaps;
            }

            foreach (int actor in StaleActors)
                Forget(actor);
        }

        private static VoiceTap AttachTap(Character character)
        {
            try
            {
                // The voice component is reached by reflection through the character's "refs"
                // member.
                object refs = GameFields.Get(character, "refs");
                object voice = GameFields.Get(refs, "voice");
                if (voice is Component component)
                {
                    // An existing VoiceTap on the same GameObject is reused, so repeated calls do
                    // not stack components.
                    VoiceTap tap = component.GetComponent<VoiceTap>();
                    if (tap == null)
                        tap = component.gameObject.AddComponent<VoiceTap>();
                    return tap;
                }
            }
            catch (Exception ex)
            {
                LogFailure(ex);
            }

            // Returned when the voice member is missing or not a Component, or when attaching
            // threw.
            return null;
        }

        // ---- 10-second status window ----

        /// <summary>
        /// Refreshes every remote's cold / heat values and their rise since the
        /// last window, then compares each eligible player's rise with the rises
        /// of peers within 25 m. Dead, passed out, carried, invincible, airport,
        /// recently warped and out-of-run players are excluded, as is the cold
        /// part for scouts huddling together or standing in a cold-removing field.
        /// </summary>
        private static void RunStatusWindow(double now)
        {
            // First pass: takes a new cold and heat reading for each player and works out its rise
            // since the previous window. Second pass: compares each player's rise with nearby
            // peers.
            bool coldOn = IsEnabled("ColdHeat");
            Scratch.Clear();
            Scratch.AddRange(States.Values);

            // Records whether each player already had a reading before this window. A first
            // reading has rise 0 and serves only as a baseline, so it is neither judged nor used
            // as a peer.
            Dictionary<int, bool> preValid = new Dictionary<int, bool>();
            foreach (ExtraPlayerState st in Scratch)
            {
                // Switching ColdHeat off, or losing the character, invalidates the baseline. The
                // next window then only primes the values again.
                if (!coldOn || st.Character == null || !GameFields.Alive(st.Character))
                {
                    st.StatusPrevValid = false;
                    continue;
                }

                object afflictions = GameFields.Get(GameFields.Get(st.Character, "refs"), "afflictions");
                float cold = GameSampler.ReadCold(afflictions);
                float heat = GameSampler.ReadHot(afflictions);
                preValid[st.Actor] = st.StatusPrevValid;
                // Rise is the change between windows. For example, cold 0.30 last window and 0.45
                // now give a rise of 0.15.
                st.StatusRise[0] = st.StatusPrevValid ? cold - st.StatusPrev[0] : 0f;
                st.StatusRise[1] = st.StatusPrevValid ? heat - st.StatusPrev[1] : 0f;
                st.StatusPrev[0] = cold;
                st.StatusPrev[1] = heat;
                st.StatusPrevValid = true;
            }

            // With the detector off, the pass above only invalidated baselines.
            if (!coldOn)
                return;

            foreach (ExtraPlayerState st in Scratch)
            {
                // Skips players without a prior reading for this window.
                if (!preValid.TryGetValue(st.Actor, out bool valid) || !valid || st.Character == null)
                    continue;

                object data = st.Character.data;
                // Excluded players are still passed to the detector, with the exclusion flag set,
                // rather than skipped.
                bool excluded = GameFields.Bool(data, "dead", false)
                    || GameFields.Bool(data, "passedOut", false)
                    || GameFields.Bool(data, "isCarried", false)
                    || GameFields.Bool(data, "isInvincible", false)
                    || GameFields.Bool(st.Character, "inAirport", false)
                    || now - st.LastTeleportEventAt < 30.0
                    || !PeakContext.InRun();

                // Another scout within huddle distance.
                Vector3 atFeet = st.Character.transform.position;
                bool huddling = false;
                foreach (ExtraPlayerState other in Scratch)
                {
                    if (other == st || other.Character == null || !GameFields.Alive(other.Character))
                        continue;
                    // Squared distances avoid a square root: 3.2 m becomes 10.24. Any live
                    // character counts for huddling, whether or not it is eligible itself.
                    if ((other.Character.transform.position - atFeet).sqrMagnitude <= HuddleDistance * HuddleDistance)
                    {
                        huddling = true;
                        break;
                    }
                }

                // The local player within huddle distance counts as well.
                if (!huddling)
                {
                    // The local character is checked separately against the same distance. The
                    // inequality guard stops a state holding the local character from counting
                    // itself.
                    Character local = Character.localCharacter;
                    if (local != null && GameFields.Alive(local) && local != st.Character
                        && (local.transform.position - atFeet).sqrMagnitude <= HuddleDistance * HuddleDistance)
                        huddling = true;
                }

                // Only looked up when not huddling, since huddling already excludes the cold part.
                bool inColdRemovingField = !huddling && PeakContext.InColdRemovingField(st.Character);

                // Index 0 is cold and 1 is heat, matching StatusPrev and StatusRise.
                for (int component = 0; component < 2; component++)
                {
                    PeerRises.Clear();
                    foreach (ExtraPlayerState other in Scratch)
                    {
                        // Peers need a valid prior reading too. Their own exclusions are not
                        // applied, so an excluded peer's rise still counts.
                        if (other == st || other.Character == null || !preValid.TryGetValue(other.Actor, out bool otherValid) || !otherValid)
                            continue;
                        // Peers farther than 25 m (625 squared) are left out. The list may end up
                        // empty.
                        if ((other.Character.transform.position - atFeet).sqrMagnitude > 25f * 25f)
                            continue;
                        PeerRises.Add(other.StatusRise[component]);
                    }

                    // ColdProtected receives the player's current heat reading, and HeatProtected
                    // the current cold reading.
                    bool excludeComponent = excluded
                        || (component == 0 && (huddling || inColdRemovingField))
                        || (component == 0
                            ? PeakContext.ColdProtected(st.Character, st.StatusPrev[1])
                            : PeakContext.HeatProtected(st.Character, st.StatusPrev[0]));
                    // Each player has one StatusPeer. The component name "Cold" or "Hot" tells the
                    // detector which reading it is given.
                    Hit hit = st.StatusPeer.Observe(now, component == 0 ? "Cold" : "Hot", st.StatusRise[component], st.StatusPrev[component], PeerRises, excludeComponent);
                    if (hit != null)
                        Queue(st, hit, 0.0);
                }
            }
        }

        internal static bool TeleportedRecently(int actor, double seconds)
        {
            // An unknown actor, or one never teleported, gives false. NegativeInfinity makes the
            // elapsed time infinite.
            return States.TryGetValue(actor, out ExtraPlayerState st) && st != null && WatchClock.Now - st.LastTeleportEventAt < seconds;
        }

        internal static void ResetPlayer(int actor)
        {
            // Resets motion and clears Pending but leaves LastTeleportEventAt alone. So unlike
            // OnTeleportEvent, it does not start the 1.5 s drop or the 30 s cold/heat exclusion.
            if (States.TryGetValue(actor, out ExtraPlayerState st) && st != null)
                st.ResetMotion();
        }

        internal static void Forget(int actor)
        {
            if (!States.TryGetValue(actor, out ExtraPlayerState st) || st == null)
                return;

            // Pending hits, sightings and cooldowns go away with the state, so a returning actor
            // starts fresh.
            States.Remove(actor);
            NetworkRuleEngine.Forget(actor);
            DestroyTap(st);
        }

        internal static void Shutdown()
        {
            // Destroys every tap before clearing the states and the network rules.
            foreach (ExtraPlayerState st in States.Values)
                DestroyTap(st);
            States.Clear();
            NetworkRuleEngine.Shutdown();
        }

        private static void DestroyTap(ExtraPlayerState st)
        {
            try
            {
                // Active is cleared first because Unity's Destroy takes effect only at the end of
                // the frame.
                if (st.Tap != null && GameFields.Alive(st.Tap))
                {
                    st.Tap.Active = false;
                    UnityEngine.Object.Destroy(st.Tap);
                }
            }
            catch { }

            // The reference is cleared even when destruction threw.
            st.Tap = null;
        }

        private static void LogFailure(Exception ex)
        {
            // Only the first failure is written, once per process, since the flag is not reset in
            // this class.
            if (failureLogged)
                return;
            failureLogged = true;
            BadScoutWatcherPlugin.LogExtraWarning($"[Extra] An extra detector failed and will keep failing quietly: {ex}");
        }
    }

    /// <summary>
    /// Per-remote-player collection of detectors plus the observed state they share.
    /// </summary>
    internal sealed class ExtraPlayerState
    {
        /// <summary>
        /// Actor number this bundle belongs to, fixed at construction.
        /// </summary>
        public readonly int Actor;
        /// <summary>
        /// Filled once in the constructor. Order sets the order of Observe calls and of hits queued
        /// from one packet.
        /// </summary>
        public readonly List<ISampleDetector> SampleDetectors = new List<ISampleDetector>();
        public readonly List<IVoiceDetector> VoiceDetectors = new List<IVoiceDetector>();

        /// <summary>
        /// Refreshed on each movement packet and set to null by Maintain once the object is
        /// destroyed.
        /// </summary>
        public Character Character;
        public VoiceTap Tap;

        /// <summary>
        /// NaN means no packet since creation or the last ResetMotion. The NegativeInfinity stamps
        /// mean "never", so any elapsed-time check against them gives infinity.
        /// </summary>
        public double LastPacketAt = double.NaN;
        public double LastJumpRpcAt = double.NegativeInfinity;
        public double LastTeleportEventAt = double.NegativeInfinity;
        public double FallChangedAt = double.NegativeInfinity;

        /// <summary>
        /// Keyed by target actor: forceByTarget holds one ForceSpam detector per pushed scout, and
        /// forceLastFrame the last frame in which that target was counted.
        /// </summary>
        private readonly Dictionary<int, ForceSpamDetector> forceByTarget = new Dictionary<int, ForceSpamDetector>();
        private readonly Dictionary<int, int> forceLastFrame = new Dictionary<int, int>();
        public float LastFallSeconds;
        /// <summary>
        /// ResetMotion clears this flag, marking LastPosition as stale.
        /// </summary>
        public bool HasLastPosition;
        public Vector3 LastPosition;

        /// <summary>
        /// One cold/heat peer detector per player, fed by RunStatusWindow every ten seconds.
        /// </summary>
        public readonly StatusPeerDetector StatusPeer = new StatusPeerDetector(0.4f);
        public bool StatusSyncProven;
        public float LastOtherStatusSum = float.NaN;

        /// <summary>
        /// Index 0 is cold and 1 is heat. StatusPrevValid tells whether StatusPrev holds a real
        /// reading.
        /// </summary>
        public readonly float[] StatusPrev = new float[2];
        public readonly float[] StatusRise = new float[2];
        public bool StatusPrevValid;

        /// <summary>
        /// Keyed by detector id. LastFlagAt drives the cooldown in Emit, and Sightings holds
        /// timestamps still waiting for their count.
        /// </summary>
        public readonly Dictionary<string, double> LastFlagAt = new Dictionary<string, double>();
        public readonly Dictionary<string, List<double>> Sightings = new Dictionary<string, List<double>>();
        /// <summary>
        /// Hits waiting for their due time. Only FlushPending removes single entries, while
        /// ResetMotion clears the whole list.
        /// </summary>
        public readonly List<PendingHit> Pending = new List<PendingHit>();

        public struct PendingHit
        {
            public Hit Hit;
            public double Due;
        }

        public ExtraPlayerState(int actor)
        {
            // Every player gets new detector instances, so no detector state is shared between
            // players.
            Actor = actor;

            SampleDetectors.Add(new TeleportDetector(30.0f, 0.5f, 0.35f));
            SampleDetectors.Add(new FlingDetector(25.0f, 0.5f, 8, 2.0, 10.0, 0.6f));
            SampleDetectors.Add(new GroundedInAirDetector(4.0f, 1.5, 10.0, 0.6f));
            SampleDetectors.Add(new GravityDetector(2.0, 0.6, 0.5f, 2.0f, 0.8, 8.0, 0.5f));
            SampleDetectors.Add(new SpeedDetector(18.0f, 2.0f, 0.30f));
            SampleDetectors.Add(new SuperJumpDetector(5.0f, 0.25f));
            SampleDetectors.Add(new FlightDetector(12.0f, 0.15f));
            SampleDetectors.Add(new LandingDetector(35.0f, 0.05f, 1.5, 0.4f));
            SampleDetectors.Add(new StaminaDetector(15.0f, 0.05f, 0.50f));
            SampleDetectors.Add(new HungerDetector(480.0f, 0.005f, 0.50f));
            SampleDetectors.Add(new NoclipDetector(1.0f, 0.3f));
            SampleDetectors.Add(new VoidPositionDetector());

            VoiceDetectors.Add(new ReplayDetector(1.5, 10.0, 0.95f, 0.05f, 20, 0.50f));
            VoiceDetectors.Add(new EarrapeDetector(2.0f, 3.0, 0.30f));
            VoiceDetectors.Add(new NotSpeechDetector(8.0, 0.8f, 10.0f, 0.30f));
            VoiceDetectors.Add(new NonstopDetector(30.0, 0.9f, 0.25f));
        }

        /// <summary>Per-target state for ForceSpam; a scout may push several others in one burst.</summary>
        public ForceSpamDetector ForceSpamFor(int targetActor)
        {
            ForceSpamDetector detector;
            if (!forceByTarget.TryGetValue(targetActor, out detector) || detector == null)
            {
                // Created on first use per target and kept for the life of this state.
                detector = new ForceSpamDetector(8, 2.0, 0.5f);
                forceByTarget[targetActor] = detector;
            }
            return detector;
        }

        /// <summary>Only the first force RPC seen for a target in a frame counts.</summary>
        public bool NewForceFrame(int targetActor, int frame)
        {
            int previous;
            // For example, two RPCs for target 5 in frame 300 give true and then false. A third in
            // frame 301 gives true again. Each target is tracked on its own.
            if (forceLastFrame.TryGetValue(targetActor, out previous) && previous == frame)
                return false;
            forceLastFrame[targetActor] = frame;
            return true;
        }

        /// <summary>A respawn, departure, or recognized plain teleport ends whatever motion was being observed.</summary>
        public void ResetMotion()
        {
            // Only sample detectors are reset. Voice detectors, sightings, cooldowns and force
            // state stay as they are, but every pending hit, of any kind, is discarded.
            foreach (ISampleDetector detector in SampleDetectors)
                detector.Reset();
            LastPacketAt = double.NaN;
            HasLastPosition = false;
            Pending.Clear();
        }
    }

    /// <summary>
    /// Reads game state by member name through reflection. It works on instance fields first, then
    /// properties, and returns null or a fallback instead of throwing when a member is absent or a
    /// read fails.
    /// </summary>
    internal static class GameFields
    {
        /// <summary>
        /// Instance members only, public or not. Static members are not found.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        /// <summary>
        /// Keyed by full type name plus member name. Lookups that found nothing are cached as null
        /// too, so they are not searched again.
        /// </summary>
        private static readonly Dictionary<string, MemberInfo> Cache = new Dictionary<string, MemberInfo>();

        public static bool Alive(object value)
        {
            if (value == null)
                return false;
            // The cast makes Unity's overloaded equality apply, which reports a destroyed object
            // as null even though the reference is set.
            if (value is UnityEngine.Object unityObject && unityObject == null)
                return false;
            return true;
        }

        public static object Get(object target, string name)
        {
            if (target == null)
                return null;

            try
            {
                Type type = target.GetType();
                string key = type.FullName + "." + name;
                if (!Cache.TryGetValue(key, out MemberInfo member))
                {
                    // A field wins over a property of the same name.
                    member = (MemberInfo)type.GetField(name, Any) ?? type.GetProperty(name, Any);
                    Cache[key] = member;
                }

                if (member is FieldInfo field)
                    return field.GetValue(target);
                // Indexers and write-only properties give null, as does any exception thrown
                // during lookup or read.
                if (member is PropertyInfo property && property.CanRead && property.GetIndexParameters().Length == 0)
                    return property.GetValue(target);
            }
            catch { }

            return null;
        }

        public static bool Bool(object target, string name, bool fallback = false)
        {
            // Only an actual bool value is returned. A missing member or a value of another type
            // gives the fallback.
            return Get(target, name) is bool value ? value : fallback;
        }

        public static float Float(object target, string name, float fallback = 0.0f)
        {
            // Accepts float, int or double and converts to float. Any other value gives the
            // fallback.
            object value = Get(target, name);
            if (value is float floatValue)
                return floatValue;
            if (value is int intValue)
                return intValue;
            if (value is double doubleValue)
                return (float)doubleValue;
            return fallback;
        }

        public static bool Has(object target, string name)
        {
            // True only for a live value: null and destroyed Unity objects both count as absent.
            return Alive(Get(target, name));
        }
    }
}
