/*
 * Keeps the plugin's record of lobby players, in Players keyed by actor number, in line with
 * Photon, and acts on it. PollPhotonLobbyPlayers and GetOrCreatePlayerData create or refresh
 * entries. Each poll sample also runs the teleport check and a fall-damage check that spans
 * several samples. FlagPlayer turns a detection into score, an Offense, a log line and banner
 * text, then calls TryAutoKick, which may call ExecuteKick when this client is host.
 * OnPlayerLeftRoom and CleanupDisconnectedPlayers drop an actor from Players and from the shield,
 * detector and mod-state stores. DrawAllGUI shows the banner while latestWarningUntil is in the
 * future, then the panel windows.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;
using UnityEngine.SceneManagement;
using HarmonyLib;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;

namespace BadScoutWatcher;

public partial class BadScoutWatcherPlugin : BaseUnityPlugin, IInRoomCallbacks
{
    /// <summary>
    /// The leave is logged first, with the Photon player passed directly. A null otherPlayer still
    /// reaches LobbyLogger.PlayerLeft but skips every removal below.
    /// </summary>
    public void OnPlayerLeftRoom(Photon.Realtime.Player otherPlayer)
    {
        LobbyLogger.PlayerLeft(otherPlayer);
        if (otherPlayer != null && Players.ContainsKey(otherPlayer.ActorNumber))
        {
            Players.Remove(otherPlayer.ActorNumber);
        }

        // Drop per-actor rate buckets on leave, same lifecycle as offense tracking.
        // Without this, stale entries would survive into the next lobby.
        if (otherPlayer != null) AntiCheatRpcShieldPatch.ForgetActor(otherPlayer.ActorNumber);

        // Extra detector state (spawn windows, paths, latches) is per-actor like
        // everything above; Forget keeps a rejoining player with a recycled
        // actor number from inheriting stale position history.
        if (otherPlayer != null) BadScoutWatcher.Detectors.ExtraDetectorEngine.Forget(otherPlayer.ActorNumber);
        // These are the same per-actor stores that CleanupDisconnectedPlayers clears for players
        // that drop out of PlayerList without this callback running.
        if (otherPlayer != null) ForgetModState(otherPlayer.ActorNumber);
    }

    /// <summary>
    /// These three callbacks are empty; they are here because the class implements
    /// IInRoomCallbacks.
    /// </summary>
    public void OnRoomPropertiesUpdate(ExitGames.Client.Photon.Hashtable propertiesThatChanged) { }

    public void OnPlayerPropertiesUpdate(Photon.Realtime.Player targetPlayer, ExitGames.Client.Photon.Hashtable changedProps) { }

    public void OnMasterClientSwitched(Photon.Realtime.Player newMasterClient) { }

    /// <summary>
    /// Binds the entry that FreezeCameraNow reads; its default is true.
    /// </summary>
    private void BindMenuInputConfig()
    {
        ConfigFreezeCameraInMenu = Config.Bind(
            "General",
            "FreezeCameraWhileMenuOpen",
            true,
            "While the BadScoutWatcher menu is open the mouse moves the cursor only: the game camera stays where it is.");
    }

    // The single decision point for "the menu owns the mouse right now".
    internal static bool FreezeCameraNow
    {
        // While the entry is still null the camera is frozen, matching the default of true. The
        // result is always false while the menu is closed, whatever the setting.
        get => ShowUI && (ConfigFreezeCameraInMenu == null || ConfigFreezeCameraInMenu.Value);
    }
    /// <summary>
    /// Returns false while offline or before a master client is known. When NetPlayer is set it is
    /// compared with the master client directly. Otherwise the actor number is compared, which
    /// covers entries that FlagPlayer created before any poll filled NetPlayer.
    /// </summary>
    public static bool IsPlayerHost(PlayerData player)
    {
        if (!PhotonNetwork.IsConnected || PhotonNetwork.MasterClient == null)
        {
            return false;
        }

        if (player.NetPlayer != null)
        {
            return player.NetPlayer.Equals(PhotonNetwork.MasterClient);
        }

        return player.ActorNumber == PhotonNetwork.MasterClient.ActorNumber;
    }

    /// <summary>
    /// Copies PlayerData.IsMuted onto the game character's isMuted flag, so one call can mute or
    /// unmute. The character comes from PlayerComponent, or else from PlayerHandler with any
    /// exception swallowed. Nothing happens if no character is found, if it is the local character,
    /// or if the data is missing.
    /// </summary>
    public static void ApplyVoiceMuteState(PlayerData player)
    {
        if (player == null)
        {
            return;
        }

        Character characterToMute = ResolvePlayerCharacter(player.PlayerComponent);

        if (characterToMute == null && player.NetPlayer != null)
        {
            try
            {
                characterToMute = PlayerHandler.GetPlayerCharacter(player.NetPlayer);
            }
            catch
            {
            }
        }

        if (characterToMute == null)
        {
            return;
        }

        if (characterToMute.IsLocal)
        {
            return;
        }

        PhotonView photonView = characterToMute.photonView;
        // The character's view must be owned by this same actor. A PlayerComponent that resolves
        // to someone else's character is left alone, so the wrong player is never muted.
        if (photonView == null || photonView.Owner == null || photonView.Owner.ActorNumber != player.ActorNumber)
        {
            return;
        }

        CharacterData data = characterToMute.data;
        if (data == null)
        {
            return;
        }

        // The flag is written only when it differs, so repeated calls on an already matching
        // character change nothing.
        if (data.isMuted != player.IsMuted)
        {
            data.isMuted = player.IsMuted;
        }
    }

    /// <summary>
    /// Two jobs share this tick. About once a second it runs the cheat-mod kick pass. It then
    /// reapplies the mute to each muted player whose last refresh is at least POLL_INTERVAL old.
    /// Unmuted players are skipped here.
    /// </summary>
    private static void RefreshMutedPlayers()
    {
        float now = Time.time;

        // Re-check known cheat-mod users roughly once per second, so a user
        // waiting in the lobby is caught before or at match start.
        if (now >= nextCheatModKickCheck)
        {
            // The next check time is moved forward before the call, so a pass that throws still
            // waits a full second before it is tried again.
            nextCheatModKickCheck = now + 1f;
            // Exceptions are swallowed so that a failing kick pass cannot stop the mute refresh
            // below.
            try { KickCheatModUsers(); } catch { }
        }

        foreach (PlayerData data in Players.Values)
        {
            if (data == null || !data.IsMuted)
            {
                continue;
            }

            if (now - data.LastMuteRefreshTime < POLL_INTERVAL)
            {
                continue;
            }

            data.LastMuteRefreshTime = now;
            // LastMuteRefreshTime is stamped before the call, so a player whose character cannot
            // be found is retried only after another interval.
            ApplyVoiceMuteState(data);
        }
    }

    [PunRPC]
    public void RPC_KickPlayerCommand()
    {
        // The command is obeyed only while this client is not host and only when the sender's
        // actor number equals the current master client's. A command from any other sender, or one
        // received while hosting, is ignored.
        if (!PhotonNetwork.IsMasterClient && PhotonNetwork.MasterClient != null && CurrentRpcSenderActorNumber == PhotonNetwork.MasterClient.ActorNumber)
        {
            UnityEngine.Debug.LogWarning("[BadScoutWatcher] Received kick command from host. Leaving room...");
            if (PhotonNetwork.InRoom)
            {
                PhotonNetwork.LeaveRoom();
            }
        }
    }

    /// <summary>
    /// Host-only. A non-host attempt is logged and recorded. A missing, local or master-client
    /// target is only logged to the Unity console. When ban is true, PlayerHandler.Kick runs first;
    /// both kinds then ask Photon to close the target's connection.
    /// </summary>
    public static void ExecuteKick(PlayerData player, bool ban)
    {
        string action = ban ? "BAN" : "KICK";
        if (player == null)
        {
            return;
        }

        if (!PhotonNetwork.IsMasterClient)
        {
            UnityEngine.Debug.LogWarning("[BadScoutWatcher] Kick action failed: you are not the room host.");
            // This failure goes to the lobby log so that an auto-kick tried by a non-host is still
            // visible there.
            LobbyLogger.Record(action, $"FAILED for {player.PlayerName} (actor {player.ActorNumber}): you are not the room host");
            return;
        }

        if (player.NetPlayer == null || player.NetPlayer.IsLocal || player.NetPlayer.IsMasterClient)
        {
            UnityEngine.Debug.LogWarning($"[BadScoutWatcher] Kick action failed: no kickable room player for actor {player.ActorNumber}.");
            return;
        }

        try
        {
            if (ban)
                PlayerHandler.Kick(player.ActorNumber);

            // closeRequested reports only whether Photon accepted the request. It is logged and
            // recorded whether it is true or false.
            bool closeRequested = PhotonNetwork.CloseConnection(player.NetPlayer);
            UnityEngine.Debug.Log($"[BadScoutWatcher] {action} requested for {player.PlayerName} (actor {player.ActorNumber}); Photon close accepted: {closeRequested}.");
            LobbyLogger.Record(action, $"{player.PlayerName} (actor {player.ActorNumber}) | threat {player.ThreatScore}% | Photon close accepted: {closeRequested}");
            // The Players entry is removed even when Photon rejected the close. The shield,
            // detector and mod-state stores are cleared later, when OnPlayerLeftRoom runs for the
            // actor.
            Players.Remove(player.ActorNumber);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError($"[BadScoutWatcher] Host kick failed: {e}");
        }
    }

    /// <summary>
    /// Central scoring path for every detector. An unknown actor gets a new entry. A trusted player
    /// is logged but never scored. Everyone else gains clamped threat, a new newest-first Offense,
    /// a banner and a log record, and then gets an auto-kick check. Set proof to true to also
    /// record a proof time.
    /// </summary>
    public static void FlagPlayer(
        int actorNum,
        string name,
        string id,
        string detector,
        string severity,
        string desc,
        int scoreAdd,
        bool proof = false)
    {
        // displayName keeps any markup for the banner, where RichClip keeps colour tags balanced.
        // Log lines and the stored Offense use the stripped versions.
        string displayName = string.IsNullOrEmpty(name) ? "Unknown Scout" : name;
        string rawDescription = desc ?? string.Empty;
        string cleanDisplayName = CleanName(displayName);
        string cleanDescription = StripMarkup(rawDescription);

        // An entry made here has no NetPlayer, so TryAutoKick returns false for it until a poll
        // fills that field in.
        if (!Players.TryGetValue(actorNum, out PlayerData data) || data == null)
        {
            data = new PlayerData
            {
                PlayerName = displayName,
                PlayerId = id,
                ActorNumber = actorNum,
                LastDecayTime = Time.time
            };
            Players[actorNum] = data;
        }

        if (data.IsTrusted)
        {
            // Trusted detections are logged at most once every 5 seconds per player, so a detector
            // firing every frame cannot flood the log.
            if (Time.time - data.LastTrustedSuppressionLogTime >= 5f)
            {
                data.LastTrustedSuppressionLogTime = Time.time;
                Instance?.Logger.LogInfo($"Detection observed for {cleanDisplayName} ({detector}), but suspicion scoring is suppressed because this player is trusted.");
                LobbyLogger.Record("TRUSTED", $"{cleanDisplayName} (actor {actorNum}) | {detector} observed, score suppressed (trusted) | {cleanDescription}");
            }
            return;
        }

        // Example: 90 plus 25 gives 100, not 115, and a negative scoreAdd of -30 on a score of 20
        // gives 0.
        data.ThreatScore = Mathf.Clamp(data.ThreatScore + scoreAdd, 0, 100);

        string compactCause = RichClip(GetCompactWarningCause(detector, rawDescription), 70);
        // The '\n' is where DrawWarningBanner splits title from detail. The name is clipped to 40
        // visible characters and the cause to 70.
        latestWarning = $"{RichClip(displayName, 40)} · {detector}\n{compactCause}  (+{scoreAdd} · {data.ThreatScore}%)";
        latestWarningUntil = Time.time + 6f;
        // LastDecayTime restarts at every scored flag.
        data.LastDecayTime = Time.time;
        data.Offenses.Insert(0, new Offense
        {
            Detector   = detector,
            Severity   = severity,
            Description = cleanDescription,
            Timestamp   = DateTime.Now.ToString("HH:mm:ss"),
            Points      = scoreAdd
        });

        // Offenses are inserted at the front and trimmed by one per call, so the 25 newest are
        // kept and the oldest is dropped.
        if (data.Offenses.Count > 25)
        {
            data.Offenses.RemoveAt(data.Offenses.Count - 1);
        }

        Instance?.Logger.LogWarning($"FLAG: {cleanDisplayName} | +{scoreAdd}% Threat | Reason: {cleanDescription}");
        LobbyLogger.Record("FLAG", $"{cleanDisplayName} (actor {actorNum}) | {detector} | {severity} | +{scoreAdd} -> threat {data.ThreatScore}% | {cleanDescription}{FlagContext(actorNum)}");
        // The proof time is added before TryAutoKick, so this flag already counts toward the proof
        // triggers.
        if (proof) data.ProofTimes.Add(Time.time);
        TryAutoKick(data);
    }

    /// <summary>
    /// Returns true only when a kick was issued. It needs the auto-kick setting on, this client
    /// hosting, and a target that is untrusted, has a NetPlayer and is neither local nor master
    /// client. A known cheat-mod user is kicked before offenses or lag are looked at. Otherwise the
    /// first trigger that matches in the ladder below decides, and it is named in the banner and
    /// the log.
    /// </summary>
    internal static bool TryAutoKick(PlayerData player)
    {
        if (ConfigAutoKick == null || !ConfigAutoKick.Value
            || !PhotonNetwork.IsMasterClient) return false;
        if (!(!player.IsTrusted && player.NetPlayer != null
            && !player.NetPlayer.IsLocal && !player.NetPlayer.IsMasterClient)) return false;

        // Known cheat-mod users are kicked on presence alone.
        if (CheatModUsers.TryGetValue(player.ActorNumber, out var cheatMod)
            && (ConfigAutoKickCheatMods == null || ConfigAutoKickCheatMods.Value))
        {
            // The actor is removed from CheatModUsers before the kick, so the once-a-second pass
            // does not try this player again.
            CheatModUsers.Remove(player.ActorNumber);
            ShowNoticeBanner($"Auto-kicked {player.PlayerName}: {cheatMod}");
            LobbyLogger.Record("AUTOKICK", $"{player.PlayerName} (actor {player.ActorNumber}) | uses a known cheat mod ({cheatMod})");
            ExecuteKick(player, AutoActionBans(ConfigAutoKickAction));
            return true;
        }

        // The offense-based triggers are not checked while IsLagging reports true, so a lag spike
        // cannot turn into a kick. Presence-based kicks above are not held back by it.
        if (player.Offenses.Count == 0 || IsLagging()) return false;

        // Only fresh proof counts: proof made over 5 minutes ago no longer triggers
        float now = Time.time;
        // Pruning changes ProofTimes itself. A proof older than 300 seconds is gone for every
        // later check, not just this one.
        player.ProofTimes.RemoveAll(t => now - t > 300f);

        HashSet<string> distinctDetectors = new();
        int fastItemFlags = 0;
        bool forcedWin = false;
        bool directCheatCommand = false;
        // Only the stored Offenses count, and FlagPlayer keeps at most 25, so older flags no
        // longer add to these tallies.
        foreach (var offense in player.Offenses)
        {
            if (offense.Severity == "High risk"
                && IsNetworkCheatDetector(offense.Detector)) directCheatCommand = true;
            distinctDetectors.Add(offense.Detector);
            if (offense.Detector == "Item Flood") fastItemFlags++;
            if (offense.Detector == BadScoutWatcher.Detectors.DetectorIds.DisplayName("ForceWin")) forcedWin = true;
        }

        // While the entry is null the threshold is 100, the highest score FlagPlayer allows.
        int threshold = ConfigAutoKickThreat != null ? ConfigAutoKickThreat.Value : 100;
        string trigger = null;
        // Worked case: with the threshold at 100, one fresh proof and a threat of 60 kicks a
        // player. Two Item Flood flags kick one at any score. A score of 100 from three flags by
        // two detectors also kicks.
        if (forcedWin)
            trigger = "forced the run to end (deletes everyone's save)";
        else if (player.ProofTimes.Count >= 2)
            trigger = "repeated proof-level violations";
        else if (directCheatCommand && player.ThreatScore >= threshold)
            trigger = $"threat {player.ThreatScore}% from a direct cheat command (spawn request, warp, kick or host-only command)";
        else if (fastItemFlags >= 2)
            trigger = "repeated item flooding";
        else if (player.ProofTimes.Count == 1 && player.ThreatScore >= 60)
            trigger = "a proof-level violation plus other flags";
        else if (player.ThreatScore >= threshold && distinctDetectors.Count >= 2 && player.Offenses.Count >= 3)
            trigger = $"threat {player.ThreatScore}% from {player.Offenses.Count} flags by {distinctDetectors.Count} different checks";
        if (trigger == null) return false;

        ShowNoticeBanner($"Auto-kicked {player.PlayerName}: {trigger}");
        LobbyLogger.Record("AUTOKICK", $"{player.PlayerName} (actor {player.ActorNumber}) | {trigger}");
        // ExecuteKick repeats its own host and target checks before acting.
        ExecuteKick(player, AutoActionBans(ConfigAutoKickAction));
        return true;
    }

    /// <summary>
    /// Offenses store display names, not ids, so each listed id is mapped through
    /// DetectorIds.DisplayName and compared.
    /// </summary>
    private static bool IsNetworkCheatDetector(string displayName)
    {
        foreach (string id in new[] { "SpawnRequest", "SelfWarp", "Puppeteer",
                                      "HostKick", "HostTimer", "HostOnlySpawn" })
            if (BadScoutWatcher.Detectors.DetectorIds.DisplayName(id) == displayName) return true;
        return false;
    }

    // Runs the auto-kick check for every lobby member recorded as a known
    // cheat-mod user. Only the host acts.
    internal static void KickCheatModUsers()
    {
        // The keys are copied first because TryAutoKick removes entries from CheatModUsers during
        // the loop. Actors not yet in Players stay listed and are retried on the next pass.
        if (CheatModUsers.Count == 0 || !PhotonNetwork.IsMasterClient) return;
        foreach (int actor in new List<int>(CheatModUsers.Keys))
        {
            if (Players.TryGetValue(actor, out var player)
                && player != null)
                TryAutoKick(player);
        }
    }

    /// <summary>
    /// Replaces whatever banner is showing and keeps it for 6 seconds. Without a newline,
    /// DrawWarningBanner splits at the first ": ". For example, "Auto-kicked Bob: repeated item
    /// flooding" shows "Auto-kicked Bob" as the title and the rest as detail.
    /// </summary>
    public static void ShowNoticeBanner(string message)
    {
        latestWarning = message;
        latestWarningUntil = Time.time + 6f;
    }

    /// <summary>
    /// Only Item Flood texts are shortened. Example: "12 item spawns in 500 ms" becomes "12
    /// spawns/500ms". Other detectors' descriptions pass through unchanged.
    /// </summary>
    private static string GetCompactWarningCause(string detector, string description)
    {
        switch (detector)
        {
            case "Item Flood":
                return description
                    .Replace(" item spawns in 500 ms", " spawns/500ms")
                    .Replace(" inventory additions in 500 ms", " inventory adds/500ms")
                    .Replace(" item drops in 500 ms", " drops/500ms");
            default:
                return description;
        }
    }

    public static void LogMonitoringStarted(string playerName, int actorNum)
    {
        Instance?.Logger.LogInfo($"Monitoring {playerName} (actor {actorNum}) from CharacterSyncer packets.");
        LobbyNote("MONITOR", $"{playerName} (actor {actorNum}) | movement monitoring started");
    }

    public static void LogMovementDetectorFailure(Exception exception)
    {
        if (Instance != null)
            Instance.Logger.LogError($"Movement sync detector failed: {exception}");
    }

    /// <summary>
    /// Tries, in order: the component itself, a field named "character" read by reflection, a
    /// Character on the same object, and then one on a parent. AccessTools.Field gives null when
    /// the field does not exist, and the ?. then skips the read.
    /// </summary>
    private static Character ResolvePlayerCharacter(UnityEngine.Component component)
    {
        if (component == null)
        {
            return null;
        }

        if (component is Character character)
        {
            return character;
        }

        FieldInfo characterField = AccessTools.Field(component.GetType(), "character");
        object fieldValue = characterField?.GetValue(component);
        if (fieldValue is Character fieldValueCharacter)
        {
            return fieldValueCharacter;
        }

        return component.GetComponent<Character>() ?? component.GetComponentInParent<Character>();
    }

    /// <summary>
    /// Brings Players in line with PhotonNetwork.PlayerList and samples each player's position at
    /// least 0.5 s apart. Teleport checks the distance between samples. Landing follows one fall
    /// across several samples: it starts on takeoff, measures the height at touchdown, then waits
    /// 1.5 s for any injury before flagging.
    /// </summary>
    private static void PollPhotonLobbyPlayers()
    {
        if (!PhotonNetwork.IsConnected) return;
        Photon.Realtime.Player[] photonPlayers = PhotonNetwork.PlayerList;
        if (photonPlayers == null) return;

        float currentTime = Time.time;
        foreach (Photon.Realtime.Player netPlayer in photonPlayers)
        {
            if (netPlayer == null) continue;
            // A local player with no assigned actor number (0 or below) is skipped, so no entry is
            // made under a placeholder key.
            if (netPlayer.IsLocal && netPlayer.ActorNumber <= 0) continue;

            int     actorNum      = netPlayer.ActorNumber;
            string  netName       = netPlayer.NickName;
            string  netIdStr      = netPlayer.UserId;
            string  displayName = !string.IsNullOrEmpty(netName)
                ? netName
                : $"Scout #{actorNum}";
            string  playerId      = !string.IsNullOrEmpty(netIdStr)
                ? netIdStr
                : "0";

            if (!Players.TryGetValue(actorNum, out PlayerData data) || data == null)
            {
                data = new PlayerData
                {
                    PlayerName      = displayName,
                    PlayerId        = playerId,
                    ActorNumber     = actorNum,
                    NetPlayer       = netPlayer,
                    LastDecayTime   = currentTime,
                    LastCheckTime   = currentTime
                };
                Players[actorNum] = data;
            }
            else
            {
                // An empty nickname keeps the name already stored. The id is always overwritten,
                // with "0" standing in for an empty one.
                if (!string.IsNullOrEmpty(netName)) data.PlayerName = netName;
                data.PlayerId  = playerId;
                data.NetPlayer = netPlayer;
            }

            if (data.PlayerComponent != null)
            {
                Transform pTransform  = data.PlayerComponent.transform;
                Vector3   currentPos  = pTransform.position;
                float     timeDelta   = currentTime - data.LastCheckTime;

                // LastPosition and LastCheckTime are updated only inside this block, so timeDelta
                // always spans back to the previous accepted sample.
                if (timeDelta >= 0.5f)
                {
                    float distanceMoved = Vector3.Distance(currentPos, data.LastPosition);

                    // Example: 60 m in 0.8 s is flagged. The same 60 m over 2.5 s is not, because
                    // gaps of 2 s or more are not judged. Recent warps are excused.
                    if (distanceMoved > 50f && timeDelta < 2.0f && !IsRecentlyWarped(data.PlayerComponent))
                    {
                        FlagOriginal(
                            "Teleport",
                            actorNum,
                            data.PlayerName,
                            data.PlayerId,
                            "Teleport",
                            "Low risk",
                            $"Moved {distanceMoved:F1} m in {timeDelta:F1} s"
                        );
                    }

                    bool grounded;
                    // When the grounded state cannot be read the player counts as grounded, so no
                    // fall tracking starts on unreadable data.
                    grounded = TryGetPeakGrounded(data.PlayerComponent, out bool peakGroundedValue)
                        ? peakGroundedValue : true;
                    bool injuryReadable = TryGetPeakInjury(data.PlayerComponent, out float currentInjury);
                    float currentY = currentPos.y;

                    if (!grounded)
                    {
                        // Track the highest vertical position reached since the character left the ground.
                        // Landing compares this peak with ground level, not with the current hop location.
                        if (!data.IsAirborneForLanding)
                        {
                            // Takeoff resets every landing field. The injury baseline, the injury
                            // event count and the exemption are captured now, and later samples
                            // compare against them.
                            data.IsAirborneForLanding = true;
                            data.LandingPeakY = currentY;
                            data.LandingGroundY = float.NaN;
                            data.HasLandingGroundSample = false;
                            data.LandingStartedAt = currentTime;
                            data.LandingAirborneDuration = 0f;
                            data.LandingCandidateHeight = 0f;
                            // When injury cannot be read at takeoff the baseline is 0.
                            data.InjuryBeforeLanding = injuryReadable ? currentInjury : 0f;
                            data.LandingMaxInjury = data.InjuryBeforeLanding;
                            data.LandingDamageObserved = false;
                            data.InjuryEventsAtLandingStart = data.InjuryEventCount;
                            data.LandingExempt = IsLandingExempt(data.PlayerComponent);
                            data.LandingCheckPending = false;
                        }
                        else if (currentY > data.LandingPeakY)
                        {
                            data.LandingPeakY = currentY;
                        }

                        if (data.LandingStartedAt >= 0f)
                            data.LandingAirborneDuration = currentTime - data.LandingStartedAt;

                        if (injuryReadable)
                        {
                            data.LandingMaxInjury = Mathf.Max(data.LandingMaxInjury, currentInjury);
                            // An injury more than 0.001 above the takeoff baseline counts as
                            // damage taken during the fall. So does a rise in InjuryEventCount.
                            if (currentInjury > data.InjuryBeforeLanding + 0.001f)
                            {
                                data.LandingDamageObserved = true;
                                data.AirborneInjuryObserved = true;
                            }
                        }
                        if (data.InjuryEventCount > data.InjuryEventsAtLandingStart)
                            data.LandingDamageObserved = true;
                    }
                    else
                    {
                        // Use the last grounded Y captured in airborne frames as ground-contact level.
                        // Subtract it from the airborne peak, not from an unrelated post-landing position.
                        if (data.IsAirborneForLanding)
                        {
                            // Prefer the last grounded position captured during airborne frames.
                            // Only fall back to the landing frame when no grounded sample was available.
                            float safeLandingHeight = data.HasLandingGroundSample && !float.IsNaN(data.LandingGroundY)
                                ? data.LandingGroundY
                                : currentY;

                            // If LandingPeakY holds negative infinity the landing Y is used as the
                            // peak, which gives a height of 0.
                            float landingPeak = float.IsNegativeInfinity(data.LandingPeakY)
                                ? currentY
                                : data.LandingPeakY;

                            // Example: peak 24.0 and ground 10.5 give a fall of 13.5 m. Landing
                            // above the recorded peak gives 0 instead of a negative height.
                            float heightDifference = Mathf.Max(0f, landingPeak - safeLandingHeight);
                            float airborneDuration = data.LandingStartedAt >= 0f
                                ? currentTime - data.LandingStartedAt
                                : data.LandingAirborneDuration;

                            // Fall tracking is cleared before the decision, so the next takeoff
                            // starts fresh whether or not a check begins.
                            data.IsAirborneForLanding = false;
                            data.LandingStartedAt = -1f;
                            data.HasLandingGroundSample = false;

                            if (injuryReadable && currentInjury > data.InjuryBeforeLanding + 0.001f)
                            {
                                data.LandingDamageObserved = true;
                                data.AirborneInjuryObserved = true;
                            }
                            if (data.InjuryEventCount > data.InjuryEventsAtLandingStart)
                                data.LandingDamageObserved = true;

                            // An exempt fall never starts a check, however high it was.
                            bool meetsFallEvidence = heightDifference >= SafeLandingMinFallHeightMeters && !data.LandingExempt;

                            // Only start a landing check when the fall reached a significant height
                            // above the ground and injury can be read. This keeps terrain micro-bumps,
                            // uneven surfaces, and server position corrections from being misread as
                            // safe-landing-damage evasion attempts.
                            if (meetsFallEvidence && injuryReadable)
                            {
                                // The candidate values are stored for the flag message, which is
                                // written up to 1.5 s later.
                                data.LandingAt = currentTime;
                                data.LandingCheckPending = true;
                                data.LandingCandidateHeight = heightDifference;
                                data.LandingCandidatePeakY = landingPeak;
                                data.LandingCandidateLandingY = safeLandingHeight;
                                data.LandingAirborneDuration = airborneDuration;
                                data.LandingMaxInjury = Mathf.Max(data.LandingMaxInjury, currentInjury);
                                Instance?.Logger.LogInfo($"Landing check started for actor {actorNum}: fall {heightDifference:F1}m; waiting 1.5s to confirm no injury.");
                            }
                        }
                    }

                    // Runs on every later sample, including the landing sample itself. There
                    // currentTime equals LandingAt, so the check is never settled on the sample
                    // that started it. While injury is unreadable the check stays pending.
                    if (data.LandingCheckPending && injuryReadable)
                    {
                        data.LandingMaxInjury = Mathf.Max(data.LandingMaxInjury, currentInjury);
                        if (currentInjury > data.InjuryBeforeLanding + 0.001f || data.InjuryEventCount > data.InjuryEventsAtLandingStart)
                        {
                            data.LandingDamageObserved = true;
                            data.AirborneInjuryObserved = true;
                        }

                        // Example: landing at 100.0 s, the check settles on the first sample at or
                        // after 101.5 s. It flags only with no damage seen, no injury peak above
                        // the baseline, and at least 5 s since this player's last landing flag.
                        if (currentTime - data.LandingAt >= 1.5f)
                        {
                            if (!data.LandingDamageObserved
                                && data.LandingMaxInjury <= data.InjuryBeforeLanding + 0.001f
                                && currentTime - data.LastLandingFlagTime >= 5f)
                            {
                                data.LastLandingFlagTime = currentTime;
                                FlagOriginal(
                                    "Landing",
                                    actorNum,
                                    data.PlayerName,
                                    data.PlayerId,
                                    "Landing / Height Damageable Fall",
                                    "Low risk",
                                    $"Fell {data.LandingCandidateHeight:F1} m in {data.LandingAirborneDuration:F1} s, no injury; {data.LandingCandidatePeakY:F1} m");
                            }
                            // The pending check is cleared once settled, whether or not it
                            // flagged.
                            data.LandingCheckPending = false;
                        }
                    }

                    // Stored only on accepted samples, so the next teleport distance is measured
                    // from this point.
                    data.LastPosition    = currentPos;
                    data.LastCheckTime   = currentTime;
                }
            }
        }
    }

    /// <summary>
    /// A linear scan of PlayerList. Returns null when the actor is absent or the list is null.
    /// </summary>
    private static Photon.Realtime.Player GetNetPlayerByActor(int actorNum)
    {
        Photon.Realtime.Player[] photonPlayers = PhotonNetwork.PlayerList;
        if (photonPlayers == null) return null;
        foreach (var p in photonPlayers)
            if (p != null && p.ActorNumber == actorNum) return p;
        return null;
    }

    /// <summary>
    /// owner must not be null; its ActorNumber is read straight away. Field rules match the poll: a
    /// fallback name of "Scout #n", an id of "0" when empty, and an empty nickname never overwrites
    /// a stored name.
    /// </summary>
    private static PlayerData GetOrCreatePlayerData(Photon.Realtime.Player owner)
    {
        int actorNum = owner.ActorNumber;
        if (!Players.TryGetValue(actorNum, out PlayerData data) || data == null)
        {
            data = new PlayerData
            {
                PlayerName    = string.IsNullOrEmpty(owner.NickName) ? $"Scout #{actorNum}" : owner.NickName,
                PlayerId      = string.IsNullOrEmpty(owner.UserId)   ? "0" : owner.UserId,
                ActorNumber   = actorNum,
                NetPlayer     = owner,
                LastDecayTime = Time.time,
                LastCheckTime = Time.time
            };
            Players[actorNum] = data;
        }
        else
        {
            if (!string.IsNullOrEmpty(owner.NickName)) data.PlayerName = owner.NickName;
            data.PlayerId  = string.IsNullOrEmpty(owner.UserId) ? "0" : owner.UserId;
            data.NetPlayer = owner;
        }
        return data;
    }

    /// <summary>
    /// Returns an existing entry first. Otherwise it creates one only for an actor present in
    /// PlayerList, and returns null without creating anything for an unknown actor.
    /// </summary>
    private static PlayerData GetPlayerDataByActor(int actorNum)
    {
        if (Players.TryGetValue(actorNum, out PlayerData data) && data != null)
            return data;

        Photon.Realtime.Player[] photonPlayers = PhotonNetwork.PlayerList;
        if (photonPlayers == null) return null;
        foreach (Photon.Realtime.Player p in photonPlayers)
            if (p != null && p.ActorNumber == actorNum) return GetOrCreatePlayerData(p);
        return null;
    }

    /// <summary>
    /// Entries with a NetPlayer are removed when Photon marks it inactive or it has left
    /// PlayerList. Entries with neither a NetPlayer nor a PlayerComponent are also removed. This
    /// covers records FlagPlayer created for actors the poll never matched. Keys are gathered first
    /// because the dictionary cannot change while it is being enumerated.
    /// </summary>
    private static void CleanupDisconnectedPlayers()
    {
        if (!PhotonNetwork.IsConnected)
        {
            return;
        }

        List<int> toRemove = new List<int>();
        foreach (var kvp in Players)
        {
            PlayerData data = kvp.Value;
            if (data.NetPlayer != null && (data.NetPlayer.IsInactive || !Array.Exists(PhotonNetwork.PlayerList, np => np.ActorNumber == data.ActorNumber)))
            {
                toRemove.Add(kvp.Key);
            }
            else if (data.PlayerComponent == null && data.NetPlayer == null)
            {
                toRemove.Add(kvp.Key);
            }
        }

        foreach (int key in toRemove)
        {
            Players.Remove(key);
            AntiCheatRpcShieldPatch.ForgetActor(key);
            BadScoutWatcher.Detectors.ExtraDetectorEngine.Forget(key);
            ForgetModState(key);
        }
    }

    /// <summary>
    /// The cursor is freed while the panel is open and locked and hidden while it is closed.
    /// </summary>
    private static void UpdateCursorState()
    {
        if (ShowUI)
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible   = true;
        }
        else
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible   = false;
        }
    }

    /// <summary>
    /// Styles are built once and reused. Text goes through StreamerText first, so names are hidden
    /// in streamer mode. The layout works in logical units and is scaled by BannerSize about the
    /// banner's top-left corner. Example: a 1920-wide screen at scale 1.5 allows 1253 units, which
    /// is capped to 340 and drawn 510 px wide.
    /// </summary>
    private void DrawWarningBanner()
    {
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

            warningDetailStyle = new GUIStyle(warningStyle)
            {
                fontSize = 14,
                fontStyle = FontStyle.Bold,
                richText = true
            };
            warningDetailStyle.normal.textColor = Color.white;
            warningDetailStyle.onNormal.textColor = Color.white;
        }

        string title = StreamerText(latestWarning);
        string detail = string.Empty;
        int newlineIndex = title.IndexOf('\n');
        if (newlineIndex >= 0)
        {
            detail = title.Substring(newlineIndex + 1);
            title = title.Substring(0, newlineIndex);
        }
        else
        {
            // The split needs the separator after the first character (index above 0), so a title
            // that starts with ": " is not split.
            int separator = title.IndexOf(": ", StringComparison.Ordinal);
            if (separator > 0)
            {
                detail = title.Substring(separator + 2);
                title = title.Substring(0, separator);

            }
        }
        float bannerScale = BannerSize;
        float logicalWidth = Mathf.Min((Screen.width - 40f) / bannerScale, 340f);
        // The 5 is the accent bar and the 20 is 10 units of padding on each side. contentLeft
        // below uses the same 5 plus 10.
        float contentWidth = logicalWidth - 5f - 20f;
        float titleHeight = Mathf.Min(warningStyle.CalcHeight(new GUIContent(title), contentWidth), 52f);
        float detailHeight = detail.Length > 0 ? Mathf.Min(warningDetailStyle.CalcHeight(new GUIContent(detail), contentWidth), 54f) : 0f;
        float bannerHeight = 20f + titleHeight + (detailHeight > 0f ? detailHeight + 3f : 0f);
        float secondsLeft = latestWarningUntil - Time.time;
        // The banner fades only in its last 0.4 s. For example, 0.2 s left gives half opacity.
        float fade = Mathf.Clamp01(secondsLeft / 0.4f);
        float backgroundOpacity = ConfigBannerBgOpacity != null ? ConfigBannerBgOpacity.Value : 0.94f;
        float textOpacity = ConfigBannerTextOpacity != null ? ConfigBannerTextOpacity.Value : 1f;
        Color bannerColor = ThemedColor(5, ConfigBannerBgColor != null ? ConfigBannerBgColor.Value : new Color(0.07f, 0.04f, 0.05f, 1f));
        Color accentColor = ConfigBannerAccentColor != null ? ConfigBannerAccentColor.Value : new Color(1f, 0.23f, 0.23f, 1f);
        Color titleColor = ThemedColor(6, ConfigBannerTitleColor != null ? ConfigBannerTitleColor.Value : Color.white);
        Color detailColor = ThemedColor(7, ConfigBannerDetailColor != null ? ConfigBannerDetailColor.Value : new Color(1f, 0.82f, 0.82f, 1f));
        Rect bannerRect = new Rect(20f, 20f, logicalWidth, bannerHeight);
        // The static bannerRect holds the scaled on-screen size; DrawAllGUI resets it to zero on
        // frames with no banner.
        BadScoutWatcherPlugin.bannerRect = new Rect(bannerRect.x, bannerRect.y, bannerRect.width * bannerScale, bannerRect.height * bannerScale);
        Color originalColor = GUI.color;
        Matrix4x4 originalMatrix = GUI.matrix;
        // Translate to the origin, scale, translate back: the banner stays anchored at (20, 20)
        // while its size scales.
        GUI.matrix = originalMatrix
            * Matrix4x4.TRS(new Vector3(bannerRect.x, bannerRect.y, 0f), Quaternion.identity, new Vector3(bannerScale, bannerScale, 1f))
            * Matrix4x4.TRS(new Vector3(-bannerRect.x, -bannerRect.y, 0f), Quaternion.identity, Vector3.one);

        GUI.color = new Color(bannerColor.r, bannerColor.g, bannerColor.b, backgroundOpacity * fade);
        int cornerRadius = Mathf.Clamp(ConfigBannerCornerRadius != null ? ConfigBannerCornerRadius.Value : 0, 0, 20);
        // The radius is clamped to 0–20, then to at most half the shorter side so the corners
        // cannot overlap.
        cornerRadius = Mathf.Min(cornerRadius, Mathf.FloorToInt(Mathf.Min(bannerRect.width, bannerRect.height) / 2f));
        DrawRoundedFill(bannerRect, cornerRadius);
        // The accent bar runs between the rounded corners and is at least 2 units tall. Its
        // opacity never drops below 0.5 times the fade, even with a faint background.
        DrawAccentBar(new Rect(bannerRect.x, bannerRect.y + cornerRadius, 5f, Mathf.Max(2f, bannerRect.height - cornerRadius * 2f)), accentColor, 8, Mathf.Max(0.5f, backgroundOpacity) * fade, true);

        float contentLeft = bannerRect.x + 5f + 10f;
        Rect titleRect = new Rect(contentLeft, bannerRect.y + 10f, contentWidth, titleHeight);
        // A black shadow is drawn first, offset by 1.5 for the title and by 1 for the detail, and
        // the coloured text is drawn over it.
        GUI.color = new Color(0f, 0f, 0f, 0.8f * textOpacity * fade);
        GUI.Label(new Rect(titleRect.x + 1.5f, titleRect.y + 1.5f, titleRect.width, titleRect.height), title, warningStyle);
        GUI.color = new Color(titleColor.r, titleColor.g, titleColor.b, textOpacity * fade);
        GUI.Label(titleRect, title, warningStyle);
        if (detailHeight > 0f)
        {
            Rect detailRect = new Rect(contentLeft, titleRect.yMax + 3f, contentWidth, detailHeight);
            GUI.color = new Color(0f, 0f, 0f, 0.8f * textOpacity * fade);
            GUI.Label(new Rect(detailRect.x + 1f, detailRect.y + 1f, detailRect.width, detailRect.height), detail, warningDetailStyle);
            GUI.color = new Color(detailColor.r, detailColor.g, detailColor.b, textOpacity * fade);
            GUI.Label(detailRect, detail, warningDetailStyle);
        }
        // The colour and matrix are restored so that GUI drawing after the banner is neither
        // tinted nor scaled.
        GUI.color = originalColor;
        GUI.matrix = originalMatrix;
    }

    /// <summary>
    /// Runs the hotkey capture and the overlay-key capture before anything else draws. The banner,
    /// player overlay and launcher are drawn even while the panel is closed; everything after the
    /// ShowUI check needs it open.
    /// </summary>
    private void DrawAllGUI()
    {
        // Release text-field focus when the user clicks elsewhere.
        ReleaseTextFocusOnClickAway();

        // Hotkey capture: next press binds the panel toggle
        if (isListeningForKey && Event.current.isKey && Event.current.keyCode != KeyCode.None)
        {
            // The captured key is consumed with Use even when the entry is null; in that case
            // nothing is saved.
            if (ConfigToggleKey != null) ConfigToggleKey.Value = Event.current.keyCode;
            isListeningForKey = false;
            Event.current.Use();
        }
        CaptureOverlayKey(Event.current);

        // Reset every frame so that it stays zero whenever no banner is drawn.
        bannerRect = Rect.zero;

        // In-game warning banner
        if (Time.time < latestWarningUntil && (ConfigBannerEnabled == null || ConfigBannerEnabled.Value))
        {
            DrawWarningBanner();
        }

        DrawPlayerOverlay();
        DrawLauncherButton();

        if (!ShowUI) return;

        Cursor.lockState = CursorLockMode.None;
        Cursor.visible   = true;

        InitStyles();

        GUI.BringWindowToFront(8888);
        // Size is capped to the screen less 20 px, but the cap never falls below 280 by 260.
        // Example: on a 1000-wide screen a 500-wide window is unchanged. The position is then
        // clamped so the window stays inside the screen.
        windowRect.width = Mathf.Min(windowRect.width, Mathf.Max(280, Screen.width - 20f));
        windowRect.height = Mathf.Min(windowRect.height, Mathf.Max(260, Screen.height - 20f));
        windowRect.x = Mathf.Clamp(windowRect.x, 0, Mathf.Max(0, Screen.width  - windowRect.width));
        windowRect.y = Mathf.Clamp(windowRect.y, 0, Mathf.Max(0, Screen.height - windowRect.height));

        // GUI.Window returns the rect after any drag, and storing it keeps the new position for
        // the next frame.
        windowRect = GUI.Window(8888, windowRect, DrawWindowContent, GUIContent.none, windowStyle ?? GUI.skin.window);
        DrawModPage();
        DrawLanguagePage();
        DrawTabDropdown();
        DrawLogListWindow();
        DrawPickerListWindow();
    }
}
