/*
 * Records detector flags against lobby players, decides host-side automatic kicks, tracks players
 * from the Photon player list with teleport and no-injury landing checks, and draws the warning
 * banner and main window. FlagPlayer is the entry point for detections: it finds or creates a
 * PlayerData in the shared Players dictionary, raises the threat score, prepends an offense, sets
 * the shared latestWarning and latestWarningUntil banner state, and then calls TryAutoKick.
 * PollPhotonLobbyPlayers keeps Players in step with PhotonNetwork.PlayerList and runs a landing
 * state machine whose fields persist on each PlayerData between polls. CleanupDisconnectedPlayers
 * later drops entries for players who have left. DrawAllGUI runs the IMGUI pass, showing the
 * banner while its timer lasts and the window only while ShowUI is set.
 */
using BepInEx;
using BepInEx.Configuration;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using HarmonyLib;

namespace BadScoutWatcher
{
    public partial class BadScoutWatcherPlugin : BaseUnityPlugin, IInRoomCallbacks
    {
        /// <summary>
        /// Entry point for every detection. scoreAdd is added to the 0–100 threat score. When proof
        /// is set, the flag is recorded in ProofTimes, which the stricter proof rules in
        /// TryAutoKick count.
        /// </summary>
        public static void FlagPlayer(int actorNum, string name, string id, string detector, string severity, string desc, int scoreAdd, bool proof = false)
        {
            // Null-safe fallbacks, so the string work below never sees a null name or description.
            string safeName = string.IsNullOrEmpty(name) ? "Unknown Scout" : name;
            string safeDesc = desc ?? string.Empty;
            // Keep markup out of the names and descriptions written to the
            // scout list and the lobby log.
            name = CleanName(safeName);
            desc = StripMarkup(safeDesc);
            // Creates the player's entry if none exists yet. An entry made here has no NetPlayer,
            // and TryAutoKick refuses to act until PollPhotonLobbyPlayers or GetOrCreatePlayerData
            // attaches one.
            if (!Players.TryGetValue(actorNum, out var data) || data == null)
            {
                data = new PlayerData { PlayerName = safeName, PlayerId = id, ActorNumber = actorNum, LastDecayTime = Time.time };
                Players[actorNum] = data;
            }

            // Detection keeps running on trusted players so the flag can appear
            // in the log (marked as suppressed), but it must never add suspicion
            // score or trigger the event banner for them.
            if (data.IsTrusted)
            {
                // Throttles the suppressed-flag log to one entry per trusted player every 5
                // seconds, so a detector that fires on every sample does not flood the log.
                if (Time.time - data.LastTrustedSuppressionLogTime >= 5f)
                {
                    data.LastTrustedSuppressionLogTime = Time.time;
                    Instance?.Logger.LogInfo($"Detection observed for {name} ({detector}), but suspicion scoring is suppressed because this player is trusted.");
                    LobbyLogger.Record("TRUSTED", $"{name} (actor {actorNum}) | {detector} observed, score suppressed (trusted) | {desc}");
                }
                return;
            }

            // Clamped to 0–100. For example, 90 plus 25 gives 100, and a negative scoreAdd cannot
            // push the score below 0.
            data.ThreatScore = Mathf.Clamp(data.ThreatScore + scoreAdd, 0, 100);

            // A compact banner keeps the evidence visible without displacing
            // HUD items in the top-left corner.
            string cause = GetCompactWarningCause(detector, safeDesc);
            // The detail line is clipped to 70 and the name to 40. The newline in the banner text
            // is where DrawWarningBanner splits it into a title and a detail line.
            string detail = RichClip(cause, 70);
            latestWarning = $"{RichClip(safeName, 40)} · {detector}\n{detail}  (+{scoreAdd} · {data.ThreatScore}%)";
            // The banner stays up for 6 seconds from the latest flag. A later flag or notice
            // replaces both the text and the timer.
            latestWarningUntil = Time.time + 6f;
            data.LastDecayTime = Time.time;
            // Newest offense first at index 0, with a wall-clock timestamp for display.
            data.Offenses.Insert(0, new Offense { Detector = detector, Severity = severity, Description = desc, Timestamp = DateTime.Now.ToString("HH:mm:ss"), Points = scoreAdd });
            // At most 25 offenses are kept. Adding a 26th drops the oldest one from the end.
            if (data.Offenses.Count > 25) data.Offenses.RemoveAt(data.Offenses.Count - 1);
            Instance?.Logger.LogWarning($"FLAG: {name} | +{scoreAdd}% Threat | Reason: {desc}");
            LobbyLogger.Record("FLAG", $"{name} (actor {actorNum}) | {detector} | {severity} | +{scoreAdd} -> threat {data.ThreatScore}% | {desc}{FlagContext(actorNum)}");

            // Proof times are kept as game time, so TryAutoKick can prune those older than 300
            // seconds.
            if (proof) data.ProofTimes.Add(Time.time);

            // Runs after the score, offense and proof time are stored, so the kick rules already
            // see this flag.
            TryAutoKick(data);
        }

        // ---- Auto kick (host only) -----------------------------------------
        // Disabled by default. When the host enables it, the plugin removes a
        // lobby player once there is strong evidence they are cheating.
        //
        // Design rules, so this never kicks normal players:
        //   * Host only. A non-host client can never kick anyone anyway.
        //   * Never kick the host (the local master client) or a trusted player.
        //   * Never kick on behaviour evidence while the game is lagging: a
        //     loading spike makes every position-based detector read high.

        /// <summary>
        /// Decide whether to kick, and do it. Called after every flag and again
        /// for players on the cheat mod list.
        /// Returns true when a kick was performed this call.
        /// </summary>
        internal static bool TryAutoKick(PlayerData player)
        {
            // Auto kick is off unless the setting is bound and enabled.
            if (ConfigAutoKick == null || !ConfigAutoKick.Value) return false;
            // Only the master client evaluates kicks. Other clients return here on every flag.
            if (!PhotonNetwork.IsMasterClient) return false;
            if (player.IsTrusted) return false;
            // A player without a Photon Player cannot be targeted. The local client and the
            // current master client are never targets.
            if (player.NetPlayer == null || player.NetPlayer.IsLocal || player.NetPlayer.IsMasterClient) return false;

            // Someone with a known cheat mod loaded is kicked without waiting
            // for a behaviour threshold.
            if (CheatModUsers.TryGetValue(player.ActorNumber, out string cheatModName)
                && (ConfigAutoKickCheatMods == null || ConfigAutoKickCheatMods.Value))
            {
                // The entry is removed before kicking, so KickCheatModUsers and later flags do not
                // announce and kick the same player a second time.
                CheatModUsers.Remove(player.ActorNumber);
                ShowNoticeBanner($"Auto-kicked {player.PlayerName}: {cheatModName}");
                LobbyLogger.Record("AUTOKICK", $"{player.PlayerName} (actor {player.ActorNumber}) | uses a known cheat mod ({cheatModName})");
                ExecuteKick(player, AutoActionBans(ConfigAutoKickAction));
                return true;
            }

            // The behaviour rules below need at least one offense. The lag check comes after the
            // cheat-mod path, so lag only holds back behaviour-based kicks.
            if (player.Offenses.Count == 0) return false;
            if (IsLagging()) return false;

            // Proof is only worth keeping while it is fresh.
            float now = Time.time;
            // Drops proof times older than 300 seconds. For example, at now = 400 a proof at 90 is
            // removed and one at 150 is kept.
            player.ProofTimes.RemoveAll(t => now - t > 300f);

            // Diversity of evidence beats raw volume, so count the distinct
            // checks that have flagged this player.
            var distinctDetectors = new HashSet<string>();
            int itemFloodCount = 0;
            bool forcedGameEnd = false;
            bool hasDirectCheatCommand = false;
            foreach (var o in player.Offenses)
            {
                // Severity must match the exact string "High risk", and the detector must be one
                // of the network command checks.
                if (o.Severity == "High risk" && IsNetworkCheatDetector(o.Detector))
                    hasDirectCheatCommand = true;
                distinctDetectors.Add(o.Detector);
                // Counted by exact display name, so repeated Item Flood offenses among the last 25
                // can trigger the item-flood rule.
                if (o.Detector == "Item Flood") itemFloodCount++;
                // A forced end of the run is the one case where waiting for
                // the threat score would mean losing the run.
                if (o.Detector == Detectors.DetectorIds.DisplayName("ForceWin")) forcedGameEnd = true;
            }
            // Falls back to a threshold of 100 when the setting is not bound.
            int kickThreat = ConfigAutoKickThreat != null ? ConfigAutoKickThreat.Value : 100;

            // Only the first matching rule supplies the reason. For example, at the default
            // threshold of 100, a player at 100% with offenses from Teleport, Landing and Teleport
            // has 3 flags from 2 distinct checks and meets the last rule. Three flags all from one
            // detector do not meet it.
            string reason = null;
            // Highest confidence first.
            if (forcedGameEnd)
                reason = "forced the run to end (deletes everyone's save)";
            else if (player.ProofTimes.Count >= 2)
                reason = "repeated proof-level violations";
            else if (hasDirectCheatCommand && player.ThreatScore >= kickThreat)
                reason = $"threat {player.ThreatScore}% from a direct cheat command (spawn request, warp, kick or host-only command)";
            else if (itemFloodCount >= 2)
                reason = "repeated item flooding";
            else if (player.ProofTimes.Count >= 1 && player.ThreatScore >= 60)
                reason = "a proof-level violation plus other flags";
            else if (player.ThreatScore >= kickThreat && distinctDetectors.Count >= 2 && player.Offenses.Count >= 3)
                reason = $"threat {player.ThreatScore}% from {player.Offenses.Count} flags by {distinctDetectors.Count} different checks";

            // No rule matched, so the player stays and the function reports that no kick happened.
            if (reason == null) return false;

            ShowNoticeBanner($"Auto-kicked {player.PlayerName}: {reason}");
            LobbyLogger.Record("AUTOKICK", $"{player.PlayerName} (actor {player.ActorNumber}) | {reason}");

            // The same kick path as the cheat-mod case, after the banner and lobby log entry are
            // written.
            ExecuteKick(player, AutoActionBans(ConfigAutoKickAction));
            return true;
        }

        /// <summary>The network-driven cheat commands: spawn requests, warps, kicks and host-only commands.</summary>
        private static bool IsNetworkCheatDetector(string displayName)
        {
            // Offenses store display names, so each of the six keys is converted with DisplayName
            // before it is compared.
            foreach (var key in new[] { "SpawnRequest", "SelfWarp", "Puppeteer", "HostKick", "HostTimer", "HostOnlySpawn" })
                if (Detectors.DetectorIds.DisplayName(key) == displayName) return true;
            return false;
        }

        /// <summary>
        /// Re-check everyone on the cheat mod list who is currently known in the
        /// lobby, so players flagged for a cheat mod are still kicked after the
        /// moment their mod was detected. Host only.
        /// </summary>
        internal static void KickCheatModUsers()
        {
            // Returns early when there is nothing to re-check or when this client is not the host.
            if (CheatModUsers.Count == 0) return;
            if (!PhotonNetwork.IsMasterClient) return;
            // Iterates over a copy of the keys, because TryAutoKick removes entries from
            // CheatModUsers during the loop.
            foreach (int actorNum in new List<int>(CheatModUsers.Keys))
            {
                // Skip anyone not tracked in this lobby right now.
                if (!Players.TryGetValue(actorNum, out PlayerData data) || data == null) continue;
                TryAutoKick(data);
            }
        }

        /// <summary>
        /// Shares the banner state with FlagPlayer, so the newest message wins. Messages without a
        /// newline, such as "Auto-kicked X: reason", are split at the first ": " into a title and a
        /// detail line.
        /// </summary>
        public static void ShowNoticeBanner(string message)
        {
            latestWarning = message;
            latestWarningUntil = Time.time + 6f;
        }

        private static string GetCompactWarningCause(string detector, string description)
        {
            switch (detector)
            {
                case "Item Flood":
                    // Shortens Item Flood descriptions for the banner. For example, "12 item
                    // spawns in 500 ms" becomes "12 spawns/500ms".
                    return description
                        .Replace(" item spawns in 500 ms", " spawns/500ms")
                        .Replace(" inventory additions in 500 ms", " inventory adds/500ms")
                        .Replace(" item drops in 500 ms", " drops/500ms");
                default:
                    // Other detectors keep their full description, and RichClip in FlagPlayer
                    // bounds its length.
                    return description;
            }
        }

        public static void LogMonitoringStarted(string playerName, int actorNum)
        {
            Instance?.Logger.LogInfo($"Monitoring {playerName} (actor {actorNum}) from CharacterSyncer packets.");
            LobbyNote("MONITOR", $"{playerName} (actor {actorNum}) | movement monitoring started", null, 0f);
        }

        public static void LogMovementDetectorFailure(Exception exception)
        {
            // When no plugin instance exists, the failure is silently dropped.
            if (Instance != null) Instance.Logger.LogError($"Movement sync detector failed: {exception}");
        }

        /// <summary>
        /// Resolution order: the component itself, then a field named "character" read through
        /// reflection, then a Character on the same object, then one on its parents.
        /// </summary>
        private static Character ResolvePlayerCharacter(Component component)
        {
            if (component == null) return null;
            var direct = component as Character;
            if (direct != null) return direct;
            // AccessTools.Field returns null when the type has no such field, so the
            // null-conditional read yields null and the search falls through.
            var characterField = AccessTools.Field(component.GetType(), "character");
            var value = characterField?.GetValue(component);
            if (value is Character syncedCharacter) return syncedCharacter;
            return component.GetComponent<Character>() ?? component.GetComponentInParent<Character>();
        }

        private static void PollPhotonLobbyPlayers()
        {
            // Only runs while connected, because PlayerList is only meaningful inside a Photon
            // session.
            if (!PhotonNetwork.IsConnected) return;
            Player[] players = PhotonNetwork.PlayerList;
            if (players == null) return;
            float realtime = Time.time;
            foreach (Player networkPlayer in players)
            {
                // Skips null entries and the local player while its actor number is not yet
                // positive, so no entry is keyed by 0 or a negative number.
                if (networkPlayer == null || (networkPlayer.IsLocal && networkPlayer.ActorNumber <= 0)) continue;
                int actorNum = networkPlayer.ActorNumber;
                string playerName = networkPlayer.NickName;
                string playerId = networkPlayer.UserId;
                // Missing nicknames and user ids become "Scout #N" and "0" here and in
                // GetOrCreatePlayerData.
                string safeName = !string.IsNullOrEmpty(playerName) ? playerName : $"Scout #{actorNum}";
                string safeId = !string.IsNullOrEmpty(playerId) ? playerId : "0";
                if (!Players.TryGetValue(actorNum, out PlayerData data) || data == null)
                {
                    data = new PlayerData { PlayerName = safeName, PlayerId = safeId, ActorNumber = actorNum, NetPlayer = networkPlayer, LastDecayTime = realtime, LastCheckTime = realtime };
                    Players[actorNum] = data;
                }
                else
                {
                    // An empty nickname never overwrites a name that is already known.
                    if (!string.IsNullOrEmpty(playerName)) data.PlayerName = playerName;
                    data.PlayerId = safeId;
                    data.NetPlayer = networkPlayer;
                }
                // Movement checks need a linked PlayerComponent. Entries created in this method do
                // not set one.
                if (data.PlayerComponent != null)
                {
                    Transform transform = data.PlayerComponent.transform;
                    Vector3 currentPosition = transform.position;
                    float deltaTime = realtime - data.LastCheckTime;
                    // Samples each player at most every 0.5 seconds. LastPosition and
                    // LastCheckTime change only inside this block, so deltaTime is always the time
                    // since the last sample.
                    if (deltaTime >= 0.5f)
                    {
                        float instantDist = Vector3.Distance(currentPosition, data.LastPosition);
                        // Flags a jump of more than 50 m within one sample interval shorter than 2
                        // seconds, unless the player was recently warped. For example, 60 m in 0.6
                        // seconds is flagged, while 60 m over a 2.5-second gap is not judged.
                        if (instantDist > 50f && deltaTime < 2f && !IsRecentlyWarped(data.PlayerComponent))
                        {
                            FlagOriginal("Teleport", actorNum, data.PlayerName, data.PlayerId, "Teleport", "Low risk", $"Moved {instantDist:F1} m in {deltaTime:F1} s");
                        }
                        // Treat an unreadable grounded state as grounded, so an API change
                        // cannot make this detector invent landings on its own.
                        bool grounded = !TryGetPeakGrounded(data.PlayerComponent, out bool groundedValue) || groundedValue;
                        // injured is whether the injury value could be read, not whether the
                        // player is hurt. injuryValue holds the reading.
                        bool injured = TryGetPeakInjury(data.PlayerComponent, out float injuryValue);
                        float currentY = currentPosition.y;

                        // An airborne state starts at the first ungrounded sample.
                        // Rising extends the peak; the first later grounded sample
                        // is then the landing sample.
                        if (!grounded)
                        {
                            // The first ungrounded sample resets all landing state and records the
                            // baseline injury, the injury event count and the exemption for this
                            // jump.
                            if (!data.IsAirborneForLanding)
                            {
                                data.IsAirborneForLanding = true;
                                data.LandingPeakY = currentY;
                                data.LandingGroundY = float.NaN;
                                data.HasLandingGroundSample = false;
                                data.LandingStartedAt = realtime;
                                data.LandingAirborneDuration = 0f;
                                data.LandingCandidateHeight = 0f;
                                // The baseline is 0 when injury could not be read at takeoff.
                                data.InjuryBeforeLanding = injured ? injuryValue : 0f;
                                data.LandingMaxInjury = data.InjuryBeforeLanding;
                                data.LandingDamageObserved = false;
                                // Snapshotting the event counter lets damage be detected by new
                                // injury events as well as by a rise in the injury value.
                                data.InjuryEventsAtLandingStart = data.InjuryEventCount;
                                data.LandingExempt = IsLandingExempt(data.PlayerComponent);
                                data.LandingCheckPending = false;
                            }
                            else if (currentY > data.LandingPeakY)
                            {
                                data.LandingPeakY = currentY;
                            }
                            // Airtime is kept current while airborne, so it is still available
                            // after LandingStartedAt is reset on landing.
                            if (data.LandingStartedAt >= 0f) data.LandingAirborneDuration = realtime - data.LandingStartedAt;
                            if (injured)
                            {
                                data.LandingMaxInjury = Mathf.Max(data.LandingMaxInjury, injuryValue);
                                // The 0.001 margin keeps tiny float changes from counting as
                                // damage taken in the air.
                                if (injuryValue > data.InjuryBeforeLanding + 0.001f)
                                {
                                    data.LandingDamageObserved = true;
                                    data.AirborneInjuryObserved = true;
                                }
                            }
                            if (data.InjuryEventCount > data.InjuryEventsAtLandingStart)
                                data.LandingDamageObserved = true;
                        }
                        else if (data.IsAirborneForLanding)
                        {
                            // The ground height falls back to the current sample when no ground
                            // sample was recorded. The peak falls back to the current height if it
                            // was never set.
                            float landingGroundY = data.HasLandingGroundSample && !float.IsNaN(data.LandingGroundY) ? data.LandingGroundY : currentY;
                            float landingPeakY = float.IsNegativeInfinity(data.LandingPeakY) ? currentY : data.LandingPeakY;
                            // For example, a peak of 20.4 and a landing at 12.0 give a fall of 8.4
                            // m. Landing above the peak gives 0 rather than a negative height.
                            float fallHeight = Mathf.Max(0f, landingPeakY - landingGroundY);
                            float airtime = data.LandingStartedAt >= 0f ? realtime - data.LandingStartedAt : data.LandingAirborneDuration;
                            // Airborne state is cleared before the candidate check, so the next
                            // ungrounded sample starts a fresh jump.
                            data.IsAirborneForLanding = false;
                            data.LandingStartedAt = -1f;
                            data.HasLandingGroundSample = false;

                            if (injured)
                            {
                                if (injuryValue > data.InjuryBeforeLanding + 0.001f)
                                {
                                    data.LandingDamageObserved = true;
                                    data.AirborneInjuryObserved = true;
                                }
                            }
                            if (data.InjuryEventCount > data.InjuryEventsAtLandingStart)
                                data.LandingDamageObserved = true;

                            // Only falls of at least the safe-landing height qualify.
                            if (fallHeight >= SafeLandingMinFallHeightMeters && !data.LandingExempt && injured)
                            {
                                data.LandingAt = realtime;
                                data.LandingCheckPending = true;
                                data.LandingCandidateHeight = fallHeight;
                                data.LandingCandidatePeakY = landingPeakY;
                                data.LandingCandidateLandingY = landingGroundY;
                                data.LandingAirborneDuration = airtime;
                                data.LandingMaxInjury = Mathf.Max(data.LandingMaxInjury, injuryValue);
                                Instance?.Logger.LogInfo($"Landing check started for actor {actorNum}: fall {fallHeight:F1}m; waiting 1.5s to confirm no injury.");
                            }
                        }
                        // Also runs on the landing sample itself, and it keeps catching damage
                        // that arrives after touchdown.
                        if (data.LandingCheckPending && injured)
                        {
                            data.LandingMaxInjury = Mathf.Max(data.LandingMaxInjury, injuryValue);
                            if (injuryValue > data.InjuryBeforeLanding + 0.001f || data.InjuryEventCount > data.InjuryEventsAtLandingStart)
                            {
                                data.LandingDamageObserved = true;
                                data.AirborneInjuryObserved = true;
                            }
                            // For example, a landing at 10.0 is decided by the first sample at
                            // 11.5 or later.
                            if (realtime - data.LandingAt >= 1.5f)
                            {
                                // Flags only when no damage was seen, the highest injury stayed
                                // within the baseline margin, and the last landing flag for this
                                // player was at least 5 seconds ago.
                                if (!data.LandingDamageObserved && data.LandingMaxInjury <= data.InjuryBeforeLanding + 0.001f && realtime - data.LastLandingFlagTime >= 5f)
                                {
                                    data.LastLandingFlagTime = realtime;
                                    FlagOriginal("Landing", actorNum, data.PlayerName, data.PlayerId,
                                        "Landing / Height Damageable Fall", "Low risk",
                                        $"Fell {data.LandingCandidateHeight:F1} m in {data.LandingAirborneDuration:F1} s, no injury; {data.LandingCandidatePeakY:F1} m");
                                }
                                // Cleared whether or not a flag was raised, so each landing is
                                // judged once.
                                data.LandingCheckPending = false;
                            }
                        }
                        data.LastPosition = currentPosition;
                        data.LastCheckTime = realtime;
                    }
                }
            }
        }

        /// <summary>
        /// A linear search of the room list. It returns null when the actor is not in the room.
        /// </summary>
        private static Player GetNetPlayerByActor(int actorNum)
        {
            var players = PhotonNetwork.PlayerList;
            if (players == null) return null;
            foreach (var p in players) if (p != null && p.ActorNumber == actorNum) return p;
            return null;
        }

        /// <summary>
        /// Uses the same fallbacks as PollPhotonLobbyPlayers and always attaches the Photon Player,
        /// which TryAutoKick needs.
        /// </summary>
        private static PlayerData GetOrCreatePlayerData(Player owner)
        {
            int actorNum = owner.ActorNumber;
            if (!Players.TryGetValue(actorNum, out PlayerData data) || data == null)
            {
                data = new PlayerData { PlayerName = string.IsNullOrEmpty(owner.NickName) ? $"Scout #{actorNum}" : owner.NickName, PlayerId = string.IsNullOrEmpty(owner.UserId) ? "0" : owner.UserId, ActorNumber = actorNum, NetPlayer = owner, LastDecayTime = Time.time, LastCheckTime = Time.time };
                Players[actorNum] = data;
            }
            else
            {
                if (!string.IsNullOrEmpty(owner.NickName)) data.PlayerName = owner.NickName;
                data.PlayerId = string.IsNullOrEmpty(owner.UserId) ? "0" : owner.UserId;
                data.NetPlayer = owner;
            }
            return data;
        }

        /// <summary>
        /// Prefers the existing entry. Otherwise it creates one only for an actor present in the
        /// room list, so an unknown actor number returns null instead of creating a stray entry.
        /// </summary>
        private static PlayerData GetPlayerDataByActor(int actorNum)
        {
            if (Players.TryGetValue(actorNum, out PlayerData data) && data != null) return data;
            var players = PhotonNetwork.PlayerList;
            if (players == null) return null;
            foreach (var p in players) if (p != null && p.ActorNumber == actorNum) return GetOrCreatePlayerData(p);
            return null;
        }

        private static void CleanupDisconnectedPlayers()
        {
            if (!PhotonNetwork.IsConnected) return;
            List<int> toRemove = new List<int>();
            foreach (var kvp in Players)
            {
                var p = kvp.Value;
                // Drops players whose Photon Player is inactive or no longer in the room list.
                // Entries with a component but no NetPlayer are kept by this branch.
                if (p.NetPlayer != null && (p.NetPlayer.IsInactive || !Array.Exists(PhotonNetwork.PlayerList, np => np.ActorNumber == p.ActorNumber)))
                {
                    toRemove.Add(kvp.Key);
                }
                else if (p.PlayerComponent == null && p.NetPlayer == null)
                {
                    toRemove.Add(kvp.Key);
                }
            }
            // Removal happens after the loop, because changing a Dictionary while enumerating it
            // throws.
            foreach (var key in toRemove)
            {
                Players.Remove(key);
                // Per-actor state held by the RPC shield and the extra detector engine is cleared
                // along with the entry.
                AntiCheatRpcShieldPatch.ForgetActor(key);
                Detectors.ExtraDetectorEngine.Forget(key);
            }
        }

        private static void UpdateCursorState()
        {
            if (ShowUI)
            {
                // An open window frees and shows the cursor. A closed one locks and hides it.
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
            }
            else
            {
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
            }
        }

        private void DrawWarningBanner()
        {
            // The styles are built once and then reused. GUI.skin is only usable inside OnGUI,
            // which is why this happens here rather than at startup.
            if (warningStyle == null)
            {
                warningStyle = new GUIStyle(GUI.skin.label)
                {
                    alignment = TextAnchor.UpperLeft,
                    wordWrap = true,
                    fontSize = 20,
                    fontStyle = FontStyle.Bold,
                    richText = true,
                    padding = new RectOffset(0, 0, 0, 0),
                    margin = new RectOffset(0, 0, 0, 0)
                };
                warningStyle.normal.textColor = Color.white;
                warningStyle.onNormal.textColor = Color.white;
                // The detail style copies the title style with a smaller font, keeping white text,
                // rich text and zero padding.
                warningDetailStyle = new GUIStyle(warningStyle)
                {
                    fontSize = 14,
                    fontStyle = FontStyle.Bold,
                    richText = true
                };
                warningDetailStyle.normal.textColor = Color.white;
                warningDetailStyle.onNormal.textColor = Color.white;
            }

            string title = latestWarning;
            string detail = string.Empty;
            // FlagPlayer banners split at the newline. Other messages split at the first ": ".
            int newLine = title.IndexOf('\n');
            if (newLine >= 0)
            {
                detail = title.Substring(newLine + 1);
                title = title.Substring(0, newLine);
            }
            else
            {
                // Requiring separator > 0 keeps the title from being empty when a message starts
                // with ": ".
                int separator = title.IndexOf(": ", StringComparison.Ordinal);
                if (separator > 0)
                {
                    detail = title.Substring(separator + 2);
                    title = title.Substring(0, separator);
                }
            }

            // For example, on a 1920-pixel-wide screen the banner is 340 wide, and on a 300-pixel
            // screen it is 260.
            float width = Mathf.Min(Screen.width - 40f, 340f);
            // Leaves 15 pixels on the left for the 5-pixel accent bar and padding, and 10 on the
            // right.
            float textWidth = width - 25f;
            float titleHeight = Mathf.Min(warningStyle.CalcHeight(new GUIContent(title), textWidth), 52f);
            float detailHeight = detail.Length == 0 ? 0f : Mathf.Min(warningDetailStyle.CalcHeight(new GUIContent(detail), textWidth), 54f);
            // For example, a 26-pixel title and an 18-pixel detail give 10 + 26 + 3 + 18 + 10 = 67
            // pixels. Title and detail heights are capped at 52 and 54.
            float height = 10f + titleHeight + (detailHeight > 0f ? 3f + detailHeight : 0f) + 10f;

            float left = 20f;
            float top = 20f;
            float remaining = latestWarningUntil - Time.time;
            // Full opacity until the last 0.4 seconds, then a linear fade. For example, with 0.2
            // seconds remaining, alpha is 0.5.
            float fadeIn = Mathf.Clamp01(remaining / 0.4f);
            float alpha = fadeIn;
            // Each setting falls back to a built-in default when it is not bound.
            float panelBgAlpha = ConfigBannerBgOpacity != null ? ConfigBannerBgOpacity.Value : 0.94f;
            float panelTextAlpha = ConfigBannerTextOpacity != null ? ConfigBannerTextOpacity.Value : 1f;
            Color panelBg = ConfigBannerBgColor != null ? ConfigBannerBgColor.Value : new Color(0.07f, 0.04f, 0.05f, 1f);
            Color panelAccent = ConfigBannerAccentColor != null ? ConfigBannerAccentColor.Value : new Color(1f, 0.23f, 0.23f, 1f);
            Color titleColor = ConfigBannerTitleColor != null ? ConfigBannerTitleColor.Value : Color.white;
            Color detailColor = ConfigBannerDetailColor != null ? ConfigBannerDetailColor.Value : new Color(1f, 0.82f, 0.82f, 1f);
            Rect panelRect = new Rect(left, top, width, height);
            // The panel rectangle is stored for other code to read. DrawAllGUI resets it to zero
            // on frames without a banner.
            bannerRect = panelRect;

            Color prevColor = GUI.color;
            GUI.color = new Color(panelBg.r, panelBg.g, panelBg.b, panelBgAlpha * alpha);
            GUI.DrawTexture(panelRect, Texture2D.whiteTexture);
            // The accent bar keeps at least half opacity even when the background opacity is set
            // lower.
            GUI.color = new Color(panelAccent.r, panelAccent.g, panelAccent.b, Mathf.Max(0.5f, panelBgAlpha) * alpha);
            GUI.DrawTexture(new Rect(panelRect.x, panelRect.y, 5f, panelRect.height), Texture2D.whiteTexture);
            float textLeft = panelRect.x + 5f + 10f;
            Rect titleRect = new Rect(textLeft, panelRect.y + 10f, textWidth, titleHeight);
            // A black copy offset by 1.5 pixels is drawn first, as a drop shadow under the title.
            GUI.color = new Color(0, 0, 0, 0.8f * panelTextAlpha * alpha);
            GUI.Label(new Rect(titleRect.x + 1.5f, titleRect.y + 1.5f, titleRect.width, titleRect.height), title, warningStyle);
            GUI.color = new Color(titleColor.r, titleColor.g, titleColor.b, panelTextAlpha * alpha);
            GUI.Label(titleRect, title, warningStyle);
            if (detailHeight > 0f)
            {
                Rect detailRect = new Rect(textLeft, titleRect.yMax + 3f, textWidth, detailHeight);
                GUI.color = new Color(0, 0, 0, 0.8f * panelTextAlpha * alpha);
                GUI.Label(new Rect(detailRect.x + 1f, detailRect.y + 1f, detailRect.width, detailRect.height), detail, warningDetailStyle);
                GUI.color = new Color(detailColor.r, detailColor.g, detailColor.b, panelTextAlpha * alpha);
                GUI.Label(detailRect, detail, warningDetailStyle);
            }
            // Restores the caller's GUI colour, because every draw above changed it.
            GUI.color = prevColor;
        }

        private void DrawAllGUI()
        {
            // While listening for a new binding, the first key event becomes the toggle key and is
            // consumed, so it does not also trigger other GUI handling.
            if (isListeningForKey && Event.current.isKey && Event.current.keyCode != KeyCode.None)
            {
                if (ConfigToggleKey != null) ConfigToggleKey.Value = Event.current.keyCode;
                isListeningForKey = false;
                Event.current.Use();
            }
            CaptureOverlayKey(Event.current);

            // Reset on every pass, so bannerRect is zero whenever the banner is hidden, disabled
            // or expired.
            bannerRect = Rect.zero;
            if (Time.time < latestWarningUntil && (ConfigBannerEnabled == null || ConfigBannerEnabled.Value))
            {
                DrawWarningBanner();
            }
            // The player overlay and launcher button are drawn even while the main window is
            // closed.
            DrawPlayerOverlay();
            DrawLauncherButton();
            if (!ShowUI)
                return;

            // The cursor is forced free on every pass while the window is open, so other code
            // cannot lock it in the meantime.
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            InitStyles();

            GUI.BringWindowToFront(8888);
            // Shrinks the window to fit the screen, with floors of 280 by 260. It then clamps the
            // position so the window stays on screen, for example x stays between 0 and
            // Screen.width minus the window width.
            windowRect.width = Mathf.Min(windowRect.width, Mathf.Max(280f, Screen.width - OverlayDefaultX));
            windowRect.height = Mathf.Min(windowRect.height, Mathf.Max(260f, Screen.height - 20f));
            windowRect.x = Mathf.Clamp(windowRect.x, 0, Mathf.Max(0, Screen.width - windowRect.width));
            windowRect.y = Mathf.Clamp(windowRect.y, 0, Mathf.Max(0, Screen.height - windowRect.height));
            // The window id must match the one passed to BringWindowToFront just above.
            windowRect = GUI.Window(8888, windowRect, DrawWindowContent, GUIContent.none, windowStyle ?? GUI.skin.window);
            DrawModPage();
            DrawLanguagePage();
        }

        private void DrawNavTab(string text, int page)
        {
            bool active = currentPage == page;
            string label = text;
            GUIStyle tabStyle = active ? navTabActiveStyle : navTabStyle;
            if (tabStyle == null) tabStyle = GUI.skin.button;
            if (GUILayout.Button(label, tabStyle, GUILayout.Height(Sz(OverlayHeaderHeight))))
                currentPage = page;
            Rect tabRect = GUILayoutUtility.GetLastRect();
            Color prevColor = GUI.color;
            GUI.color = active ? MenuAccent : new Color(1f, 1f, 1f, 0.12f);
            // The active tab gets a 3-pixel accent underline. Inactive tabs get a faint 1-pixel
            // line inset 4 pixels on each side.
            GUI.DrawTexture(new Rect(tabRect.x + 4f, tabRect.yMax - (active ? 3f : 1f), tabRect.width - 8f, active ? 3f : 1f), Texture2D.whiteTexture);
            GUI.color = prevColor;
        }

        private void DrawWindowContent(int windowID)
        {
            // The corner radius is clamped to 0–20 and defaults to 8. The top accent line is inset
            // by it on both ends.
            float cornerRadius = ConfigCornerRadius != null ? Mathf.Clamp(ConfigCornerRadius.Value, 0, 20) : 8f;
            Color prevWindowColor = GUI.color;
            GUI.color = MenuAccent;
            GUI.DrawTexture(new Rect(cornerRadius, 0, Mathf.Max(1, windowRect.width - cornerRadius * 2), 3f), Texture2D.whiteTexture);
            GUI.color = prevWindowColor;

            Rect titleStrip = GUILayoutUtility.GetRect(1f, Sz(OverlayHeaderHeight), GUILayout.ExpandWidth(true));
            DrawMenuShadowText(new Rect(titleStrip.x, titleStrip.y + 2f, titleStrip.width, titleStrip.height), PluginName, menuTitleStyle ?? GUI.skin.label, Color.white);
            DrawLanguageButton(titleStrip);

            // Keep header controls centred in the same strip as the bold title;
            // otherwise their button height pulls the GUILayout header downward.
            float closeWidth = Sz(OverlayHeaderHeight);
            float controlHeight = Sz(OverlayRowHeight);
            // Centres the close button vertically in the title strip. For example, a 30-pixel
            // strip with a 22-pixel control gives a 4-pixel offset, plus the strip's 2-pixel
            // shift.
            Rect closeRect = new Rect(titleStrip.xMax - closeWidth, titleStrip.y + 2f + (titleStrip.height - controlHeight) * 0.5f, closeWidth, controlHeight);
            if (GUI.Button(closeRect, "X", flatButtonStyle ?? GUI.skin.button)) { ShowUI = false; UpdateCursorState(); }

            GUILayout.BeginHorizontal();
            DrawNavTab(Tr("Lobby Watch"), 0);
            GUILayout.Space(4f);
            DrawNavTab(Tr("Color & Settings"), 1);
            GUILayout.EndHorizontal();
            GUILayout.Space(6f);
            // Page 0 is the lobby view and page 1 the settings. Any other value draws no page
            // body.
            if (currentPage == 0) DrawLobbyPage(); else if (currentPage == 1) DrawSettingsPage();

            // F2 is shown when the toggle-key setting is not bound.
            KeyCode currentKey = ConfigToggleKey != null ? ConfigToggleKey.Value : KeyCode.F2;
            Rect versionStrip = GUILayoutUtility.GetRect(1f, Sz(16f), GUILayout.ExpandWidth(true));
            GUI.Label(new Rect(versionStrip.x, versionStrip.y + Sz(6f), versionStrip.width, versionStrip.height), Tr("v{0}  ·  {1} to hide", PluginVersion, currentKey), menuVersionStyle ?? GUI.skin.label);

            // Called last, so the buttons above get their clicks first and the rest of the window
            // area becomes the drag handle.
            GUI.DragWindow();
        }

        private static ConfigEntry<Color> PickerEntry(int target)
        {
            // Maps picker targets 0–7 to colour settings. Any other value, including negative
            // ones, selects the overlay accent colour.
            switch (target)
            {
                case 0: return ConfigBgColor;
                case 1: return ConfigBubbleColor;
                case 2: return ConfigBannerBgColor;
                case 3: return ConfigBannerTitleColor;
                case 4: return ConfigBannerDetailColor;
                case 5: return ConfigBannerAccentColor;
                case 6: return ConfigOverlayBgColor;
                case 7: return ConfigOverlayTextColor;
                default: return ConfigOverlayAccentColor;
            }
        }

        private Color GetSelectedPickerColor()
        {
            var entry = PickerEntry(pickerTarget);
            // White is returned when the chosen setting is not bound.
            return entry != null ? entry.Value : Color.white;
        }

        private void SyncPickerFromSelectedColor()
        {
            Color color = GetSelectedPickerColor();
            // Loads the stored colour into the hue, saturation and brightness controls and the hex
            // field. The saturation and brightness texture is then rebuilt to match the new hue.
            Color.RGBToHSV(color, out pickerHue, out pickerSaturation, out pickerBrightness);
            pickerHex = FormatPickerHex(color);
            pickerStateInitialized = true;
            UpdateSaturationBrightnessTexture();
        }
    }
}
