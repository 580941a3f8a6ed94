/*
 * After each movement packet from another player's character arrives, this Harmony postfix
 * refreshes that player's record in BadScoutWatcherPlugin.Players and runs the movement checks on
 * it. It first checks that the character belongs to a remote owner and resolves the record. It
 * resets the movement history whenever the movement component changes. It then derives an
 * "effectively grounded" flag, which treats a long level hover near the last ground height as
 * grounded. That flag drives landing tracking, the climb reference height, airborne timing, the 10
 * s airborne flag and the extra detectors. Finally it averages the packet's horizontal speed over
 * three frames to mark flinging and can start the anti-fling snapback.
 */
using BadScoutWatcher.Detectors;
using BepInEx;
using HarmonyLib;
using Photon.Pun;
using UnityEngine;

namespace BadScoutWatcher
{
    // Real-time reaction to a player's own movement packet.
    [HarmonyPatch(typeof(CharacterSyncer), "OnDataReceived")]
    public class AntiCheatMovementPatch
    {
        /// <summary>
        /// Runs after the game's own OnDataReceived; Harmony binds __instance to the receiving
        /// syncer and __0 to the method's first argument, the decoded sync data.
        /// </summary>
        [HarmonyPostfix]
        public static void Postfix(CharacterSyncer __instance, CharacterSyncData __0)
        {
            if (__instance == null) return;

            // The whole check sits in one try so an exception in any step goes to
            // LogMovementDetectorFailure instead of escaping into the game's receive path.
            try
            {
                Character character = __instance.GetComponent<Character>();
                // Only remote, player-controlled characters are watched; the local player and
                // non-player characters return before any state is touched.
                if (character == null || character.IsLocal || !character.IsPlayerControlled) return;

                PhotonView pv = character.photonView;
                var owner = (pv != null) ? pv.Owner : null;
                // The actor number is the key into Players, so a missing owner, the local owner or
                // an actor number of zero or below ends the check here.
                if (owner == null || owner.IsLocal || owner.ActorNumber <= 0) return;
                // Packets whose character is not the one PlayerHandler maps to this owner are
                // ignored, so one owner's record is only ever fed by a single character.
                if (PlayerHandler.GetPlayerCharacter(owner) != character) return;

                int actor = owner.ActorNumber;
                float now = Time.time;
                // Fallbacks keep the record usable without a nickname or user id, e.g. actor 7
                // with an empty nickname is stored as "Scout #7" and an empty id as "0".
                string name = !string.IsNullOrEmpty(owner.NickName) ? owner.NickName : $"Scout #{actor}";
                string userId = !string.IsNullOrEmpty(owner.UserId) ? owner.UserId : "0";

                // The first packet from an actor creates the record with its decay and check
                // timers starting now; a stored null entry is replaced the same way.
                if (!BadScoutWatcherPlugin.Players.TryGetValue(actor, out BadScoutWatcherPlugin.PlayerData pData) || pData == null)
                {
                    pData = new BadScoutWatcherPlugin.PlayerData
                    {
                        PlayerName = name,
                        PlayerId = userId,
                        ActorNumber = actor,
                        NetPlayer = owner,
                        LastDecayTime = now,
                        LastCheckTime = now
                    };
                    BadScoutWatcherPlugin.Players[actor] = pData;
                }
                else
                {
                    // Keep the stored identity fresh.
                    pData.PlayerName = name;
                    pData.PlayerId = userId;
                    pData.NetPlayer = owner;
                }

                CharacterMovement movement = character.GetComponent<CharacterMovement>();
                // Without a CharacterMovement the Character itself stands in, so the swap check
                // and the injury and landing lookups below always receive a non-null component.
                Component movementComponent = movement != null ? (Component)movement : character;

                // Hover effects are sampled on every accepted packet, before the grounded and
                // airborne logic runs.
                BadScoutWatcherPlugin.SampleHoverEffects(pData.ActorNumber, character);

                // A swapped movement component restarts the movement-derived context.
                if (pData.PlayerComponent != movementComponent)
                {
                    // Deltas measured across two components would be meaningless, so every
                    // position, timer and fling flag is rebased on the current position and the
                    // extra detectors reset this actor too.
                    pData.PlayerComponent = movementComponent;
                    pData.LastPosition = character.transform.position;
                    pData.LastObservedPosition = character.transform.position;
                    pData.HasLastObservedPosition = true;
                    pData.LastGroundedPosition = Vector3.zero;
                    pData.HasLastGroundedPosition = false;
                    pData.FlingAirborneSuspected = false;
                    pData.AirborneSnapbackActive = false;
                    pData.AirborneSnapbackApplied = false;
                    pData.AirborneSnapbackWarned = false;
                    pData.LastCheckTime = now;
                    pData.LastFramePosition = pData.LastPosition;
                    pData.HasLastFramePosition = true;
                    // A negative sample time makes the next sampleDt zero, so the first packet
                    // after a reset cannot advance the stationary timer.
                    pData.LastSyncSampleTime = -1f;
                    pData.LastSpeedSampleFrame = -1;
                    pData.RecentSpeeds.Clear();
                    pData.AirborneTimer = 0f;
                    pData.StationaryUngroundedTimer = 0f;
                    pData.AirborneStartedAt = -1f;
                    pData.AirborneFlagged = false;
                    pData.AirborneInjuryObserved = false;
                    pData.IsFlinging = false;
                    pData.FlingingUntil = -1f;
                    ExtraDetectorEngine.ResetPlayer(actor);
                    if (pData.IsMuted)
                        BadScoutWatcherPlugin.ApplyVoiceMuteState(pData);
                    BadScoutWatcherPlugin.LogMonitoringStarted(name, actor);
                }

                // Time since the previous packet, clamped to 0..0.5 s: packets 0.1 s apart give
                // 0.1, while a 2 s gap counts as only 0.5 s toward the stationary timer.
                float sampleDt = pData.LastSyncSampleTime >= 0f
                    ? Mathf.Clamp(now - pData.LastSyncSampleTime, 0f, 0.5f)
                    : 0f;
                // The previous observed position is captured before being overwritten, because the
                // vertical-drift test below compares against it.
                Vector3 previousObservedPosition = pData.LastObservedPosition;
                bool hasPreviousObservedPosition = pData.HasLastObservedPosition;
                pData.LastSyncSampleTime = now;
                Vector3 currentPosition = character.transform.position;
                pData.LastObservedPosition = currentPosition;
                pData.HasLastObservedPosition = true;

                // The packet's own grounded bit is only the starting point; the stationary-hover
                // rule below can turn it true.
                bool effectivelyGrounded = __0.isGrounded;
                bool climbing = __0.isClimbing || __0.ropeClimbing;

                // Climbing, rope climbing, a missing CharacterMovement or a flight exemption all
                // exempt the player from the hover checks and the airborne flag.
                bool hoverExempt = climbing
                    || movement == null
                    || BadScoutWatcherPlugin.IsFlightExempt(movement);

                // Level hover test: vertical drift per sample of at most max(0.04, 0.2 × dt), e.g.
                // 0.04 m at dt 0.1 and 0.1 m at dt 0.5, while staying within 2 m of the last
                // grounded height.
                bool stationaryUngrounded = !effectivelyGrounded
                    && !hoverExempt
                    && hasPreviousObservedPosition
                    && sampleDt > 0f
                    && Mathf.Abs(currentPosition.y - previousObservedPosition.y)
                        <= Mathf.Max(0.04f, sampleDt * 0.2f)
                    && pData.HasLastGroundedPosition
                    && Mathf.Abs(currentPosition.y - pData.LastGroundedPosition.y) <= 2f;

                // Any sample that fails the test restarts the accumulation from zero, so only an
                // unbroken run of level samples counts.
                if (stationaryUngrounded) pData.StationaryUngroundedTimer += sampleDt;
                else pData.StationaryUngroundedTimer = 0f;
                // After 0.75 s of continuous level hover, e.g. eight packets 0.1 s apart, the
                // player counts as grounded for every check that follows.
                if (pData.StationaryUngroundedTimer >= 0.75f) effectivelyGrounded = true;

                if (!effectivelyGrounded)
                {
                    // A new airborne phase for landing purposes snapshots the peak height, start
                    // time, injury level, injury event count and exemption; the ground height
                    // stays NaN until a grounded packet arrives.
                    if (!pData.IsAirborneForLanding)
                    {
                        pData.IsAirborneForLanding = true;
                        pData.LandingPeakY = currentPosition.y;
                        pData.LandingGroundY = float.NaN;
                        pData.HasLandingGroundSample = false;
                        pData.LandingStartedAt = now;
                        pData.LandingAirborneDuration = 0f;
                        pData.LandingCandidateHeight = 0f;
                        // When no injury reading is available the baseline is 0.
                        pData.InjuryBeforeLanding = BadScoutWatcherPlugin.TryGetPeakInjury(movementComponent, out float inj) ? inj : 0f;
                        pData.LandingMaxInjury = pData.InjuryBeforeLanding;
                        pData.LandingDamageObserved = false;
                        pData.InjuryEventsAtLandingStart = pData.InjuryEventCount;
                        pData.LandingExempt = hoverExempt
                            || BadScoutWatcherPlugin.IsLandingExempt(movementComponent);
                        pData.LandingCheckPending = false;
                    }
                    else if (currentPosition.y > pData.LandingPeakY)
                    {
                        pData.LandingPeakY = currentPosition.y;
                    }

                    // The airborne duration is refreshed on every airborne packet, measured from
                    // the phase start.
                    if (pData.LandingStartedAt >= 0f)
                        pData.LandingAirborneDuration = now - pData.LandingStartedAt;
                    // Clearing the ground sample on each airborne packet makes the next grounded
                    // packet record its own height, so a bounce yields the final landing height.
                    pData.HasLandingGroundSample = false;
                }
                else if (pData.IsAirborneForLanding && !pData.HasLandingGroundSample)
                {
                    // Only the first grounded packet after an airborne phase stores the landing
                    // height; later grounded packets leave it unchanged.
                    pData.LandingGroundY = currentPosition.y;
                    pData.HasLandingGroundSample = true;
                }

                // Legit-climb tolerance: while grounded the walked height is the
                // reference; once airborne we climb from the highest point reached, so a
                // genuine rope/wall climb above the walked height raises the reference
                // and a fresh grounding afterwards starts a fresh allowance.
                if (effectivelyGrounded)
                {
                    pData.GroundRefY = currentPosition.y;
                    pData.ClimbPeakY = currentPosition.y;
                }
                else if (float.IsNaN(pData.GroundRefY))
                {
                    // With no reference yet (NaN), an airborne player's current height becomes
                    // both the reference and the climb peak.
                    pData.GroundRefY = currentPosition.y;
                    pData.ClimbPeakY = currentPosition.y;
                }
                else if (currentPosition.y > pData.ClimbPeakY + BadScoutWatcherPlugin.MaxClimbStep)
                {
                    // A climb far above the set allowance is a second climb, not part
                    // of the first: start a fresh allowance from here.
                    pData.GroundRefY = currentPosition.y;
                    // Example: with a climb peak of 10, a packet at 51 resets both reference and
                    // peak to 51, while a packet at 45 only raises the peak to 45.
                    pData.ClimbPeakY = currentPosition.y;
                }
                else if (currentPosition.y > pData.ClimbPeakY)
                {
                    pData.ClimbPeakY = currentPosition.y;
                }

                if (effectivelyGrounded)
                {
                    pData.StationaryUngroundedTimer = 0f;
                    if (!pData.AirborneSnapbackActive)
                    {
                        // While a snapback is active the stored grounded position is not
                        // overwritten, so positions reached during the snapback never replace the
                        // one recorded before it.
                        pData.LastGroundedPosition = character.Center;
                        pData.HasLastGroundedPosition = true;
                    }
                    // Touching ground clears fling suspicion; the snapback flags are only cleared
                    // when no snapback is running.
                    pData.FlingAirborneSuspected = false;
                    if (!pData.AirborneSnapbackActive)
                    {
                        pData.AirborneSnapbackApplied = false;
                        pData.AirborneSnapbackWarned = false;
                    }
                }

                // Called on every packet; the second argument is true while the player is
                // airborne.
                BadScoutWatcherPlugin.SampleAirborneHeight(pData, !effectivelyGrounded);

                // Grounding or an exemption ends the airborne phase: a flagged report gets its
                // final update, then the timer, start and peak reset (NaN and negative infinity)
                // so the next phase starts clean.
                if (effectivelyGrounded || hoverExempt)
                {
                    if (pData.AirborneFlagged)
                        BadScoutWatcherPlugin.UpdateAirborneReport(pData, true);

                    pData.AirborneTimer = 0f;
                    pData.AirborneStartedAt = -1f;
                    pData.AirborneFlagged = false;
                    pData.AirborneInjuryObserved = false;
                    pData.AirborneStartY = float.NaN;
                    pData.AirbornePeakY = float.NegativeInfinity;
                    // An exempt player still in the air, e.g. on a rope, also has fling suspicion
                    // and snapback flags cleared unless a snapback is already active.
                    if (hoverExempt && !effectivelyGrounded && !pData.AirborneSnapbackActive)
                    {
                        pData.FlingAirborneSuspected = false;
                        pData.AirborneSnapbackActive = false;
                        pData.AirborneSnapbackApplied = false;
                        pData.AirborneSnapbackWarned = false;
                    }
                }
                else
                {
                    // A negative start time marks the first airborne packet of a phase, which
                    // records the start time and height.
                    if (pData.AirborneStartedAt < 0f)
                    {
                        pData.AirborneStartedAt = now;
                        pData.AirborneInjuryObserved = false;
                        pData.AirborneStartY = currentPosition.y;
                        pData.AirbornePeakY = currentPosition.y;
                    }
                    else if (currentPosition.y > pData.AirbornePeakY)
                    {
                        pData.AirbornePeakY = currentPosition.y;
                    }
                    // Max with zero keeps the timer non-negative.
                    pData.AirborneTimer = Mathf.Max(0f, now - pData.AirborneStartedAt);

                    // Once flagged, the report is updated on every further airborne packet until
                    // the phase ends.
                    if (pData.AirborneFlagged)
                        BadScoutWatcherPlugin.UpdateAirborneReport(pData, false);

                    // Flags once per airborne phase after 10 s continuously in the air, unless an
                    // injury was observed during the phase.
                    if (pData.AirborneTimer >= BadScoutWatcherPlugin.AirborneFlagThresholdSeconds && !pData.AirborneFlagged && !pData.AirborneInjuryObserved)
                    {
                        pData.AirborneFlagged = true;
                        BadScoutWatcherPlugin.FlagAirborne(pData, actor);
                    }
                }

                // Further detectors observe this same packet.
                ExtraDetectorEngine.OnMovementPacket(character, pData, __0, __0.isGrounded,
                    effectivelyGrounded, hoverExempt, movementComponent);

                // --- Velocity Flinging (Throwing) Detector ---
                // The packet carries the sender's own speed reading.
                object avgVelObj = __0.GetType().GetField("averageVelocity", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(__0);
                // If the sync data has no readable averageVelocity, the speed check and the
                // snapback check are both skipped for this packet.
                if (avgVelObj == null) return;

                // Only horizontal x and z count, so falling speed never adds to it; a missing
                // field reads as 0. Example: vx 30 and vz 40 give 50 m/s.
                float vx = System.Convert.ToSingle(avgVelObj.GetType().GetField("x", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(avgVelObj) ?? 0f);
                float vz = System.Convert.ToSingle(avgVelObj.GetType().GetField("z", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(avgVelObj) ?? 0f);
                float speed = Mathf.Sqrt(vx * vx + vz * vz);

                // At most one speed sample per frame is kept; further packets in the same frame do
                // not add to the window.
                if (pData.LastSpeedSampleFrame != Time.frameCount)
                {
                    pData.LastSpeedSampleFrame = Time.frameCount;
                    pData.RecentSpeeds.Enqueue(speed);
                    while (pData.RecentSpeeds.Count > 3) pData.RecentSpeeds.Dequeue();

                    // Three-sample window: speeds 25, 30 and 32 average 29, above 28, so the
                    // player is marked flinging for the next 1.25 s.
                    if (pData.RecentSpeeds.Count == 3)
                    {
                        float avg = System.Linq.Enumerable.Average(pData.RecentSpeeds);
                        if (avg > 28.0f)
                        {
                            pData.IsFlinging = true;
                            pData.FlingingUntil = now + 1.25f;

                            // Suspicion for the snapback is only raised while actually airborne
                            // and not exempt.
                            if (!effectivelyGrounded && !hoverExempt)
                                pData.FlingAirborneSuspected = true;

                            // The Velocity flag is rate-limited to once per 5 s, while IsFlinging
                            // and FlingingUntil are refreshed on every fast window.
                            if (now - pData.LastVelocityFlagTime >= 5.0f)
                            {
                                pData.LastVelocityFlagTime = now;
                                BadScoutWatcherPlugin.FlagOriginal("Velocity", actor, pData.PlayerName, pData.PlayerId, "Velocity", "Medium risk", $"Speed {avg:F1} m/s sustained over 3 frames");
                            }
                        }
                    }
                }

                // Anti-Fling Snapback activation: if airborne for 5 s and fling suspected, enable the motion lock
                if (!effectivelyGrounded
                    && !hoverExempt
                    && pData.HasLastGroundedPosition
                    && pData.FlingAirborneSuspected
                    && !BadScoutWatcherPlugin.HasHoverItem(actor)
                    && pData.AirborneTimer >= BadScoutWatcherPlugin.AntiFlingAirborneRecoverySeconds)
                {
                    // Reached only after 5 s airborne with fling suspicion, a known grounded
                    // position and no hover item; it is called again on every packet that still
                    // meets these conditions.
                    BadScoutWatcherPlugin.ActivateAntiFlingSnapback(pData);
                }
            }
            catch (System.Exception ex)
            {
                // Any failure in the checks above lands here and the packet is otherwise left
                // alone.
                BadScoutWatcherPlugin.LogMovementDetectorFailure(ex);
            }
        }
    }
}
