/*
 * Watches how long players stay off the ground, flags long flights and can send the local
 * character back to its last ground point. It also keeps a file of blocked account ids and mod
 * name fragments and enforces that list in rooms. Each call of UpdateLocalAntiFlingRecovery
 * samples the local character into its PlayerData entry, calls FlagAirborne once a flight passes
 * 10 s and ActivateAntiFlingSnapback after 5 s. UpdateAirborneReport later writes the landed
 * result into the offense that FlagAirborne kept. The collision guard turns off collisions between
 * the local character and flinging players, recording each pair so it can be turned back on.
 * BlacklistTick kicks matching players when hosting and warns once otherwise, and IsEndCutscene
 * reads a cutscene flag by reflection with a short cache.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

using BepInEx;
using BepInEx.Configuration;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

namespace BadScoutWatcher {
public partial class BadScoutWatcherPlugin : BaseUnityPlugin, IInRoomCallbacks {

    /// <summary>
    /// Runs when a flight first reaches the 10 s mark. It bails out when the player teleported in
    /// the last 10 s or seems to be standing on something, restarting the air clock in both cases.
    /// Otherwise it records the capped flight time and height, files an offense, and keeps a handle
    /// to it only if a new Airborne entry appeared at the top of the list.
    /// </summary>
    internal static void FlagAirborne(PlayerData p, int actorNum) {
        SampleAirborneHeight(p, true);
        if (BadScoutWatcher.Detectors.ExtraDetectorEngine.TeleportedRecently(actorNum, 10.0)) {
            RestartAirClock(p);
            LogSkip(actorNum, "Airborne", "they warped / respawned less than 10 s ago: the air time is counted again from now");
            return;
        }
        // Floor height in [0, 1) now, with a peak below 1, counts as standing: now 0.4 and peak
        // 0.8 is grounded, but now 0.4 and peak 1.5 is flagged. A negative floor height is the
        // case the log text calls "no floor found below", and it counts as ground only when the
        // air height is also below 1 m.
        bool physicalGround = p.FloorHeightNow >= 0f && p.FloorHeightNow < 1f && p.FloorHeightPeak < 1f;
        bool airClockGround = p.FloorHeightNow < 0f && CurrentAirborneHeight(p) < 1f;
        if (physicalGround || airClockGround) {
            // Clearing the flag lets the caller try to flag again on a later frame if the player
            // stays off the ground.
            p.AirborneFlagged = false;
            RestartAirClock(p);
            // AirborneReportAt limits these skip messages to one every 10 s per player;
            // FlagAirborne and UpdateAirborneReport also move it forward.
            if (Time.time - p.AirborneReportAt >= 10f) {
                p.AirborneReportAt = Time.time;
                Instance?.Logger.LogInfo(string.Format("[Airborne] {0}: not grounded for {1:F1} s but standing on the floor ({2:F1} m); not flagged.", p.PlayerName, p.AirborneTimer, p.FloorHeightNow));
                LogSkip(actorNum, "Airborne", physicalGround ? string.Format("not grounded for {0:F1} s but standing on the floor ({1:F1} m)", p.AirborneTimer, p.FloorHeightNow) : string.Format("not grounded for {0:F1} s, no floor found below and no climb (0.0 m): ground check glitch", p.AirborneTimer));
            }
            return;
        }
        // Flag time is capped at 10 s, so a timer of 10.3 is stored as 10.
        p.AirborneFlagSeconds = Mathf.Min(p.AirborneTimer, 10f);
        p.AirborneFlagHeight = CurrentAirborneHeight(p);
        // The current top entry is captured first so the code can tell afterwards whether
        // FlagOriginal added a new one. The check relies on new entries appearing at index 0.
        Offense priorTopOffense = p.Offenses.Count > 0 ? p.Offenses[0] : null;
        FlagOriginal("Airborne", actorNum, p.PlayerName, p.PlayerId, "Airborne", "High risk", AirborneText(p, false));
        // Keep a direct handle to the new Airborne offense so the final result lands in the same entry.
        bool newOffense = p.Offenses.Count > 0 && p.Offenses[0] != priorTopOffense && p.Offenses[0].Detector == "Airborne";
        p.AirborneOffense = newOffense ? p.Offenses[0] : null;
        p.AirborneReportAt = Time.time;
        // Remember the banner text only when this call posted an Airborne notice.
        p.AirborneBannerText = newOffense && latestWarning.Contains(" · Airborne") ? latestWarning : string.Empty;
    }

    // Writes the final result into the same offense entry once the player has landed and shows a notice banner with it.
    internal static void UpdateAirborneReport(PlayerData p, bool final) {
        // Nothing is finalized unless FlagAirborne kept a handle. Non-final calls leave every
        // field unchanged.
        Offense entry = p.AirborneOffense;
        if (entry == null) return;
        if (!final) return;
        p.AirborneReportAt = Time.time;
        string report = AirborneText(p, true);
        entry.Description = report;
        // Clearing the handle means a second final call for the same flight returns at once
        // instead of posting another banner.
        p.AirborneOffense = null;
        p.AirborneFlagSeconds = 0f;
        // A flag height of -1 marks that no flagged flight is pending.
        p.AirborneFlagHeight = -1f;
        p.AirborneBannerText = string.Empty;
        ShowNoticeBanner(p.PlayerName + " · Airborne\n" + report + "  (landed)");
        LobbyLogger.Record("FLAG", string.Format("{0} (actor {1}) | Airborne | final | {2}", p.PlayerName, p.ActorNumber, report));
    }

    /// <summary>
    /// Samples the local character on each call and keeps its PlayerData entry up to date. It
    /// returns early when there is no local character or its grounded state can't be read. Flags
    /// are raised only in a room with a real actor number, but the tracking also runs offline under
    /// actor -1.
    /// </summary>
    private void UpdateLocalAntiFlingRecovery() {
        bool antiFlingEnabled = ConfigAntiFlingEnabled != null && ConfigAntiFlingEnabled.Value;
        Character localCharacter = Character.localCharacter;
        if (localCharacter == null) return;
        CharacterMovement movement = localCharacter.GetComponent<CharacterMovement>();
        if (movement == null || !TryGetPeakGrounded(movement, out bool grounded)) return;

        Photon.Realtime.Player local = PhotonNetwork.LocalPlayer;
        // Outside a room the local player has no positive actor number, so its data is stored
        // under -1, and the actor > 0 test below keeps it from being flagged.
        int actor = local != null && local.ActorNumber > 0 ? local.ActorNumber : -1;
        float now = Time.time;
        Vector3 position = localCharacter.transform.position;
        float localHeight = localCharacter.Center.y;
        string name = local != null && !string.IsNullOrEmpty(local.NickName) ? local.NickName : "Local player";
        // "0" is the fallback id, and UsableId rejects it, so an unknown account can't be
        // blacklisted.
        string id = local != null && !string.IsNullOrEmpty(local.UserId) ? local.UserId : "0";

        // Name, id and network player are refreshed on every call, not only when the entry is
        // created.
        if (!Players.TryGetValue(actor, out PlayerData p) || p == null) {
            p = new PlayerData { PlayerName = name, PlayerId = id, ActorNumber = actor, NetPlayer = local, LastDecayTime = now, LastCheckTime = now };
            Players[actor] = p;
        }
        p.PlayerName = name;
        p.PlayerId = id;
        p.NetPlayer = local;

        // A new local movement component means a new character: start the tracking over.
        if (p.PlayerComponent != movement) {
            p.PlayerComponent = movement;
            p.LastFramePosition = position;
            p.LastPosition = position;
            p.LastObservedPosition = position;
            p.HasLastFramePosition = true;
            p.HasLastObservedPosition = true;
            p.LastSyncSampleTime = now;
            p.LastGroundedPosition = Vector3.zero;
            p.HasLastGroundedPosition = false;
            p.AirborneStartedAt = -1f;
            p.AirborneTimer = 0f;
            p.AirborneFlagged = false;
            p.AirborneStartY = float.NaN;
            p.AirbornePeakY = float.NegativeInfinity;
            p.StationaryUngroundedTimer = 0f;
            p.AirborneInjuryObserved = false;
            p.FlingAirborneSuspected = false;
            p.AirborneSnapbackActive = false;
            p.AirborneSnapbackApplied = false;
            p.AirborneSnapbackWarned = false;
            p.RecentSpeeds.Clear();
        }

        float localInjury = 0f;
        // localInjury stays 0 when injury can't be read, so the injury checks below are skipped.
        bool localInjuryAvailable = TryGetPeakInjury(movement, out localInjury);
        bool flightExempt = IsFlightExempt(movement);
        // The status line is logged once for each PlayerData entry.
        if (!p.LocalMovementMonitorLogged) {
            p.LocalMovementMonitorLogged = true;
            Logger.LogInfo("Local movement checks active for " + name + ": grounded data available; injury status " + (localInjuryAvailable ? "available" : "unavailable") + "; Anti-Fling " + (antiFlingEnabled ? "enabled" : "disabled") + ".");
        }
        // Our own position is sampled locally.
        p.LastObservedPosition = position;
        p.HasLastObservedPosition = true;

        // While grounded, or on the first sample, the ground reference follows the current height.
        // In the air, a rise of more than MaxClimbStep above the climb peak moves the reference up
        // to the new height as a fresh level. A smaller rise only raises the peak.
        if (grounded || float.IsNaN(p.GroundRefY)) {
            p.GroundRefY = localHeight;
            p.ClimbPeakY = localHeight;
        } else if (localHeight > p.ClimbPeakY + MaxClimbStep) {
            p.GroundRefY = localHeight;
            p.ClimbPeakY = localHeight;
        } else if (localHeight > p.ClimbPeakY) {
            p.ClimbPeakY = localHeight;
        }
        // The height sample is taken before the branches below reset or start the flight fields.
        SampleAirborneHeight(p, !grounded);

        if (grounded) {
            // Uses Center rather than transform.position, and this is the point a snapback returns
            // to.
            p.LastGroundedPosition = localCharacter.Center;
            p.HasLastGroundedPosition = true;
            p.AirborneStartedAt = -1f;
            p.AirborneTimer = 0f;
            p.AirborneFlagged = false;
                p.AirborneStartY = float.NaN;
                p.AirbornePeakY = float.NegativeInfinity;
            p.AirborneInjuryObserved = false;
            p.FlingAirborneSuspected = false;
            p.AirborneSnapbackActive = false;
            p.AirborneSnapbackApplied = false;
            p.AirborneSnapbackWarned = false;
        } else if (flightExempt) {
            p.AirborneStartedAt = -1f;
            p.AirborneTimer = 0f;
            p.AirborneFlagged = false;
                p.AirborneStartY = float.NaN;
                p.AirbornePeakY = float.NegativeInfinity;
            p.AirborneInjuryObserved = false;
            p.FlingAirborneSuspected = false;
            p.AirborneSnapbackActive = false;
            p.AirborneSnapbackApplied = false;
            p.AirborneSnapbackWarned = false;
        } else {
            // The first ungrounded frame starts the clock and stores the injury baseline and the
            // starting height.
            if (p.AirborneStartedAt < 0f) {
                p.AirborneStartedAt = now;
                p.AirborneInjuryObserved = false;
                p.InjuryBeforeLanding = localInjuryAvailable ? localInjury : 0f;
                p.AirborneStartY = localHeight;
                p.AirbornePeakY = localHeight;
            } else {
                p.AirbornePeakY = Mathf.Max(p.AirbornePeakY, localHeight);
                // Injury rising more than 0.001 above the baseline blocks the airborne flag for
                // the rest of this flight.
                if (localInjuryAvailable && localInjury > p.InjuryBeforeLanding + 0.001f) {
                    p.AirborneInjuryObserved = true;
                    p.FlingAirborneSuspected = false;
                }
            }
            // Example: a start at 100.0 and now 110.2 gives 10.2 s, which passes the 10 s test.
            p.AirborneTimer = Mathf.Max(0f, now - p.AirborneStartedAt);
            // AirborneFlagged allows one flag per flight. It is cleared on landing, during
            // exemption, on a new character, or by FlagAirborne when it decides the player is on
            // the floor.
            if (PhotonNetwork.InRoom && actor > 0 && !p.AirborneFlagged && p.AirborneTimer >= 10f && !p.AirborneInjuryObserved) {
                p.AirborneFlagged = true;
                FlagAirborne(p, actor);
            }
            // Once past 5 s this call repeats every frame, and ActivateAntiFlingSnapback is
            // written to tolerate the repeats.
            if (antiFlingEnabled && p.HasLastGroundedPosition && p.AirborneTimer >= 5f && !HasHoverItem(actor)) {
                ActivateAntiFlingSnapback(p);
            }
        }
        // These are saved after all checks so the next call sees this frame's values.
        p.LastFramePosition = position;
        p.LastSyncSampleTime = now;
    }

    /// <summary>
    /// Only arms the snapback state and posts a notice. This method does not move the character.
    /// Remote players are handled only by the master client, and a character that can't be resolved
    /// is treated as allowed.
    /// </summary>
    public static void ActivateAntiFlingSnapback(PlayerData player) {
        if (player == null || !player.HasLastGroundedPosition) return;
        if (ConfigAntiFlingEnabled == null || !ConfigAntiFlingEnabled.Value) return;
        Character remoteCharacter = ResolvePlayerCharacter(player.PlayerComponent);
        if (remoteCharacter != null && !remoteCharacter.IsLocal && !PhotonNetwork.IsMasterClient) return;
        // The return point is copied only when the snapback starts, so later calls in the same
        // flight keep the first ground point.
        if (!player.AirborneSnapbackActive) {
            player.AirborneSnapbackPosition = player.LastGroundedPosition;
            player.AirborneSnapbackApplied = false;
        }
        player.AirborneSnapbackActive = true;
        // AirborneSnapbackWarned is reset on landing, so the banner appears once per flight.
        if (player.AirborneSnapbackWarned) return;
        player.AirborneSnapbackWarned = true;
        string safeName = string.IsNullOrEmpty(player.PlayerName) ? "Player" : player.PlayerName;
        ShowNoticeBanner(string.Format("Anti-Fling: {0} returned to last ground point after {1:F0}s airborne", safeName, player.AirborneTimer));
    }

    // While a remote player is flinging, the local player's colliders ignore theirs.
    // IgnoreCollision(a, b) is symmetric, so one call per pair suffices; the pairs are recorded so the
    // collision can be handed back later. Errors on a single pair are ignored.
    private static long GetAntiFlingPairKey(Collider local, Collider remote) {
        // The local id fills the high 32 bits and the remote id the low 32. The uint cast stops a
        // negative id from sign-extending over the high half. Example: local 5 and remote -2 give
        // 0x00000005FFFFFFFE.
        return ((long)local.GetInstanceID() << 32) | (uint)remote.GetInstanceID();
    }

    /// <summary>
    /// Snapbacks are updated first. Then, if anti-fling is on, every solid local collider is set to
    /// ignore every solid collider of each flinging remote player. Actors that are not matched this
    /// pass have their recorded pairs turned back on. With anti-fling off, local is null, so every
    /// pair is restored.
    /// </summary>
    private static void UpdateAntiFlingCollisionGuard() {
        bool antiFlingOn = ConfigAntiFlingEnabled != null && ConfigAntiFlingEnabled.Value;
        Character local = antiFlingOn ? Character.localCharacter : null;
        UpdateAirborneSnapbacks(antiFlingOn && local != null);
        HashSet<int> wanted = new HashSet<int>();
        if (local != null) {
            // Colliders are gathered again on each call, inactive ones included, and filtered per
            // pair below.
            Collider[] localColliders = local.GetComponentsInChildren<Collider>(true);
            foreach (KeyValuePair<int, PlayerData> kv in Players) {
                PlayerData pd = kv.Value;
                if (pd == null) continue;
                // The fling state expires here once FlingingUntil has passed.
                if (pd.IsFlinging && Time.time >= pd.FlingingUntil) pd.IsFlinging = false;
                if (!pd.IsFlinging) continue;
                Character remote = ResolvePlayerCharacter(pd.PlayerComponent);
                if (remote == null || remote == local || remote.IsLocal) continue;
                Collider[] remoteColliders = remote.GetComponentsInChildren<Collider>(true);
                if (remoteColliders.Length == 0) continue;
                wanted.Add(kv.Key);
                if (!AntiFlingCollisionStates.TryGetValue(kv.Key, out AntiFlingCollisionState state) || state == null) {
                    state = new AntiFlingCollisionState();
                    AntiFlingCollisionStates[kv.Key] = state;
                }
                foreach (Collider lc in localColliders) {
                    if (lc == null || !lc.enabled || !lc.gameObject.activeInHierarchy || lc.isTrigger) continue;
                    foreach (Collider rc in remoteColliders) {
                        if (rc == null || !rc.enabled || !rc.gameObject.activeInHierarchy || rc.isTrigger) continue;
                        long pairKey = GetAntiFlingPairKey(lc, rc);
                        // The key is stored before the ignore check, so a pair that was already
                        // ignored elsewhere is not queried again for this actor.
                        if (!state.PairKeys.Add(pairKey)) continue; // this exact pair is already excluded
                        try {
                            if (Physics.GetIgnoreCollision(lc, rc)) continue; // someone else already excludes it: leave it alone
                            Physics.IgnoreCollision(lc, rc, true);
                            // Only pairs this code turned off are recorded, so a restore never
                            // re-enables a pair that something else excluded.
                            state.Pairs.Add(new AntiFlingCollisionPair { Local = lc, Remote = rc });
                        } catch {
                            // fail open: if a collider can't be queried or excluded, don't fight the game over it
                        }
                    }
                }
            }
        }
        // Anyone no longer flinging, and anything still excluded against a player who is gone, gets the collision back now.
        var stale = new List<int>();
        // Keys are copied out first because RestoreAntiFlingCollisions removes entries from the
        // dictionary, and removing while enumerating its keys would throw.
        foreach (int actor in AntiFlingCollisionStates.Keys) if (!wanted.Contains(actor)) stale.Add(actor);
        foreach (int actor in stale) RestoreAntiFlingCollisions(actor);
    }

    /// <summary>
    /// Turns each recorded pair back on where both colliders still exist, then drops the actor's
    /// state, including its pair keys. The next exclusion for that actor starts fresh.
    /// </summary>
    private static void RestoreAntiFlingCollisions(int actor) {
        if (!AntiFlingCollisionStates.TryGetValue(actor, out AntiFlingCollisionState state) || state == null) return;
        foreach (AntiFlingCollisionPair pair in state.Pairs) {
            try {
                if (pair.Local != null && pair.Remote != null) Physics.IgnoreCollision(pair.Local, pair.Remote, false);
            } catch {
                // nothing else to do with a collider that is already gone
            }
        }
        AntiFlingCollisionStates.Remove(actor);
    }

    private static void RestoreAllAntiFlingCollisions() {
        // The keys are copied for the same reason as above: restoring removes entries from the
        // dictionary.
        var actors = new List<int>(AntiFlingCollisionStates.Keys);
        foreach (int actor in actors) RestoreAntiFlingCollisions(actor);
    }

    // ---------------------------------------------------------------- mod blacklist + player blacklist

    private static string BlacklistPath { get => Path.Combine(Paths.ConfigPath, "BadScoutWatcher.blacklist.txt"); }

    private void BindBlacklistConfig() {
        // The file is loaded right after binding, so the lists are filled before any blacklist
        // check.
        ConfigBlacklistEnabled = Config.Bind("Blacklist", "Enabled", true, "When you host, kick players on the player blacklist and players who have a blacklisted mod. Clients only get a warning.");
        LoadBlacklist();
    }

    /// <summary>
    /// Pipes and line breaks become spaces so a value can't split a field or a line in the file.
    /// Null becomes empty. Example: "a|b\n" gives "a b".
    /// </summary>
    private static string Clean(string text) => (text ?? string.Empty).Replace('|', ' ').Replace('\r', ' ').Replace('\n', ' ').Trim();

    /// <summary>
    /// Both lists are cleared first, so a missing file leaves them empty, and a read error keeps
    /// only the entries added before it. Lines are "P|id|name[|date]" with a non-empty id, or
    /// "M|fragment". Other lines are skipped, including the "#" header and anything under 3
    /// characters.
    /// </summary>
    private static void LoadBlacklist() {
        BlockedPlayers.Clear();
        BlockedMods.Clear();
        try {
            if (!File.Exists(BlacklistPath)) return;
            foreach (string raw in File.ReadAllLines(BlacklistPath, Encoding.UTF8)) {
                if (raw.Length < 3) continue;
                string[] parts = raw.Split('|');
                // Example: "P|abc|Name" gives id abc, name Name and an empty Added.
                if (parts[0] == "P" && parts.Length >= 3 && parts[1].Length > 0) BlockedPlayers.Add(new BlockedPlayer { Id = parts[1], Name = parts[2], Added = parts.Length > 3 ? parts[3] : string.Empty });
                else if (parts[0] == "M" && parts[1].Length > 0) BlockedMods.Add(parts[1]);
            }
        } catch (Exception ex) {
            UnityEngine.Debug.LogWarning("[BadScoutWatcher] Could not read the blacklist file: " + ex.Message);
        }
    }

    /// <summary>
    /// Rewrites the whole file on each change: a "#" header that LoadBlacklist skips, then every
    /// player, then every mod. Fields go through Clean, and the file is UTF-8 with no byte-order
    /// mark.
    /// </summary>
    private static void SaveBlacklist() {
        try {
            var lines = new List<string> { "# BadScoutWatcher blacklist. P|account id|player name|date added   M|mod name   (edit while the game is closed)" };
            foreach (BlockedPlayer bp in BlockedPlayers) lines.Add("P|" + Clean(bp.Id) + "|" + Clean(bp.Name) + "|" + Clean(bp.Added));
            foreach (string mod in BlockedMods) lines.Add("M|" + Clean(mod));
            File.WriteAllLines(BlacklistPath, lines.ToArray(), new UTF8Encoding(false));
        } catch (Exception ex) {
            UnityEngine.Debug.LogWarning("[BadScoutWatcher] Could not save the blacklist file: " + ex.Message);
        }
    }

    private static bool UsableId(string id) => !string.IsNullOrEmpty(id) && id != "0";

    /// <summary>
    /// Ids are matched exactly and case-sensitively. The first match in list order is returned.
    /// </summary>
    private static BlockedPlayer FindBlockedPlayer(string id) {
        if (!UsableId(id)) return null;
        foreach (BlockedPlayer bp in BlockedPlayers) if (bp.Id == id) return bp;
        return null;
    }

    internal static bool IsBlacklisted(PlayerData p) => FindBlockedPlayer(p.PlayerId) != null;

    // Returns true if the player is now blacklisted, false if removed (or could not be added).
    internal static bool ToggleBlacklist(PlayerData p) {
        // An existing entry is removed even if the player's id has changed since then.
        BlockedPlayer existing = FindBlockedPlayer(p.PlayerId);
        if (existing != null) {
            BlockedPlayers.Remove(existing);
            SaveBlacklist();
            LobbyLogger.Record("BLACKLIST", "removed " + p.PlayerName + " (id " + PublicId(p.PlayerId) + ")");
            return false;
        }
        if (!UsableId(p.PlayerId)) {
            ShowNoticeBanner("Cannot blacklist\nThis player's account id is not known yet. Try again in a moment.");
            return false;
        }
        // Added holds the local date. The name is cleaned twice so it can't break the file format.
        BlockedPlayers.Add(new BlockedPlayer { Id = p.PlayerId, Name = Clean(CleanName(p.PlayerName)), Added = DateTime.Now.ToString("yyyy-MM-dd") });
        SaveBlacklist();
        LobbyLogger.Record("BLACKLIST", "added " + p.PlayerName + " (id " + PublicId(p.PlayerId) + ")");
        // If that player is in the room and we host, this check removes them straight away.
        BlacklistTick();
        return true;
    }

    /// <summary>
    /// Removes by reference, so it takes the exact object shown in the menu list.
    /// </summary>
    internal static void RemoveBlockedPlayer(BlockedPlayer p) {
        BlockedPlayers.Remove(p);
        SaveBlacklist();
        LobbyLogger.Record("BLACKLIST", "removed " + p.Name + " (id " + PublicId(p.Id) + ")");
    }

    // Every saved entry whose text is contained in this mod name.
    private static List<string> BlockedModEntriesFor(string mod) {
        var hits = new List<string>();
        foreach (string entry in BlockedMods) {
            // The length check matters: IndexOf with an empty entry returns 0 and would match
            // every mod. Example: the entry "fly" matches "SuperFlyMod".
            if (entry.Length > 0 && mod.IndexOf(entry, StringComparison.OrdinalIgnoreCase) >= 0) hits.Add(entry);
        }
        return hits;
    }

    internal static bool IsModBlacklisted(string mod) {
        List<string> members = GroupMembers(mod);
        // A null result from GroupMembers means the mod is on its own, so only its own name is
        // tested.
        if (members == null) return BlockedModEntriesFor(mod).Count > 0;
        foreach (string member in members) {
            if (BlockedModEntriesFor(member).Count > 0) return true; // the whole group is blacklisted together
        }
        return false;
    }

    /// <summary>
    /// Cleans the name, ignores empty input and case-insensitive duplicates, saves, and then runs a
    /// blacklist check at once.
    /// </summary>
    internal static void AddBlockedMod(string name) {
        string trimmed = Clean(name);
        if (trimmed.Length == 0) return;
        foreach (string existing in BlockedMods) {
            if (string.Equals(existing, trimmed, StringComparison.OrdinalIgnoreCase)) return; // already there, any capitalisation
        }
        BlockedMods.Add(trimmed);
        SaveBlacklist();
        LobbyLogger.Record("BLACKLIST", "mod added: " + trimmed);
        BlacklistTick();
    }

    internal static void RemoveBlockedMod(string entry) {
        // The file is saved only when something was removed, but the removal is logged either way.
        if (BlockedMods.RemoveAll(m => string.Equals(m, entry, StringComparison.OrdinalIgnoreCase)) > 0) SaveBlacklist();
        LobbyLogger.Record("BLACKLIST", "mod removed: " + entry);
    }

    /// <summary>
    /// Toggling removes every entry that matches, substrings included. With entries "Fly" and mod
    /// "FlyHack", removing "Fly" also frees every other mod containing it. For groups, the blocked
    /// state is computed once before the loop, so removals inside the loop don't flip the decision.
    /// </summary>
    internal static void ToggleModBlacklist(string mod) {
        List<string> members = GroupMembers(mod);
        if (members != null) {
            bool any = IsModBlacklisted(mod);
            foreach (string member in members) {
                if (any) { foreach (string entry in BlockedModEntriesFor(member)) RemoveBlockedMod(entry); }
                else if (member.Length >= 4) AddBlockedMod(member); // very short names would match far too many mods
            }
            return;
        }
        List<string> matching = BlockedModEntriesFor(mod);
        if (matching.Count > 0) {
            foreach (string entry in matching) RemoveBlockedMod(entry);
        } else {
            AddBlockedMod(mod);
        }
    }

    /// <summary>
    /// Checks declared, undeclared and unidentified mods in that order and returns the first one
    /// that matches an entry. It returns null when there are no entries or no match.
    /// </summary>
    private static string BlacklistedModOf(int actor) {
        if (BlockedMods.Count == 0) return null;
        ModView view = GetModView(actor);
        foreach (List<string> list in new[] { view.Mods, view.NotDeclared, view.Unidentified }) {
            foreach (string m in list) if (BlockedModEntriesFor(m).Count > 0) return m;
        }
        return null;
    }

    // Kicks blacklisted players and players with a blacklisted mod when we host; otherwise warns once per player.
    internal static void BlacklistTick() {
        try {
            if (ConfigBlacklistEnabled == null || !ConfigBlacklistEnabled.Value) return;
            if (!PhotonNetwork.InRoom) {
                blacklistWarned.Clear();
                blacklistKickedAt.Clear();
                return;
            }
            if (BlockedPlayers.Count == 0 && BlockedMods.Count == 0) return;
            foreach (Photon.Realtime.Player player in PhotonNetwork.PlayerList) {
                if (player == null || player.IsLocal) continue;
                BlockedPlayer byId = FindBlockedPlayer(player.UserId);
                string byMod = byId == null ? BlacklistedModOf(player.ActorNumber) : null;
                if (byId == null && byMod == null) continue;
                string who = !string.IsNullOrEmpty(player.NickName) ? CleanName(player.NickName) : "Scout #" + player.ActorNumber;
                // Each name change rewrites the whole file.
                if (byId != null && !string.Equals(byId.Name, who, StringComparison.Ordinal) && who.Length > 0) {
                    byId.Name = Clean(who); // keep the saved name current
                    SaveBlacklist();
                }
                string why = byId != null ? "blacklisted player" : "blacklisted mod: " + byMod;
                // Kicking needs the local player to be host, the target not to be host, and a
                // known PlayerData entry for them. Otherwise only a warning is possible.
                bool iCanKick = PhotonNetwork.IsMasterClient && !player.IsMasterClient && Players.TryGetValue(player.ActorNumber, out PlayerData known) && known != null;
                if (iCanKick) {
                    // Retries are at least 5 s apart: a try at 100.0 skips calls at 103 and allows
                    // one at 105.1.
                    if (blacklistKickedAt.TryGetValue(player.ActorNumber, out float lastTry) && Time.time - lastTry < 5f) continue;
                    blacklistKickedAt[player.ActorNumber] = Time.time;
                    PlayerData hostPlayer;
                    Players.TryGetValue(player.ActorNumber, out hostPlayer);
                    LobbyLogger.Record("BLACKLIST", string.Format("kicking {0} (actor {1}) | {2}", who, player.ActorNumber, why));
                    ShowNoticeBanner("Blacklist\n" + who + ": " + why);
                    if (hostPlayer != null) ExecuteKick(hostPlayer, AutoActionBans(ConfigBlacklistAction));
                } else if (blacklistWarned.Add(player.ActorNumber)) {
                    string reason = player.IsMasterClient ? "they are the host" : "only the host can remove players";
                    LobbyLogger.Record("BLACKLIST", string.Format("{0} (actor {1}) | {2} | not removed: {3}", who, player.ActorNumber, why, reason));
                    ShowNoticeBanner("Blacklist warning\n" + who + ": " + why + " (" + reason + ")");
                }
            }
        } catch (Exception ex) {
            UnityEngine.Debug.LogWarning("[BadScoutWatcher] Blacklist check failed: " + ex.Message);
        }
    }

    /// <summary>
    /// Draws the blacklist menu with IMGUI. The enabled toggle is written back on every draw.
    /// Removals are applied after each loop, because removing from a list inside foreach over it
    /// would throw.
    /// </summary>
    private void DrawBlacklistCategory() {
        DrawHeading(Tr("Blacklist"));
        GUILayout.BeginVertical(bubbleStyle ?? GUI.skin.box);
        bool blacklistEnabled = DrawCustomToggle(ConfigBlacklistEnabled != null && ConfigBlacklistEnabled.Value, Tr("Kick blacklisted players and mods (Host)"));
        if (ConfigBlacklistEnabled != null) ConfigBlacklistEnabled.Value = blacklistEnabled;
        GUILayout.Label(Tr("Only the room host can keep players out; as a client you only get a warning."), MenuLabel);
        GUILayout.EndVertical();

        DrawHeading(Tr("Player blacklist ({0})", BlockedPlayers.Count));
        GUILayout.BeginVertical(bubbleStyle ?? GUI.skin.box);
        if (BlockedPlayers.Count == 0) GUILayout.Label(Tr("No blacklisted players yet. Use the Blacklist button on a player in Lobby Watch."), MenuLabel);
        BlockedPlayer removePlayer = null;
        foreach (BlockedPlayer bp in BlockedPlayers) {
            GUILayout.BeginHorizontal();
            GUILayout.Label(string.IsNullOrEmpty(bp.Name) ? Tr("Unknown Scout") : bp.Name, MenuLabel, GUILayout.ExpandWidth(true));
            GUILayout.Label(PublicId(bp.Id), MenuLabel, GUILayout.ExpandWidth(false));
            if (GUILayout.Button(Tr("Remove"), flatButtonStyle ?? GUI.skin.button, GUILayout.MinWidth(Sz(70f)), GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(20f)))) removePlayer = bp;
            GUILayout.EndHorizontal();
        }
        if (removePlayer != null) RemoveBlockedPlayer(removePlayer);
        GUILayout.EndVertical();

        DrawHeading(Tr("Mod blacklist ({0})", BlockedMods.Count));
        GUILayout.BeginVertical(bubbleStyle ?? GUI.skin.box);
        if (BlockedMods.Count == 0) GUILayout.Label(Tr("No blacklisted mods yet."), MenuLabel);
        string removeMod = null;
        foreach (string mod in BlockedMods) {
            GUILayout.BeginHorizontal();
            GUILayout.Label(mod, MenuLabel, GUILayout.ExpandWidth(true));
            if (GUILayout.Button(Tr("Remove"), flatButtonStyle ?? GUI.skin.button, GUILayout.MinWidth(Sz(70f)), GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(20f)))) removeMod = mod;
            GUILayout.EndHorizontal();
        }
        if (removeMod != null) RemoveBlockedMod(removeMod);
        GUILayout.Space(4f);
        GUILayout.Label(Tr("Mod name:"), MenuLabel);
        GUILayout.BeginHorizontal();
        // The text field is limited to 64 characters.
        blacklistModInput = GUILayout.TextField(blacklistModInput, 64, MenuField, GUILayout.ExpandWidth(true), GUILayout.MinHeight(Sz(22f)));
        if (GUILayout.Button(Tr("Add"), flatButtonStyle ?? GUI.skin.button, GUILayout.MinWidth(Sz(60f)), GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(22f)))) {
            // AddBlockedMod ignores blank input, yet the field is cleared in every case.
            AddBlockedMod(blacklistModInput);
            blacklistModInput = string.Empty;
        }
        GUILayout.EndHorizontal();
        GUILayout.Label(Tr("A player with a blacklisted mod is kicked while they have it. Once they remove it they can join again. A name matches any mod whose name contains it."), MenuLabel);
        GUILayout.EndVertical();
    }

    // True while the ending cutscene / credits are playing, and for a grace period after.
    // The result is cached for half a second so frequent callers cost almost nothing.
    internal static bool IsEndCutscene() {
        float now;
        try {
            now = Time.realtimeSinceStartup;
            // realtimeSinceStartup ignores time scale, so the half-second cache works even while
            // game time is paused.
            if (now < nextCinematicCheck) return cinematicNow;
            nextCinematicCheck = now + 0.5f;
            // The reflection lookup runs once. If the type or field is not found, every later call
            // returns false.
            if (!cinematicLookupDone) {
                cinematicLookupDone = true;
                foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies()) {
                    if (asm.GetName().Name?.StartsWith("Assembly-CSharp", StringComparison.Ordinal) != true) continue;
                    peakHandlerType = asm.GetType("PeakHandler");
                    if (peakHandlerType != null) break;
                }
                cinematicField = peakHandlerType?.GetField("isPlayingCinematic", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            }
            if (peakHandlerType == null || cinematicField == null) return cinematicNow = false;
            // While the handler object is missing shortly after a cutscene, the hold is kept for the grace period.
            if (peakHandlerObject == null && now - lastCinematicAt < 60.0) return cinematicNow = true;
            // Searching for the object is costly, and the cache limits it to at most one search
            // every half second.
            if (peakHandlerObject == null) peakHandlerObject = UnityEngine.Object.FindFirstObjectByType(peakHandlerType);
            bool value = peakHandlerObject != null && cinematicField.GetValue(peakHandlerObject) is bool b && b;
            if (value && !cinematicLogged) {
                cinematicLogged = true;
                LobbyLogger.Record("NOTE", "ending cutscene / credits started | movement and air flags are held back until the lobby ends");
            }
            if (!value) cinematicLogged = false;
            if (value) lastCinematicAt = now;
            // Grace period: a cutscene last seen at 500 s keeps this true until 560 s.
            bool inCredits = value || now - lastCinematicAt < 60.0;
            cinematicNow = inCredits;
            return inCredits;
        } catch {
            return cinematicNow = false;
        }
    }
}
}
