/*
 * Tracks the local player's ground contact in a PlayerData record, times each air episode and
 * samples the height above the floor, then hands long episodes to FlagAirborne, which goes through
 * FlagOriginal to FlagPlayer after the config, cutscene, lag and warp checks. When Anti-Fling is
 * on, a snapback target is armed from the last grounded point, and UpdateAirborneSnapbacks warps
 * the character there once, clearing the state when it reaches ground.
 * UpdateAntiFlingCollisionGuard also switches off physics contact between the local colliders and
 * any player marked as flinging, and restores the contact when the mark ends. The blacklist keeps
 * players by account id and mods by name substring in a '|'-separated text file in the BepInEx
 * config folder, and the file is rewritten after every change.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BepInEx;
using BepInEx.Configuration;
using Photon.Pun;
using Photon.Realtime;
using BadScoutWatcher.Detectors;
using UnityEngine;

namespace BadScoutWatcher
{
    public partial class BadScoutWatcherPlugin : BaseUnityPlugin, IInRoomCallbacks
    {
        /// <summary>
        /// Gate for the built-in detectors. A key switched off in config drops the flag, then the
        /// per-key exemptions run, then the point value is looked up and passed to FlagPlayer.
        /// Points come from the matching OriginalCheck default and are replaced by the config entry
        /// when one is bound. A value of zero or below drops the flag, so setting the points to 0
        /// works as a second off switch.
        /// </summary>
        internal static void FlagOriginal(string key, int actorNum, string name, string id, string detector, string severity, string desc)
        {
            ConfigEntry<bool> cfg;
            // A missing or null config entry counts as enabled; only an explicit false returns
            // early.
            if (ConfigOriginalEnabled.TryGetValue(key, out cfg) && cfg != null && !cfg.Value)
                return;
            // Air-time keys are skipped for players holding a hover item; otherwise their loadout
            // is logged before the flag goes out.
            if (key == "Airborne" || key == "Landing")
            {
                if (HasHoverItem(actorNum))
                    return;
                LogLoadout(actorNum, detector);
            }
            // ItemFlood bypasses the cutscene, lag and recent-teleport skips; every other key is
            // subject to them, and each skip is logged with its reason.
            if (key != "ItemFlood")
            {
                if (IsEndCutscene())
                {
                    LogSkip(actorNum, detector, "the ending cutscene / credits is playing");
                    return;
                }
                if (IsLagging())
                {
                    LogSkip(actorNum, detector, "the lobby is lagging (high ping or a game hitch)");
                    return;
                }
                // A 1.5 s window after a warp or revive, whose sudden position change would
                // otherwise read as a movement offence.
                if (ExtraDetectorEngine.TeleportedRecently(actorNum, 1.5))
                {
                    LogSkip(actorNum, detector, "they warped / were revived a moment ago");
                    return;
                }
            }
            int points = 0;
            // If several checks share a key, the last one wins; with no match, points stays 0 and
            // the flag is dropped unless config sets a value.
            foreach (OriginalCheck oc in OriginalChecks)
                if (oc.Key == key) points = oc.DefaultPoints;
            ConfigEntry<int> pointsEntry;
            if (ConfigOriginalPoints.TryGetValue(key, out pointsEntry) && pointsEntry != null)
                points = pointsEntry.Value;
            if (points <= 0)
                return;
            FlagPlayer(actorNum, name, id, detector, severity, desc, points, false);
        }

        /// <summary>
        /// Calls the character's warp method locally through reflection and caches the MethodInfo
        /// in warpPlayerRpcMethod after the first successful lookup. It looks for WarpPlayer taking
        /// (Vector3, bool) first and falls back to any method named WarpPlayerRPC; if neither
        /// exists, the call does nothing.
        /// </summary>
        private static void CallWarpPlayerRpc(Character character, Vector3 position)
        {
            // While nothing has been found the cache stays null, so the lookup runs again on every
            // call.
            if (warpPlayerRpcMethod == null)
                warpPlayerRpcMethod = typeof(Character).GetMethod(
                    "WarpPlayer",
                    BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public,
                    null,
                    new[] { typeof(Vector3), typeof(bool) },
                    null)
                    ?? typeof(Character).GetMethod(
                        "WarpPlayerRPC",
                        BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (warpPlayerRpcMethod == null)
                return;
            ParameterInfo[] parameters = warpPlayerRpcMethod.GetParameters();
            object[] args = new object[parameters.Length];
            // Arguments are built to fit whichever signature was found: the position first, false
            // second, and a default for any further parameter (zero for value types, null
            // otherwise). For example, a three-parameter method with an int third gets (position,
            // false, 0).
            for (int i = 0; i < args.Length; i++)
            {
                Type parameterType = parameters[i].ParameterType;
                args[i] = i == 0 ? (object)position : i == 1 ? (object)false : parameterType.IsValueType ? Activator.CreateInstance(parameterType) : null;
            }
            // Exceptions from the invoked method propagate to the caller; UpdateAirborneSnapbacks
            // catches them and disarms the snapback.
            warpPlayerRpcMethod.Invoke(character, args);
        }

        /// <summary>
        /// Drives every armed snapback once per call, and the order of checks matters. An applied
        /// snapback ends as soon as the character is grounded and not mid-warp, which also resets
        /// the air clock. If the feature is off, or this client is neither the character's owner
        /// nor the master client, the flags are cleared. Otherwise the warp is sent once, and
        /// AirborneSnapbackApplied stops it repeating until landing.
        /// </summary>
        private static void UpdateAirborneSnapbacks(bool enabled)
        {
            foreach (PlayerData data in Players.Values)
            {
                if (data == null || !data.AirborneSnapbackActive)
                    continue;
                // A player whose character can no longer be found loses the snapback instead of
                // keeping it armed.
                Character character = ResolvePlayerCharacter(data.PlayerComponent);
                if (character == null)
                {
                    data.AirborneSnapbackActive = false;
                    continue;
                }

                try
                {
                    bool grounded;
                    // Requiring Applied means a player who was grounded before the warp went out
                    // is not treated as finished; the grounded read must also succeed, so an
                    // unreadable state keeps waiting.
                    if (data.AirborneSnapbackApplied
                        && !character.warping
                        && data.PlayerComponent != null
                        && TryGetPeakGrounded(data.PlayerComponent, out grounded)
                        && grounded)
                    {
                        data.AirborneSnapbackActive = false;
                        data.AirborneSnapbackApplied = false;
                        data.AirborneSnapbackWarned = false;
                        data.AirborneStartedAt = -1f;
                        data.AirborneTimer = 0f;
                        continue;
                    }
                    if (!enabled)
                    {
                        data.AirborneSnapbackActive = false;
                        data.AirborneSnapbackApplied = false;
                        data.AirborneSnapbackWarned = false;
                        continue;
                    }
                    // Only the local owner or the master client may move a character; any other
                    // client drops the request.
                    if (!character.IsLocal && !PhotonNetwork.IsMasterClient)
                    {
                        data.AirborneSnapbackActive = false;
                        data.AirborneSnapbackApplied = false;
                        data.AirborneSnapbackWarned = false;
                        continue;
                    }
                    if (data.AirborneSnapbackApplied)
                        continue;

                    // The local player is warped directly; a remote player is moved with an RPC to
                    // all clients, falling back to the local reflective call when there is no
                    // PhotonView.
                    if (character.IsLocal)
                    {
                        CallWarpPlayerRpc(character, data.AirborneSnapbackPosition);
                    }
                    else
                    {
                        PhotonView view = character.photonView;
                        if (view != null)
                            view.RPC("WarpPlayerRPC", RpcTarget.All, data.AirborneSnapbackPosition, false);
                        else
                            CallWarpPlayerRpc(character, data.AirborneSnapbackPosition);
                    }
                    // Set only after the send returns, so a send that throws is disarmed by the
                    // catch below instead of being recorded as applied.
                    data.AirborneSnapbackApplied = true;
                }
                catch
                {
                    // Any failure disarms the snapback; ActivateAntiFlingSnapback can arm it again
                    // on a later frame.
                    data.AirborneSnapbackActive = false;
                }
            }
        }

        /// <summary>
        /// Returns the larger of two heights: the climb above the ground reference and the peak
        /// height above the floor below. The climb part is 0 while either reference is unset (NaN
        /// ground, negative-infinity peak). For example, ground 10.0, climb peak 12.5 and floor
        /// peak 1.8 give max(2.5, 1.8) = 2.5 m.
        /// </summary>
        private static float CurrentAirborneHeight(PlayerData p)
        {
            float climb = float.IsNaN(p.GroundRefY) || float.IsNegativeInfinity(p.ClimbPeakY)
                ? 0f
                : Mathf.Max(0f, p.ClimbPeakY - p.GroundRefY);
            return Mathf.Max(climb, p.FloorHeightPeak);
        }

        /// <summary>
        /// While a flag is locked in (AirborneFlagSeconds above 0), the text keeps the seconds and
        /// height captured at flag time instead of the running clock; otherwise live values are
        /// used. A negative stored height falls back to the live height.
        /// </summary>
        private static string AirborneText(PlayerData p, bool total = false)
        {
            bool locked = p.AirborneFlagSeconds > 0f;
            float seconds = locked ? p.AirborneFlagSeconds : p.AirborneTimer;
            float height = locked && p.AirborneFlagHeight >= 0f ? p.AirborneFlagHeight : CurrentAirborneHeight(p);
            return string.Format("Airborne {0:F1} s, no ground contact; {1:F1} m", seconds, height);
        }

        // Samples the height above whatever floor is directly below and keeps the peak for this
        // airborne episode.
        internal static void SampleAirborneHeight(PlayerData p, bool airborne)
        {
            // Leaving the air resets the peak and sets the current height to -1, which
            // FlagAirborne reads as no floor found.
            if (!airborne)
            {
                p.FloorHeightPeak = 0f;
                p.FloorHeightNow = -1f;
                return;
            }
            float now = Time.time;
            // At most one sample per 0.25 s; between samples, the last FloorHeightNow and
            // peak stay in place.
            if (now - p.FloorSampledAt < 0.25f)
                return;
            p.FloorSampledAt = now;

            try
            {
                object characterObj;
                object characterData;
                // With no component or no character data there is no sample, and the previous
                // values remain.
                if (p.PlayerComponent == null || !TryGetCharacterData(p.PlayerComponent, out characterObj, out characterData))
                    return;
                Character character = characterObj as Character;
                if (character == null)
                    return;
                float height = GameSampler.HeightAboveFloor(character);
                p.FloorHeightNow = height;
                if (height > p.FloorHeightPeak)
                    p.FloorHeightPeak = height;
            }
            catch
            {
                // no floor check for this episode
            }
        }

        // Counts the air time again from now.
        private static void RestartAirClock(PlayerData p)
        {
            // Moving the start forward by the elapsed timer makes the next time-minus-start read
            // near 0 while the start stays non-negative, so the episode is not treated as ended.
            // For example, start 100 with timer 12 becomes start 112, and at time 112.5 the timer
            // reads 0.5.
            if (p.AirborneStartedAt >= 0f)
                p.AirborneStartedAt += p.AirborneTimer;
            p.AirborneTimer = 0f;
        }

        /// <summary>
        /// Called when the local air clock reaches 10 s. It either restarts the clock after a
        /// recent warp, declines when a floor is close or nothing was climbed, or stores the
        /// flagged seconds and height and sends the flag through FlagOriginal. The Offense this
        /// creates, if any, is kept in AirborneOffense so UpdateAirborneReport can rewrite its text
        /// on landing.
        /// </summary>
        internal static void FlagAirborne(PlayerData p, int actorNum)
        {
            // A fresh floor sample comes first so the floor decision below uses current heights,
            // within the rate limit.
            SampleAirborneHeight(p, true);

            // A fresh warp/respawn puts the player airborne before they touch ground.
            if (ExtraDetectorEngine.TeleportedRecently(actorNum, 10d))
            {
                // The clock is shifted rather than cleared, so the episode continues but the time
                // before the warp no longer counts.
                RestartAirClock(p);
                LogSkip(actorNum, "Airborne", "they warped / respawned less than 10 s ago: the air time is counted again from now");
                return;
            }

            // Not flagged when a floor is less than 1 m below, or when no floor is found and
            // there was no climb.
            bool overFloor = p.FloorHeightNow >= 0f && p.FloorHeightNow < 1f && p.FloorHeightPeak < 1f;
            // overNothing covers a FloorHeightNow of -1 (no floor hit, or no sample yet) when the
            // combined height is also below 1 m.
            bool overNothing = p.FloorHeightNow < 0f && CurrentAirborneHeight(p) < 1f;

            if (overFloor || overNothing)
            {
                // AirborneFlagged is cleared so the caller can try again, but only after the
                // restarted timer climbs past 10 s anew.
                p.AirborneFlagged = false;
                // The seconds up are read before the restart zeroes the timer.
                float airSeconds = p.AirborneTimer;
                RestartAirClock(p);
                // The skip message is limited to once per 10 s per player through
                // AirborneReportAt.
                if (Time.time - p.AirborneReportAt >= 10f)
                {
                    p.AirborneReportAt = Time.time;
                    if (Instance != null)
                        Instance.Logger.LogInfo(string.Format(
                            "[Airborne] {0}: not grounded for {1:F1} s but standing on the floor ({2:F1} m); not flagged.",
                            p.PlayerName, airSeconds, p.FloorHeightNow));
                    LogSkip(actorNum, "Airborne", overFloor
                        ? string.Format("not grounded for {0:F1} s but standing on the floor ({1:F1} m)", airSeconds, p.FloorHeightNow)
                        : string.Format("not grounded for {0:F1} s, no floor found below and no climb (0.0 m): ground check glitch", airSeconds));
                }
                return;
            }

            // Seconds are capped at 10, so the locked text reads at most 10.0 s however late the
            // flag is raised.
            p.AirborneFlagSeconds = Mathf.Min(p.AirborneTimer, 10f);
            p.AirborneFlagHeight = CurrentAirborneHeight(p);
            // The head of the Offenses list is captured before flagging. Afterwards, a different
            // head with detector Airborne is taken as the offense this call created. If the flag
            // was dropped, the head is unchanged and AirborneOffense becomes null.
            Offense previousHead = p.Offenses.Count > 0 ? p.Offenses[0] : null;
            FlagOriginal("Airborne", actorNum, p.PlayerName, p.PlayerId, "Airborne", "High risk", AirborneText(p));
            bool usedNewOffense = p.Offenses.Count > 0 && p.Offenses[0] != previousHead && p.Offenses[0].Detector == "Airborne";
            p.AirborneOffense = usedNewOffense ? p.Offenses[0] : null;
            p.AirborneReportAt = Time.time;

            // Remember the banner line shown for this flag.
            p.AirborneBannerText = (usedNewOffense && latestWarning.Contains(" · Airborne")) ? latestWarning : string.Empty;
        }

        /// <summary>
        /// Finishes an airborne flag when the player lands. Non-final calls do nothing. A final
        /// call rewrites the stored offense's description, clears the locked values and the offense
        /// link so the next episode starts fresh, then shows a landed banner and records a final
        /// FLAG line. Without a stored offense, for example when the flag was dropped, nothing
        /// happens.
        /// </summary>
        internal static void UpdateAirborneReport(PlayerData p, bool final)
        {
            Offense current = p.AirborneOffense;
            if (current == null) return;
            if (!final) return;

            p.AirborneReportAt = Time.time;
            // The text is built before the locked values are cleared; in the other order it would
            // report the live clock instead of the flagged seconds and height.
            string text = AirborneText(p, true);
            current.Description = text;
            p.AirborneOffense = null;
            p.AirborneFlagSeconds = 0f;
            p.AirborneFlagHeight = -1f;
            p.AirborneBannerText = string.Empty;
            ShowNoticeBanner(p.PlayerName + " · Airborne\n" + text + "  (landed)");
            LobbyLogger.Record("FLAG", string.Format("{0} (actor {1}) | Airborne | final | {2}", p.PlayerName, p.ActorNumber, text));
        }

        /// <summary>
        /// Per-frame tracking for the local player only. It makes sure a PlayerData exists for the
        /// local actor, resets the tracking fields when the movement component changes and updates
        /// the climb references. It then runs one of three branches: grounded clears the episode
        /// and stores the ground point, flight-exempt clears it without a ground point, and
        /// airborne advances the clock, flags at 10 s and arms the snapback from 5 s. It returns
        /// early when there is no local character or the grounded state cannot be read.
        /// </summary>
        private void UpdateLocalAntiFlingRecovery()
        {
            bool antiFlingEnabled = ConfigAntiFlingEnabled != null && ConfigAntiFlingEnabled.Value;
            Character local = Character.localCharacter;
            if (local == null) return;

            CharacterMovement component = local.GetComponent<CharacterMovement>();
            bool grounded;
            if (component == null || !TryGetPeakGrounded(component, out grounded))
                return;

            Photon.Realtime.Player net = PhotonNetwork.LocalPlayer;
            // Outside a room there is no positive actor number, so the record is keyed under -1
            // and the flag branch below is skipped.
            int actorNumber = net != null && net.ActorNumber > 0 ? net.ActorNumber : -1;
            float time = Time.time;
            Vector3 currentPosition = local.transform.position;
            // Heights use Center.y while positions use transform.position, so the climb and air
            // heights follow the character's centre point.
            float currentY = local.Center.y;
            string playerName = net != null && !string.IsNullOrEmpty(net.NickName) ? net.NickName : "Local player";
            // "0" is the placeholder id that UsableId rejects, so a record holding it cannot be
            // blacklisted.
            string id = net != null && !string.IsNullOrEmpty(net.UserId) ? net.UserId : "0";

            PlayerData data;
            if (!Players.TryGetValue(actorNumber, out data) || data == null)
            {
                data = new PlayerData();
                data.PlayerName = playerName;
                data.PlayerId = id;
                data.ActorNumber = actorNumber;
                data.NetPlayer = net;
                data.LastDecayTime = time;
                data.LastCheckTime = time;
                Players[actorNumber] = data;
            }
            // Name, id and network player are refreshed every frame, so a record created with
            // placeholders picks up the real values once they exist.
            data.PlayerName = playerName;
            data.PlayerId = id;
            data.NetPlayer = net;

            // A different movement component means a different body, so positions and every air
            // and snapback field are reset and the old episode does not carry over.
            if (data.PlayerComponent != component)
            {
                data.PlayerComponent = component;
                data.LastFramePosition = currentPosition;
                data.LastPosition = currentPosition;
                data.LastObservedPosition = currentPosition;
                data.HasLastFramePosition = true;
                data.HasLastObservedPosition = true;
                data.LastSyncSampleTime = time;
                data.LastGroundedPosition = Vector3.zero;
                data.HasLastGroundedPosition = false;
                data.AirborneStartedAt = -1f;
                data.AirborneTimer = 0f;
                data.AirborneFlagged = false;
                data.AirborneStartY = float.NaN;
                data.AirbornePeakY = float.NegativeInfinity;
                data.StationaryUngroundedTimer = 0f;
                data.AirborneInjuryObserved = false;
                data.FlingAirborneSuspected = false;
                data.AirborneSnapbackActive = false;
                data.AirborneSnapbackApplied = false;
                data.AirborneSnapbackWarned = false;
                data.RecentSpeeds.Clear();
            }

            float currentInjury;
            bool hasInjury = TryGetPeakInjury(component, out currentInjury);
            bool flightExempt = IsFlightExempt(component);
            if (!data.LocalMovementMonitorLogged)
            {
                data.LocalMovementMonitorLogged = true;
                Logger.LogInfo("Local movement checks active for " + playerName +
                    ": grounded data available; injury status " + (hasInjury ? "available" : "unavailable") +
                    "; Anti-Fling " + (antiFlingEnabled ? "enabled" : "disabled") + ".");
            }

            data.LastObservedPosition = currentPosition;
            data.HasLastObservedPosition = true;
            // On ground, or before any reference exists, both references move to the current
            // height. While airborne, a rise of more than MaxClimbStep above the climb peak counts
            // as a new ground level, and smaller rises only raise the peak. If MaxClimbStep were
            // 2, then from ground 5.0 a rise to 6.0 sets the peak to 6.0, and a jump to 8.5 resets
            // both to 8.5.
            if (grounded || float.IsNaN(data.GroundRefY))
            {
                data.GroundRefY = currentY;
                data.ClimbPeakY = currentY;
            }
            else if (currentY > data.ClimbPeakY + MaxClimbStep)
            {
                data.GroundRefY = currentY;
                data.ClimbPeakY = currentY;
            }
            else if (currentY > data.ClimbPeakY)
            {
                data.ClimbPeakY = currentY;
            }

            // The floor sample runs before the branches so it matches this frame's grounded state.
            SampleAirborneHeight(data, !grounded);

            if (grounded)
            {
                // Center is stored rather than transform.position, so a snapback returns the
                // character's centre to this point.
                data.LastGroundedPosition = local.Center;
                data.HasLastGroundedPosition = true;
                data.AirborneStartedAt = -1f;
                data.AirborneTimer = 0f;
                data.AirborneFlagged = false;
                data.AirborneStartY = float.NaN;
                data.AirbornePeakY = float.NegativeInfinity;
                data.AirborneInjuryObserved = false;
                data.FlingAirborneSuspected = false;
                data.AirborneSnapbackActive = false;
                data.AirborneSnapbackApplied = false;
                data.AirborneSnapbackWarned = false;
            }
            else if (flightExempt)
            {
                // Flight-exempt air time is not an episode: everything is cleared as on landing
                // except the ground point, which keeps the last real ground contact.
                data.AirborneStartedAt = -1f;
                data.AirborneTimer = 0f;
                data.AirborneFlagged = false;
                data.AirborneStartY = float.NaN;
                data.AirbornePeakY = float.NegativeInfinity;
                data.AirborneInjuryObserved = false;
                data.FlingAirborneSuspected = false;
                data.AirborneSnapbackActive = false;
                data.AirborneSnapbackApplied = false;
                data.AirborneSnapbackWarned = false;
            }
            else
            {
                // A negative start means no episode is running; the first airborne frame records
                // the start time, the height and the injury baseline.
                if (data.AirborneStartedAt < 0f)
                {
                    data.AirborneStartedAt = time;
                    data.AirborneInjuryObserved = false;
                    data.InjuryBeforeLanding = hasInjury ? currentInjury : 0f;
                    data.AirborneStartY = currentY;
                    data.AirbornePeakY = currentY;
                }
                else
                {
                    data.AirbornePeakY = Mathf.Max(data.AirbornePeakY, currentY);
                    // Injury rising more than 0.001 over the baseline during the episode exempts
                    // it from the air flag and clears the fling suspicion.
                    if (hasInjury && currentInjury > data.InjuryBeforeLanding + 0.001f)
                    {
                        data.AirborneInjuryObserved = true;
                        data.FlingAirborneSuspected = false;
                    }
                }
                data.AirborneTimer = Mathf.Max(0f, time - data.AirborneStartedAt);

                // Flags at most once per episode at 10 s, only in a room with a real actor number
                // and only when no injury was seen; AirborneFlagged blocks repeats until
                // FlagAirborne clears it or the player lands.
                if (PhotonNetwork.InRoom && actorNumber > 0
                    && !data.AirborneFlagged && data.AirborneTimer >= AirborneFlagThresholdSeconds && !data.AirborneInjuryObserved)
                {
                    data.AirborneFlagged = true;
                    FlagAirborne(data, actorNumber);
                }

                // The snapback is armed from 5 s, before the 10 s flag, and needs a stored ground
                // point. It is called on every airborne frame, but ActivateAntiFlingSnapback keeps
                // the first target and warns only once.
                if (antiFlingEnabled && data.HasLastGroundedPosition && data.AirborneTimer >= AntiFlingAirborneRecoverySeconds && !HasHoverItem(actorNumber))
                {
                    ActivateAntiFlingSnapback(data);
                }
            }

            // Stored last, after all checks, so the next frame compares against this frame's
            // position.
            data.LastFramePosition = currentPosition;
            data.LastSyncSampleTime = time;
        }

        /// <summary>
        /// Arms a return to the last grounded point; UpdateAirborneSnapbacks performs the warp
        /// later. Repeated calls during one episode keep the first target. The banner appears once
        /// per episode because AirborneSnapbackWarned stays set until landing or a reset.
        /// </summary>
        public static void ActivateAntiFlingSnapback(PlayerData player)
        {
            if (player == null || !player.HasLastGroundedPosition) return;
            if (ConfigAntiFlingEnabled == null || !ConfigAntiFlingEnabled.Value) return;
            Character target = ResolvePlayerCharacter(player.PlayerComponent);
            // A character that cannot be resolved still passes this check; UpdateAirborneSnapbacks
            // then disarms it.
            if (target != null && !target.IsLocal && !PhotonNetwork.IsMasterClient) return;
            if (!player.AirborneSnapbackActive)
            {
                player.AirborneSnapbackPosition = player.LastGroundedPosition;
                player.AirborneSnapbackApplied = false;
            }
            player.AirborneSnapbackActive = true;
            if (player.AirborneSnapbackWarned)
                return;
            player.AirborneSnapbackWarned = true;
            string targetName = string.IsNullOrEmpty(player.PlayerName) ? "Player" : player.PlayerName;
            // {1:F0} rounds the timer, so 5.4 s shows as 5s.
            ShowNoticeBanner(string.Format("Anti-Fling: {0} returned to last ground point after {1:F0}s airborne", targetName, player.AirborneTimer));
        }

        /// <summary>
        /// Packs two instance ids into one 64-bit key: the local id in the high 32 bits and the
        /// remote id in the low 32. The cast to uint stops a negative remote id from sign-extending
        /// over the high half; for example, local 5 and remote -1 give 0x00000005FFFFFFFF.
        /// </summary>
        private static long GetAntiFlingPairKey(Collider local, Collider remote)
        {
            return ((long)local.GetInstanceID() << 32) | (uint)remote.GetInstanceID();
        }

        /// <summary>
        /// Runs the snapbacks first. Then, for each player still marked as flinging, it switches
        /// off physics contact between every active non-trigger collider of the local character and
        /// of that player. Players handled in this pass go into active, and any stored state not in
        /// that set is restored afterwards. So turning the feature off, or losing the local
        /// character, restores every pair.
        /// </summary>
        private static void UpdateAntiFlingCollisionGuard()
        {
            bool enabled = ConfigAntiFlingEnabled != null && ConfigAntiFlingEnabled.Value;
            Character local = enabled ? Character.localCharacter : null;
            UpdateAirborneSnapbacks(enabled && local != null);
            HashSet<int> active = new HashSet<int>();

            if (local != null)
            {
                Collider[] localColliders = local.GetComponentsInChildren<Collider>(true);
                foreach (KeyValuePair<int, PlayerData> entry in Players)
                {
                    PlayerData data = entry.Value;
                    if (data == null)
                        continue;
                    // The fling mark expires here once FlingingUntil has passed.
                    if (data.IsFlinging && Time.time >= data.FlingingUntil)
                        data.IsFlinging = false;
                    if (!data.IsFlinging)
                        continue;
                    Character target = ResolvePlayerCharacter(data.PlayerComponent);
                    if (target == null || target == local || target.IsLocal)
                        continue;
                    Collider[] targetColliders = target.GetComponentsInChildren<Collider>(true);
                    if (targetColliders.Length == 0)
                        continue;

                    active.Add(entry.Key);
                    AntiFlingCollisionState state;
                    if (!AntiFlingCollisionStates.TryGetValue(entry.Key, out state) || state == null)
                    {
                        state = new AntiFlingCollisionState();
                        AntiFlingCollisionStates[entry.Key] = state;
                    }
                    foreach (Collider localCollider in localColliders)
                    {
                        if (localCollider == null || !localCollider.enabled || !localCollider.gameObject.activeInHierarchy || localCollider.isTrigger)
                            continue;
                        foreach (Collider targetCollider in targetColliders)
                        {
                            if (targetCollider == null || !targetCollider.enabled || !targetCollider.gameObject.activeInHierarchy || targetCollider.isTrigger)
                                continue;
                            long key = GetAntiFlingPairKey(localCollider, targetCollider);
                            // PairKeys remembers every pair already tried, so each pair is
                            // examined once per fling, even one that was already ignored
                            // elsewhere.
                            if (!state.PairKeys.Add(key))
                                continue;
                            try
                            {
                                // Pairs that were already ignored are not recorded, so restoring
                                // later never re-enables a contact this guard did not disable.
                                if (Physics.GetIgnoreCollision(localCollider, targetCollider))
                                    continue;
                                Physics.IgnoreCollision(localCollider, targetCollider, true);
                                state.Pairs.Add(new AntiFlingCollisionPair { Local = localCollider, Remote = targetCollider });
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }

            // Removals are gathered first because the dictionary cannot change while its keys are
            // being enumerated.
            List<int> removed = new List<int>();
            foreach (int actor in AntiFlingCollisionStates.Keys)
                if (!active.Contains(actor))
                    removed.Add(actor);
            foreach (int actor in removed)
                RestoreAntiFlingCollisions(actor);
        }

        /// <summary>
        /// Re-enables only the pairs this guard disabled for one actor, then drops that actor's
        /// state so a later fling starts with empty PairKeys. Destroyed colliders are skipped, and
        /// each pair's exceptions are swallowed so one bad pair does not stop the rest.
        /// </summary>
        private static void RestoreAntiFlingCollisions(int actor)
        {
            AntiFlingCollisionState state;
            if (!AntiFlingCollisionStates.TryGetValue(actor, out state) || state == null)
                return;
            foreach (AntiFlingCollisionPair pair in state.Pairs)
            {
                try
                {
                    if (pair.Local != null && pair.Remote != null)
                        Physics.IgnoreCollision(pair.Local, pair.Remote, false);
                }
                catch
                {
                }
            }
            AntiFlingCollisionStates.Remove(actor);
        }

        private static void RestoreAllAntiFlingCollisions()
        {
            // The keys are copied because RestoreAntiFlingCollisions removes entries during the
            // loop.
            List<int> keys = new List<int>(AntiFlingCollisionStates.Keys);
            foreach (int actor in keys)
                RestoreAntiFlingCollisions(actor);
        }

        /// <summary>
        /// Merges the room's remote players into RecentPlayers by account id, refreshing the name
        /// and last-seen time; players without a usable id are skipped, and an empty cleaned name
        /// keeps the stored one. When the list grows past RecentPlayersMax it is sorted newest
        /// first and the oldest are cut; with a maximum of 20 and 23 entries, the three least
        /// recently seen are removed.
        /// </summary>
        private static void RememberRecentPlayers()
        {
            Photon.Realtime.Player[] players = PhotonNetwork.PlayerList;
            for (int i = 0; i < players.Length; i++)
            {
                Photon.Realtime.Player net = players[i];
                if (net == null || net.IsLocal || !UsableId(net.UserId)) continue;
                string cleaned = string.IsNullOrEmpty(net.NickName) ? string.Empty : CleanName(net.NickName);
                RecentPlayer recent = RecentPlayers.Find(delegate (RecentPlayer r) { return r.Id == net.UserId; });
                if (recent == null)
                {
                    recent = new RecentPlayer { Id = net.UserId };
                    RecentPlayers.Add(recent);
                }
                if (cleaned.Length > 0) recent.Name = cleaned;
                recent.LastSeen = Time.time;
            }
            if (RecentPlayers.Count > RecentPlayersMax)
            {
                RecentPlayers.Sort(delegate (RecentPlayer a, RecentPlayer b) { return b.LastSeen.CompareTo(a.LastSeen); });
                RecentPlayers.RemoveRange(RecentPlayersMax, RecentPlayers.Count - RecentPlayersMax);
            }
        }

        private static string BlacklistPath
        {
            get { return System.IO.Path.Combine(BepInEx.Paths.ConfigPath, "BadScoutWatcher.blacklist.txt"); }
        }

        /// <summary>
        /// Binds the three blacklist switches, then loads the file. The old Enabled switch migrates
        /// once: if it was false, both newer switches are turned off and it is set back to true, so
        /// the migration does not repeat on the next start.
        /// </summary>
        private void BindBlacklistConfig()
        {
            ConfigBlacklistEnabled = base.Config.Bind("Blacklist", "Enabled", true, "Old setting, no longer used (see PlayersEnabled and ModsEnabled). If it was off, both are switched off once and this goes back to true.");
            ConfigBlacklistPlayersEnabled = base.Config.Bind("Blacklist", "PlayersEnabled", true, "Kick players on the player blacklist (matched by account id) when you host. Turn off to keep the list but not use it.");
            ConfigBlacklistModsEnabled = base.Config.Bind("Blacklist", "ModsEnabled", true, "Kick players who have a blacklisted mod when you host. Turn off to keep the list but not use it.");
            if (!ConfigBlacklistEnabled.Value)
            {
                ConfigBlacklistPlayersEnabled.Value = false;
                ConfigBlacklistModsEnabled.Value = false;
                ConfigBlacklistEnabled.Value = true;
            }
            LoadBlacklist();
        }

        /// <summary>
        /// Replaces the field separator and line breaks with spaces so a value cannot split a line
        /// or add fields in the blacklist file; for example, "a|b\n" becomes "a b".
        /// </summary>
        private static string Clean(string text) { return (text ?? string.Empty).Replace('|', ' ').Replace('\r', ' ').Replace('\n', ' ').Trim(); }

        /// <summary>
        /// Rebuilds both lists from the file and clears them first, so a missing or unreadable file
        /// leaves them empty. Each line is split on '|': P|id|name adds a player and M|name adds a
        /// mod. Lines shorter than 3 characters, and any other line including the # header, are
        /// ignored. A read error is logged as a warning.
        /// </summary>
        private static void LoadBlacklist()
        {
            BlockedPlayers.Clear();
            BlockedMods.Clear();
            try
            {
                if (!System.IO.File.Exists(BlacklistPath)) return;
                foreach (string line in System.IO.File.ReadAllLines(BlacklistPath, System.Text.Encoding.UTF8))
                {
                    if (line.Length < 3) continue;
                    string[] parts = line.Split('|');
                    // A player entry needs a non-empty id and a name field; the date field is
                    // optional and defaults to empty.
                    if (parts[0] == "P" && parts.Length >= 3 && parts[1].Length > 0)
                        BlockedPlayers.Add(new BlockedPlayer { Id = parts[1], Name = parts[2], Added = parts.Length > 3 ? parts[3] : string.Empty });
                    else if (parts[0] == "M" && parts[1].Length > 0)
                        BlockedMods.Add(parts[1]);
                }
            }
            catch (Exception ex) { UnityEngine.Debug.LogWarning("[BadScoutWatcher] Could not read the blacklist file: " + ex.Message); }
        }

        /// <summary>
        /// Rewrites the whole file from the in-memory lists, starting with a # header line that
        /// LoadBlacklist ignores. Every field passes through Clean so it survives the '|' split on
        /// reload. The file is written as UTF-8 without a byte-order mark; a failure is only
        /// logged, and the lists in memory keep their changes.
        /// </summary>
        private static void SaveBlacklist()
        {
            try
            {
                List<string> lines = new List<string> {
                    "# BadScoutWatcher blacklist. P|account id|player name|date added   M|mod name   (edit while the game is closed)" };
                foreach (BlockedPlayer p in BlockedPlayers) lines.Add("P|" + Clean(p.Id) + "|" + Clean(p.Name) + "|" + Clean(p.Added));
                foreach (string m in BlockedMods) lines.Add("M|" + Clean(m));
                System.IO.File.WriteAllLines(BlacklistPath, lines.ToArray(), new System.Text.UTF8Encoding(false));
            }
            catch (Exception ex) { UnityEngine.Debug.LogWarning("[BadScoutWatcher] Could not save the blacklist file: " + ex.Message); }
        }

        /// <summary>
        /// Rejects empty ids and "0", the placeholder set when the local player's id is unknown.
        /// </summary>
        private static bool UsableId(string id) { return !string.IsNullOrEmpty(id) && id != "0"; }

        private static BlockedPlayer FindBlockedPlayer(string id)
        {
            if (!UsableId(id)) return null;
            foreach (BlockedPlayer b in BlockedPlayers)
                if (b.Id == id) return b;
            return null;
        }

        internal static bool IsBlacklisted(PlayerData p) { return FindBlockedPlayer(p.PlayerId) != null; }

        /// <summary>
        /// Removes the player if listed, otherwise adds them; it returns true only when the player
        /// ends up listed. Adding needs a usable id; after saving and logging, it calls
        /// BlacklistTick.
        /// </summary>
        internal static bool ToggleBlacklist(PlayerData p)
        {
            BlockedPlayer existing = FindBlockedPlayer(p.PlayerId);
            if (existing != null)
            {
                BlockedPlayers.Remove(existing);
                SaveBlacklist();
                LobbyLogger.Record("BLACKLIST", "removed " + p.PlayerName + " (id " + PublicId(p.PlayerId) + ")");
                return false;
            }
            if (!UsableId(p.PlayerId))
            {
                ShowNoticeBanner("Cannot blacklist\nThis player's account id is not known yet. Try again in a moment.");
                return false;
            }
            BlockedPlayers.Add(new BlockedPlayer { Id = p.PlayerId, Name = Clean(CleanName(p.PlayerName)), Added = System.DateTime.Now.ToString("yyyy-MM-dd") });
            SaveBlacklist();
            LobbyLogger.Record("BLACKLIST", "added " + p.PlayerName + " (id " + PublicId(p.PlayerId) + ")");
            BlacklistTick();
            return true;
        }

        /// <summary>
        /// Returns false when the id is already listed and true after adding, saving, logging and
        /// calling BlacklistTick. UsableId is not checked here; the callers pass ids that passed it
        /// or typed text shaped like an id.
        /// </summary>
        private static bool AddBlockedPlayerById(string id, string name)
        {
            if (FindBlockedPlayer(id) != null) return false;
            BlockedPlayers.Add(new BlockedPlayer { Id = id, Name = Clean(name), Added = System.DateTime.Now.ToString("yyyy-MM-dd") });
            SaveBlacklist();
            LobbyLogger.Record("BLACKLIST", "added " + (name.Length > 0 ? name : "(by id)") + " (id " + PublicId(id) + ")");
            BlacklistTick();
            return true;
        }

        /// <summary>
        /// Resolves typed text in order: the exact account id of a remote player in the lobby, then
        /// a single case-insensitive name match, then raw text that looks like an id. Two or more
        /// name matches are refused so the wrong player is not blocked. Text counts as an id when
        /// it has at least 8 characters, all letters, digits, '-' or '_'; "player_one" passes,
        /// while "joe" and "ab cd efgh" do not.
        /// </summary>
        internal static void AddBlockedPlayerFromInput(string input)
        {
            string text = (input ?? string.Empty).Trim();
            if (text.Length == 0) return;
            List<PlayerData> nameMatches = new List<PlayerData>();
            foreach (PlayerData data in Players.Values)
            {
                // The local player and records without a usable id are never matched.
                if (data == null || (data.NetPlayer != null && data.NetPlayer.IsLocal) || !UsableId(data.PlayerId))
                    continue;
                if (data.PlayerId == text)
                {
                    NoticePlayerAdded(AddBlockedPlayerById(data.PlayerId, CleanName(data.PlayerName)), CleanName(data.PlayerName));
                    return;
                }
                if (string.Equals(CleanName(data.PlayerName).Trim(), text, System.StringComparison.OrdinalIgnoreCase))
                    nameMatches.Add(data);
            }
            if (nameMatches.Count == 1)
            {
                PlayerData match = nameMatches[0];
                NoticePlayerAdded(AddBlockedPlayerById(match.PlayerId, CleanName(match.PlayerName)), CleanName(match.PlayerName));
                return;
            }
            if (nameMatches.Count > 1)
            {
                ShowNoticeBanner("Blacklist\nMore than one player here has that name. Use the Blacklist button on the right one in Lobby Watch, or paste their Steam id.");
                return;
            }
            bool looksLikeId = text.Length >= 8;
            foreach (char c in text)
                if (!(char.IsLetterOrDigit(c) || c == '-' || c == '_')) looksLikeId = false;
            if (!looksLikeId)
            {
                ShowNoticeBanner("Blacklist\nNo player with that name is in the lobby. Names only work while the player is here; paste their Steam id to block someone who is not.");
                return;
            }
            NoticePlayerAdded(AddBlockedPlayerById(text, string.Empty), "ID " + text);
        }

        private static void NoticePlayerAdded(bool added, string who)
        {
            ShowNoticeBanner(added ? "Blacklist\nAdded " + who : "Blacklist\n" + who + " is already on the blacklist.");
        }

        /// <summary>
        /// Removes by reference, so the entry passed must be the one held in BlockedPlayers.
        /// </summary>
        internal static void RemoveBlockedPlayer(BlockedPlayer p)
        {
            BlockedPlayers.Remove(p);
            SaveBlacklist();
            LobbyLogger.Record("BLACKLIST", "removed " + p.Name + " (id " + PublicId(p.Id) + ")");
        }

        /// <summary>
        /// Entries match as case-insensitive substrings of the mod name, so the entry "fly" matches
        /// "SuperFlyMod". Empty entries are skipped because an empty string would match every mod.
        /// </summary>
        private static List<string> BlockedModEntriesFor(string mod)
        {
            List<string> matches = new List<string>();
            foreach (string entry in BlockedMods)
                if (entry.Length > 0 && mod.IndexOf(entry, System.StringComparison.OrdinalIgnoreCase) >= 0)
                    matches.Add(entry);
            return matches;
        }

        // A group member may show under any of its mod names; a loner matches on its own.
        internal static bool IsModBlacklisted(string mod)
        {
            // A null result means the mod is in no group; otherwise any member name matching an
            // entry blacklists the whole group.
            List<string> members = GroupMembers(mod);
            if (members == null)
                return BlockedModEntriesFor(mod).Count > 0;
            foreach (string m in members)
                if (BlockedModEntriesFor(m).Count > 0) return true;
            return false;
        }

        /// <summary>
        /// Stores the cleaned name, ignoring empty input and case-insensitive duplicates; a new
        /// entry is saved, logged and followed by BlacklistTick.
        /// </summary>
        internal static void AddBlockedMod(string name)
        {
            string cleaned = Clean(name);
            if (cleaned.Length == 0) return;
            foreach (string existing in BlockedMods)
                if (string.Equals(existing, cleaned, System.StringComparison.OrdinalIgnoreCase)) return;
            BlockedMods.Add(cleaned);
            SaveBlacklist();
            LobbyLogger.Record("BLACKLIST", "mod added: " + cleaned);
            BlacklistTick();
        }

        /// <summary>
        /// Removes every entry equal to the text ignoring case, and saves the file only when
        /// something was removed.
        /// </summary>
        internal static void RemoveBlockedMod(string entry) { if (BlockedMods.RemoveAll(delegate (string m) { return string.Equals(m, entry, System.StringComparison.OrdinalIgnoreCase); }) > 0) SaveBlacklist(); LobbyLogger.Record("BLACKLIST", "mod removed: " + entry); }
    }
}
