/*
 * Decides when a player's time in the air should be excused from the air checks, writes per-player
 * loadout and identity lines to the lobby log, and traces which actor created each networked item.
 * Hover exemption is tried in order: a timed window opened by sampling the player's afflictions, a
 * lobby-wide airborne test, then item names from hand, inventory and backpack matched against
 * built-in and configured words. Item tracing records, per item GUID, the actor believed to have
 * created it, preferring a non-host RPC sender over the host that performed the instantiation.
 * Backpack contents get a short ignore window, so data written into a freshly spawned backpack is
 * not counted as the spawner's own activity. Reflection lookups of game members by name fall back
 * to null, false or empty results when a member is missing.
 */
using BepInEx;
using UnityEngine;
using BepInEx.Configuration;
using Photon.Realtime;
using Photon.Pun;
using System;
using System.Collections;
using System.Reflection;
using System.Linq;
using System.Collections.Generic;
using HarmonyLib;
using ExitGames.Client.Photon;
using System.Diagnostics;
using System.Runtime.InteropServices;

using BadScoutWatcher.Detectors;

namespace BadScoutWatcher
{
    public partial class BadScoutWatcherPlugin : BaseUnityPlugin, IInRoomCallbacks
    {
        // ==========================================
        // CONFIG OPTIONS
        // ==========================================
        private void BindHoverItemsConfig()
        {
            // Binds the free-text exemption list; HoverWords reads its Value on every call and
            // re-parses it whenever the text differs from the last text it saw.
            ConfigHoverItemNames = Config.Bind("Exemptions", "HoverItemNames", "",
                "Optional. Comma-separated words. A player carrying an item whose name contains one of them "
                + "is not flagged by the air checks (Airborne, Flight, Defying gravity, Walking on air, "
                + "Super jump, Landing). Spaces, dashes and case are ignored.");
        }

        /// <summary>
        /// Keeps only letters and digits, lowercased with the invariant culture, so 'Glider-XL 2'
        /// becomes 'gliderxl2'; item names and configured words both pass through here so they
        /// compare on the same footing.
        /// </summary>
        private static string Normalize(string text)
        {
            var sb = new List<char>();
            foreach (char c in text)
                if (char.IsLetterOrDigit(c)) sb.Add(char.ToLowerInvariant(c));
            return new string(sb.ToArray());
        }

        /// <summary>
        /// Returns the normalized configured words, re-splitting only when the raw config text
        /// changes; for example 'Para sol, , Kite' yields ['parasol', 'kite'] because the blank
        /// entry normalizes to an empty string and is dropped.
        /// </summary>
        private static string[] HoverWords()
        {
            // A config entry that was never bound is treated as an empty list.
            string raw = ConfigHoverItemNames != null ? ConfigHoverItemNames.Value : "";
            if (raw != hoverWordsSource)
            {
                hoverWordsSource = raw;
                hoverWords = raw.Split(',').Select(Normalize).Where(w => w.Length > 0).ToArray();
            }
            return hoverWords;
        }

        /// <summary>
        /// Reads a non-indexed instance property, public or not, or failing that a field of the
        /// same name. A null target, a missing member or any exception yields null, which lets
        /// callers chain lookups such as Member(Member(x, "refs"), "afflictions") without checking
        /// each step.
        /// </summary>
        private static object Member(object target, string name)
        {
            if (target == null) return null;
            Type t = target.GetType();
            try
            {
                var prop = t.GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (prop != null && prop.GetIndexParameters().Length == 0) return prop.GetValue(target);
                return t.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(target);
            }
            catch { return null; }
        }

        // What a player is currently carrying or wearing, gathered from their loaded character data:
        // the item in their hand, every inventory slot, the emergency item, and the backpack.
        internal static string[] LoadoutNames(int actorNum)
        {
            float now = Time.time;
            KeyValuePair<float, string[]> cached;
            // Each actor's result is reused for one second of game time; a lookup that failed is
            // cached too, as an empty array, so callers within that second see no items.
            if (LoadoutCache.TryGetValue(actorNum, out cached) && now - cached.Key < 1f) return cached.Value;

            var names = new List<string>();
            try
            {
                PlayerData data;
                // Needs both the character and its data object; if either cannot be obtained the
                // list stays empty.
                if (Players.TryGetValue(actorNum, out data) && data != null && data.PlayerComponent != null
                    && TryGetCharacterData(data.PlayerComponent, out object character, out object cd) && character != null)
                {
                    object hand = Member(cd, "currentItem");
                    // The hand item contributes its GameObject name, which may still carry a
                    // '(Clone)' suffix; callers normalize and use substring matching, so the extra
                    // letters do not stop a match.
                    if (hand is Component handComp && handComp != null) names.Add(handComp.gameObject.name);

                    object p = Member(character, "player");
                    var slots = new List<object>();
                    // Missing slot members come back null from Member and are skipped in the loop
                    // below.
                    if (Member(p, "itemSlots") is System.Collections.IEnumerable inventory)
                        foreach (object s in inventory) slots.Add(s);
                    slots.Add(Member(p, "tempFullSlot"));
                    slots.Add(Member(p, "backpackSlot"));

                    foreach (object slot in slots)
                    {
                        if (slot == null) continue;
                        // Each slot names its item through a parameterless GetPrefabName; slots
                        // whose type lacks it, or that return an empty name, add nothing.
                        var get = slot.GetType().GetMethod("GetPrefabName",
                            BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null);
                        string nm = get?.Invoke(slot, null) as string;
                        if (nm != null && nm.Length > 0) names.Add(nm);
                    }
                }
            }
            catch { }

            string[] result = names.ToArray();
            LoadoutCache[actorNum] = new KeyValuePair<float, string[]>(now, result);
            return result;
        }

        /// <summary>
        /// Scans the character's afflictions at most once per LagHitchSeconds per actor and, if any
        /// affliction type name contains Gravity, SuperJump, DoubleJump, Float or Wind, opens a
        /// hover window of HoverGraceSeconds that HoverEffectActive reads.
        /// </summary>
        internal static void SampleHoverEffects(int actorNum, object character)
        {
            float now = Time.time;
            float lastSample;
            if (HoverSampledAt.TryGetValue(actorNum, out lastSample) && now - lastSample < LagHitchSeconds) return;
            // The sample time is stored before the scan, so a scan that throws or finds nothing
            // still counts toward the throttle.
            HoverSampledAt[actorNum] = now;

            try
            {
                object afflictions = Member(Member(character, "refs"), "afflictions");
                if (!(Member(afflictions, "afflictionList") is System.Collections.IEnumerable list)) return;
                foreach (object a in list)
                {
                    if (a == null) continue;
                    MethodInfo gt = a.GetType().GetMethod("GetAfflictionType",
                        BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null);
                    string typeName = gt?.Invoke(a, null)?.ToString() ?? "";
                    if (typeName.Contains("Gravity") || typeName.Contains("SuperJump")
                        || typeName.Contains("DoubleJump") || typeName.Contains("Float") || typeName.Contains("Wind"))
                    {
                        // The first match ends the scan; each later sample that still finds such
                        // an affliction pushes the window's end forward again.
                        HoverEffectUntil[actorNum] = now + HoverGraceSeconds;
                        return;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// True while the window set by SampleHoverEffects has not passed, including its last
        /// instant.
        /// </summary>
        internal static bool HoverEffectActive(int actorNum)
        {
            float until;
            return HoverEffectUntil.TryGetValue(actorNum, out until) && Time.time <= until;
        }

        // The same air animation showing up on several players at once is a level event,
        // not a cheater: stay quiet then.
        internal static bool GroupAirEvent(int actorNum)
        {
            try
            {
                int local = PhotonNetwork.LocalPlayer != null ? PhotonNetwork.LocalPlayer.ActorNumber : -1;
                // Counts remote players only, skipping the local one and entries without a player
                // component; a player counts as in the air when an airborne spell has started and
                // its timer has reached 8 seconds.
                int others = 0, othersAir = 0;
                bool self = false;
                foreach (var kv in Players)
                {
                    PlayerData d = kv.Value;
                    if (d == null || kv.Key == local || d.PlayerComponent == null) continue;
                    others++;
                    if (d.AirborneStartedAt >= 0f && d.AirborneTimer >= 8f)
                    {
                        othersAir++;
                        if (kv.Key == actorNum) self = true;
                    }
                }
                // True only if the asked actor is itself airborne and either three or more are
                // airborne or every counted player is: with 5 others, 2 airborne gives false and 3
                // gives true; with 2 others, both airborne gives true.
                return self && othersAir >= 2
                    && (othersAir >= 3 || othersAir == others);
            }
            catch { return false; }
        }

        /// <summary>
        /// Returns true and writes a skip log line whenever HoverExemptReason gives a reason, so
        /// one call both answers and records why the air checks were skipped.
        /// </summary>
        public static bool HasHoverItem(int actorNum)
        {
            string reason = HoverExemptReason(actorNum);
            if (reason == null) return false;
            LogSkip(actorNum, "air checks", reason);
            return true;
        }

        // Why air animations from this player should be ignored right now, or null.
        private static string HoverExemptReason(int actorNum)
        {
            // The effect window and the group test come before the loadout scan, so their reasons
            // are reported when several apply.
            if (HoverEffectActive(actorNum))
                return "hover / low-gravity effect active (effects: " + EffectsText(actorNum) + ")";
            if (GroupAirEvent(actorNum))
                return "group air event: most of the lobby is off the ground at the same time";

            float now = Time.time;
            string[] configured = HoverWords();

            // Loadouts change in a few frames (dropping the hover item makes 'Drifting down' start
            // before the inventory updates), so remember when a glider was last seen.
            foreach (string name in LoadoutNames(actorNum))
            {
                // Built-in words are tried before configured ones for each item; only a built-in
                // match refreshes GliderSeenAt, so a configured item exempts the player only while
                // it is still in the loadout.
                string item = Normalize(name);
                foreach (string glider in BuiltInHoverWords)
                    if (item.Contains(glider))
                    {
                        GliderSeenAt[actorNum] = now;
                        return "carrying " + name;
                    }
                foreach (string word in configured)
                    if (item.Contains(word)) return "carrying configured hover item " + name;
            }

            float seen;
            // Example: a glider last seen at 100 s still exempts at 108 s once the loadout shows
            // nothing, but no longer at 111 s.
            return GliderSeenAt.TryGetValue(actorNum, out seen) && now - seen <= 10f
                ? "had a Glider/Parasol a moment ago" : null;
        }

        /// <summary>
        /// Writes at most one loadout line per actor per OverlayHeaderHeight seconds, to both the
        /// plugin log and the lobby log; nothing is written without Instance, which supplies the
        /// logger.
        /// </summary>
        internal static void LogLoadout(int actorNum, string detector)
        {
            if (Instance == null) return;
            float now = Time.time;
            float last;
            if (LoadoutLoggedAt.TryGetValue(actorNum, out last) && now - last < OverlayHeaderHeight) return;
            // The time is stored before the line is built, so a failure still suppresses further
            // attempts for the same period.
            LoadoutLoggedAt[actorNum] = now;

            try
            {
                // '?' means the character or its affliction list could not be read, 'none' means
                // the list was readable but empty.
                string effectsSummary = "?";
                PlayerData data;
                if (Players.TryGetValue(actorNum, out data) && data != null && data.PlayerComponent != null
                    && TryGetCharacterData(data.PlayerComponent, out object character, out object cd) && character != null)
                {
                    object afflictions = Member(Member(character, "refs"), "afflictions");
                    if (Member(afflictions, "afflictionList") is System.Collections.IEnumerable list)
                    {
                        var names = new List<string>();
                        foreach (object a in list)
                        {
                            if (a == null) continue;
                            MethodInfo gt = a.GetType().GetMethod("GetAfflictionType",
                                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null);
                            // An affliction without GetAfflictionType is listed by its class name
                            // instead of being dropped.
                            names.Add(gt?.Invoke(a, null)?.ToString() ?? a.GetType().Name);
                        }
                        effectsSummary = names.Count == 0 ? "none" : string.Join(", ", names.ToArray());
                    }
                }

                string[] loadout = LoadoutNames(actorNum);
                string items = string.Join(", ", loadout);
                string line = string.Format("[Loadout] actor {0} | {1} | items: {2} | effects: {3}",
                    actorNum, detector, items.Length == 0 ? "none seen" : items, effectsSummary);
                Instance.Logger.LogInfo(line);
                // The lobby note carries the same text minus the '[Loadout] ' prefix, since
                // LobbyNote receives its own 'LOADOUT' tag.
                LobbyNote("LOADOUT", line.Substring("[Loadout] ".Length));
            }
            catch { }
        }

        // ==========================================
        // IDENTITY CHECK CONFIG
        // ==========================================
        private void BindIdentityConfig()
        {
            // Enabled by default; turning it off stops IdentityTick before any scan.
            ConfigIdentityChecks = Config.Bind("Logging", "IdentityChecks", true,
                "Write a lobby-log line when a player renames themselves mid-game or two players report "
                + "the same account. Log only: nobody is flagged or kicked.");
        }

        // ==========================================
        // IDENTITY CHECK METHODS
        // ==========================================
        internal static void IdentityTick()
        {
            // A missing config entry counts as enabled; only an explicit false turns the scan off.
            if (ConfigIdentityChecks != null && !ConfigIdentityChecks.Value) return;
            if (!PhotonNetwork.InRoom || Time.realtimeSinceStartup < nextIdentityScan) return;
            // Scans run at most every 5 real-time seconds, a clock that keeps advancing when game
            // time is scaled or paused.
            nextIdentityScan = Time.realtimeSinceStartup + 5f;

            try
            {
                string roomName = PhotonNetwork.CurrentRoom?.Name ?? string.Empty;
                // Photon actor numbers belong to one room, so all name history and reported pairs
                // are dropped when the room name changes.
                if (roomName != identityRoom)
                {
                    identityRoom = roomName;
                    FirstNames.Clear();
                    LastNames.Clear();
                    IdentityReported.Clear();
                }

                // Rebuilt on every scan, so the first player in PlayerList order holding an
                // account id becomes its owner and later holders are compared against that one.
                var accountOwners = new Dictionary<string, Photon.Realtime.Player>();
                foreach (Photon.Realtime.Player pl in PhotonNetwork.PlayerList)
                {
                    if (pl == null) continue;
                    string nick = CleanName(pl.NickName ?? string.Empty);

                    string first;
                    // The first nickname seen for an actor is kept for the whole room and quoted
                    // in every rename note; each change is noted once when first noticed, so A to
                    // B and back to A produces two notes.
                    if (!FirstNames.TryGetValue(pl.ActorNumber, out first))
                    {
                        FirstNames[pl.ActorNumber] = nick;
                        LastNames[pl.ActorNumber] = nick;
                    }
                    else if (LastNames[pl.ActorNumber] != nick)
                    {
                        LastNames[pl.ActorNumber] = nick;
                        LobbyNote("IDENTITY", string.Format("{0} (actor {1}) | renamed themselves mid-game (first seen as '{2}')",
                            nick, pl.ActorNumber, first));
                    }

                    object raw;
                    // Only a non-empty string 'UserID' custom property is compared; players
                    // without one never appear in a pair.
                    if (pl.CustomProperties != null && pl.CustomProperties.TryGetValue("UserID", out raw)
                        && raw is string account && account.Length > 0)
                    {
                        Photon.Realtime.Player other;
                        // The pair key orders the two actor numbers, so actors 7 and 3 both give
                        // '3|7' and the pair is noted once per room whatever the list order; when
                        // no owner exists yet, this player becomes it.
                        if (accountOwners.TryGetValue(account, out other) && other != null
                            && IdentityReported.Add(Math.Min(pl.ActorNumber, other.ActorNumber) + "|" + Math.Max(pl.ActorNumber, other.ActorNumber)))
                        {
                            LobbyNote("IDENTITY", string.Format("{0} (actor {1}) and {2} (actor {3}) | report the same account (possible impersonation)",
                                nick, pl.ActorNumber, CleanName(other.NickName ?? string.Empty), other.ActorNumber));
                        }
                        else if (other == null) accountOwners[account] = pl;
                    }
                }
            }
            catch { }
        }

        // ==========================================
        // ITEM TRACE CONFIG
        // ==========================================
        private void BindItemTraceConfig()
        {
            // Enabled by default; ItemTrace returns at once when it is off.
            ConfigItemTrace = Config.Bind("Debug", "ItemTrace", true,
                "Log every item spawn, drop and inventory addition by other players ([ItemTrace] lines in "
                + "LogOutput.log). Logging only; never flags anyone.");
        }

        // ==========================================
        // ITEM TRACE DIAGNOSTICS
        // ==========================================
        private static string ItemNameFor(System.Guid guid, GameObject obj = null)
        {
            // Prefers the live object's Item name with '(Clone)' removed, then the name cached for
            // the GUID, then '?'; an empty GUID never hits the cache.
            if (obj != null)
            {
                Item it = obj.GetComponent<Item>() ?? obj.GetComponentInChildren<Item>(true);
                if (it != null) return it.gameObject.name.Replace("(Clone)", "").Trim();
            }
            string n;
            return guid != System.Guid.Empty && ItemNames.TryGetValue(guid, out n) ? n : "?";
        }

        private static void ItemTrace(string kind, int actorNum, string itemName, System.Guid guid, string extra)
        {
            // Does nothing unless tracing is enabled and the plugin instance exists to provide a
            // logger.
            if (ConfigItemTrace == null || !ConfigItemTrace.Value || Instance == null) return;
            try
            {
                // The local player's own item events are never traced.
                if (PhotonNetwork.LocalPlayer != null && actorNum == PhotonNetwork.LocalPlayer.ActorNumber) return;
                string name = Players.TryGetValue(actorNum, out PlayerData d) && d != null ? d.PlayerName : "actor " + actorNum;
                string creator = "none";
                // 'none' means no unexpired origin is on record for the GUID.
                if (TryGetItemOrigin(guid, out int creatorActor)) creator = creatorActor.ToString();
                string host = IsRoomHost(actorNum) ? " (host)" : "";
                // Shows the first 8 characters of the GUID's standard text form, or '-' for an
                // empty GUID.
                string idShort = guid == System.Guid.Empty ? "-" : guid.ToString().Substring(0, 8);
                Instance.Logger.LogInfo(string.Format("[ItemTrace] {0} | {1} (actor {2}){3} | {4} | id {5} | created by {6} | {7}",
                    kind, name, actorNum, host, itemName, idShort, creator, extra));
                // Host spawns are counted through CountHostSpawn instead of going to the lobby
                // log; every other event is noted there unless ConfigLogItemEvents exists and is
                // false.
                if (kind == "spawn" && IsRoomHost(actorNum)) CountHostSpawn(itemName);
                else if (ConfigLogItemEvents == null || ConfigLogItemEvents.Value)
                    LobbyNote("ITEM", string.Format("{0} | {1} (actor {2}){3} | {4} | id {5} | created by {6} | {7}",
                        kind, name, actorNum, host, itemName, idShort, creator, extra));
            }
            catch { }
        }

        // A non-host player instantiating a scene-only prefab is forged creation of a global object.
        private static void CheckHostOnlySpawn(Photon.Realtime.Player owner, GameObject instantiated)
        {
            // Local and master-client owners are exempt; the object name is compared to
            // HostOnlyPrefabNames after a trailing '(Clone)' is trimmed, so 'Crate(Clone)' is
            // checked as 'Crate'.
            try
            {
                if (owner.IsLocal || owner.IsMasterClient) return;
                string prefabName = instantiated.name;
                if (prefabName.EndsWith("(Clone)", StringComparison.Ordinal))
                    prefabName = prefabName.Substring(0, prefabName.Length - "(Clone)".Length).Trim();
                if (!HostOnlyPrefabNames.Contains(prefabName)) return;
                ExtraDetectorEngine.SubmitNetworkHit(owner.ActorNumber, new Hit("HostOnlySpawn", 0.7f,
                    "created '" + prefabName + "', an object only the host may create", "prefab=" + prefabName, WatchClock.Now, false));
            }
            catch { }
        }

        // A networked instantiate message names its prefab in data[0]; a non-host creating a
        // host-only prefab is reported.
        public static void MonitorSpawnMessage(ExitGames.Client.Photon.Hashtable data, Photon.Realtime.Player owner)
        {
            // Same check as CheckHostOnlySpawn but on the raw instantiate data, where the name is
            // used as given; a missing or non-string data[0] ends the check, as do actor numbers
            // at or below zero.
            try
            {
                if (data == null || owner == null || owner.ActorNumber <= 0 || owner.IsLocal || owner.IsMasterClient) return;
                string prefabName = data[(byte)0] as string;
                if (prefabName == null) return;
                if (!HostOnlyPrefabNames.Contains(prefabName)) return;
                ExtraDetectorEngine.SubmitNetworkHit(owner.ActorNumber, new Hit("HostOnlySpawn", 0.7f,
                    "created '" + prefabName + "', an object only the host may create",
                    "prefab=" + prefabName, WatchClock.Now, false));
            }
            catch { }
        }

        /// <summary>
        /// Passes the view's owner on; a view without an owner is ignored.
        /// </summary>
        public static void MonitorPlayerInstantiation(PhotonView pv, GameObject instantiatedObj)
        {
            if (pv == null || pv.Owner == null) return;
            MonitorNetworkInstantiation(pv.Owner, instantiatedObj);
        }

        public static void MonitorNetworkInstantiation(Photon.Realtime.Player owner, GameObject instantiatedObj)
        {
            // Only objects with an Item somewhere in their hierarchy, inactive children included,
            // are traced.
            if (owner == null || instantiatedObj == null || owner.ActorNumber <= 0) return;
            if (instantiatedObj.GetComponentInChildren<Item>(true) == null) return;

            // When the host instantiates an item and the RPC came from another player, that
            // sender is the real origin of the item.
            int instantiateOwner = owner.ActorNumber;
            // Example: the master is actor 1, the instantiate is owned by 1 and the current RPC
            // sender is 4, so the item is credited to actor 4; if actor 4 cannot be resolved as a
            // network player the credit stays with 1.
            int knownMaster = PhotonNetwork.MasterClient != null ? PhotonNetwork.MasterClient.ActorNumber : -1;
            int instantiateSender = CurrentRpcSenderActorNumber;
            if (instantiateOwner == knownMaster && instantiateSender > 0 && instantiateSender != knownMaster)
            {
                Photon.Realtime.Player sender = GetNetPlayerByActor(instantiateSender);
                if (sender != null) { owner = sender; instantiateOwner = instantiateSender; }
            }

            var guid = GetItemGuid(instantiatedObj);
            // overwrite is false, so an origin already on record for this GUID keeps its creator
            // and only its timestamp is refreshed.
            RememberItemOrigin(instantiateOwner, guid, false);
            if (guid != System.Guid.Empty) ItemNames[guid] = ItemNameFor(guid, instantiatedObj);
            ItemTrace("spawn", instantiateOwner, ItemNameFor(guid, instantiatedObj), guid, "rpc sender " + instantiateSender);
            float now = Time.time;
            foreach (Item spawnedItem in instantiatedObj.GetComponentsInChildren<Item>(true))
            {
                // Each Item is keyed by its Unity instance ID, so MonitorItemInstanceData can
                // credit the same creator when the item's data arrives without a usable RPC
                // sender.
                RecentItemInstanceCreators[spawnedItem.GetInstanceID()] = new ItemOriginRecord { ActorNumber = instantiateOwner, LastSeenAt = now };
                RememberBackpackContents(GetItemInstanceData(spawnedItem), instantiateOwner, false);
            }

            // Entries older than OverlayHeaderHeight seconds are pruned on each spawn, matching
            // the age MonitorItemInstanceData still accepts.
            var expiredOrigins = new List<int>();
            foreach (var kv in RecentItemInstanceCreators)
                if (now - kv.Value.LastSeenAt > OverlayHeaderHeight) expiredOrigins.Add(kv.Key);
            foreach (int instanceId in expiredOrigins) RecentItemInstanceCreators.Remove(instanceId);

            // PUN instantiates backpack data immediately after this callback; wait a moment so
            // the guaranteed backpack write attributes that data to its opener, not this spawner.
            if (Instance != null)
                Instance.StartCoroutine(RecordSpawnAfterBackpackData(owner, instantiateOwner, instantiatedObj, now));
            else if (!IsRecentBackpackContent(guid))
                RecordItemActivity(GetOrCreatePlayerData(owner), instantiateOwner, instantiatedObj, true, now);
        }

        /// <summary>
        /// Waits 0.15 s and records nothing if the object is gone by then; eventTime is the spawn
        /// time, not the time of recording. Without a plugin Instance to run this coroutine,
        /// MonitorNetworkInstantiation records the activity at once instead, with no wait.
        /// </summary>
        private static IEnumerator RecordSpawnAfterBackpackData(Photon.Realtime.Player owner, int actorNum, GameObject spawnedObject, float eventTime)
        {
            yield return new WaitForSeconds(0.15f);
            if (spawnedObject == null) yield break;

            // Re-read the child contents here: PUN writes them after the InstantiateItem RPC returns.
            foreach (Item spawnedItem in spawnedObject.GetComponentsInChildren<Item>(true))
                RememberBackpackContents(GetItemInstanceData(spawnedItem), actorNum, false);

            // A spawned object whose own GUID was just listed inside a backpack is treated as
            // backpack contents, not as the spawner's activity.
            if (IsRecentBackpackContent(GetItemGuid(spawnedObject))) yield break;
            PlayerData data = GetOrCreatePlayerData(owner);
            RecordItemActivity(data, actorNum, spawnedObject, true, eventTime);
        }

        /// <summary>
        /// Reads the non-public guid field; null data, a missing field or a non-Guid value gives
        /// Guid.Empty, which the callers shown treat as no id.
        /// </summary>
        private static System.Guid GetItemGuid(ItemInstanceData instanceData)
        {
            if (instanceData == null) return System.Guid.Empty;
            object raw = AccessTools.Field(typeof(ItemInstanceData), "guid")?.GetValue(instanceData);
            return raw is System.Guid guid ? guid : System.Guid.Empty;
        }

        /// <summary>
        /// Uses the Item on the object itself, else the first one found among its children,
        /// inactive ones included.
        /// </summary>
        private static System.Guid GetItemGuid(GameObject itemObject)
        {
            if (itemObject == null) return System.Guid.Empty;
            Item item = itemObject.GetComponent<Item>() ?? itemObject.GetComponentInChildren<Item>(true);
            return item == null ? System.Guid.Empty : GetItemGuid(GetItemInstanceData(item));
        }

        /// <summary>
        /// Reads Item's data field by name; null when the field is absent or holds another type.
        /// </summary>
        private static ItemInstanceData GetItemInstanceData(Item item)
        {
            return AccessTools.Field(typeof(Item), "data")?.GetValue(item) as ItemInstanceData;
        }

        /// <summary>
        /// Credits an item's data to an actor in priority order: a current RPC sender other than
        /// the master overwrites any earlier origin, then a spawn record for this Item instance no
        /// older than OverlayHeaderHeight seconds also overwrites, and last the PhotonView owner is
        /// used only when no origin exists yet.
        /// </summary>
        public static void MonitorItemInstanceData(Item item, ItemInstanceData instanceData)
        {
            if (item == null || instanceData == null) return;

            try
            {
                var guid = GetItemGuid(instanceData);
                int senderActor = CurrentRpcSenderActorNumber;
                int knownMaster = PhotonNetwork.MasterClient != null ? PhotonNetwork.MasterClient.ActorNumber : -1;
                PhotonView view = AccessTools.Field(typeof(Item), "view")?.GetValue(item) as PhotonView;
                // If no source applies the actor stays 0, which RememberItemOrigin ignores;
                // backpack contents still receive their ignore window.
                int actor = 0;
                bool overwriteOrigin = false;
                if (senderActor > 0 && senderActor != knownMaster)
                {
                    actor = senderActor;
                    overwriteOrigin = true;
                }
                else if (RecentItemInstanceCreators.TryGetValue(item.GetInstanceID(), out ItemOriginRecord recentSpawn)
                    && recentSpawn != null && Time.time - recentSpawn.LastSeenAt <= OverlayHeaderHeight)
                {
                    actor = recentSpawn.ActorNumber;
                    overwriteOrigin = true;
                }
                else if (view?.Owner != null)
                {
                    actor = view.Owner.ActorNumber;
                }
                RememberItemOrigin(actor, guid, overwriteOrigin);
                // The display name is cached by GUID so later traces can name the item after its
                // object is gone.
                if (guid != System.Guid.Empty) ItemNames[guid] = item.gameObject.name.Replace("(Clone)", "").Trim();
                RememberBackpackContents(instanceData, actor, overwriteOrigin);
            }
            catch { }
        }

        /// <summary>
        /// Every GUID inside the backpack data is excluded from spawn activity for 10 seconds from
        /// now and credited to originActor under the same overwrite rule as the backpack itself.
        /// </summary>
        private static void RememberBackpackContents(ItemInstanceData instanceData, int originActor, bool overwrite)
        {
            float now = Time.time;
            foreach (System.Guid contentGuid in GetBackpackContentGuids(instanceData))
            {
                BackpackContentIgnoreUntil[contentGuid] = now + 10f;
                RememberItemOrigin(originActor, contentGuid, overwrite);
            }
        }

        /// <summary>
        /// A player with no backpack slot, or a null player, yields an empty set.
        /// </summary>
        private static HashSet<System.Guid> GetBackpackContentGuids(Player player)
        {
            return player != null && player.backpackSlot != null
                ? GetBackpackContentGuids(((ItemSlot)player.backpackSlot).data)
                : new HashSet<System.Guid>();
        }

        private static HashSet<System.Guid> GetBackpackContentGuids(ItemInstanceData instanceData)
        {
            var guids = new HashSet<System.Guid>();
            if (instanceData == null) return guids;

            try
            {
                // Finds the generic two-parameter TryGetDataEntry by reflection; the key is built
                // from DataEntryKey.BackpackData as an enum value or by numeric conversion,
                // depending on the method's first parameter type.
                MethodInfo tryGetDataEntry = typeof(ItemInstanceData)
                    .GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(method => method.Name == "TryGetDataEntry"
                        && method.IsGenericMethodDefinition
                        && method.GetParameters().Length == 2);
                if (tryGetDataEntry == null) return guids;

                Type dataTypeType = tryGetDataEntry.GetParameters()[0].ParameterType;
                object backpackType = dataTypeType.IsEnum
                    ? Enum.ToObject(dataTypeType, (int)DataEntryKey.BackpackData)
                    : Convert.ChangeType((int)DataEntryKey.BackpackData, dataTypeType);
                // args[1] stands for the out parameter; Invoke writes the found BackpackData back
                // into this array slot.
                object[] args = { backpackType, null };
                MethodInfo typedMethod = tryGetDataEntry.MakeGenericMethod(typeof(BackpackData));
                object result = typedMethod.Invoke(instanceData, args);
                // A false or non-bool result, or no entry written, leaves the set empty.
                if (!(result is bool success && success) || args[1] == null) return guids;

                FieldInfo itemSlotsField = AccessTools.Field(typeof(BackpackData), "itemSlots");
                object rawSlots = itemSlotsField?.GetValue(args[1]);
                if (!(rawSlots is System.Collections.IEnumerable slots)) return guids;
                foreach (object rawSlot in slots)
                    if (rawSlot is ItemSlot slot) AddInventoryItemGuid(guids, slot);
            }
            catch { }

            return guids;
        }

        /// <summary>
        /// An expired entry is removed the first time it is looked up after its window ends; an
        /// empty GUID is never treated as backpack content.
        /// </summary>
        private static bool IsRecentBackpackContent(System.Guid guid)
        {
            float ignoreUntil;
            if (guid == System.Guid.Empty || !BackpackContentIgnoreUntil.TryGetValue(guid, out ignoreUntil))
                return false;
            if (Time.time <= ignoreUntil) return true;
            BackpackContentIgnoreUntil.Remove(guid);
            return false;
        }

        /// <summary>
        /// With overwrite false the first recorded creator sticks and only its LastSeenAt is
        /// refreshed. Non-positive actors and empty GUIDs are ignored.
        /// </summary>
        private static void RememberItemOrigin(int actorNum, System.Guid guid, bool overwrite)
        {
            if (actorNum <= 0 || guid == System.Guid.Empty) return;
            float now = Time.time;
            ItemOriginRecord existing;
            if (!overwrite && ItemOrigins.TryGetValue(guid, out existing) && existing != null)
            {
                existing.LastSeenAt = now;
                return;
            }
            ItemOrigins[guid] = new ItemOriginRecord { ActorNumber = actorNum, LastSeenAt = now };

            // Records unseen for 1800 seconds are pruned only when a new record is written; a
            // refresh skips pruning.
            var expired = new List<System.Guid>();
            foreach (var kv in ItemOrigins)
                if (now - kv.Value.LastSeenAt > 1800f) expired.Add(kv.Key);
            foreach (System.Guid key in expired) ItemOrigins.Remove(key);
        }

        /// <summary>
        /// A record older than 1800 seconds is removed when read and reported as missing; a stored
        /// actor of zero or less also reads as missing.
        /// </summary>
        private static bool TryGetItemOrigin(System.Guid guid, out int actorNum)
        {
            actorNum = 0;
            if (guid == System.Guid.Empty || !ItemOrigins.TryGetValue(guid, out ItemOriginRecord origin)
                || origin == null) return false;
            if (Time.time - origin.LastSeenAt > 1800f) { ItemOrigins.Remove(guid); return false; }
            actorNum = origin.ActorNumber;
            return actorNum > 0;
        }

        /// <summary>
        /// A drop credits the item to the dropper, overwriting any earlier origin, and ends its
        /// backpack ignore window so later events are not skipped as backpack contents.
        /// </summary>
        public static void MonitorDrop(Photon.Realtime.Player owner, GameObject droppedObj)
        {
            if (owner == null || owner.ActorNumber <= 0) return;
            PlayerData data = GetOrCreatePlayerData(owner);

            if (droppedObj != null)
            {
                var droppedGuid = GetItemGuid(droppedObj);
                BackpackContentIgnoreUntil.Remove(droppedGuid);
                RememberItemOrigin(owner.ActorNumber, droppedGuid, true);
            }

            if (droppedObj == null)
            {
                // This RPC also arrives when the player presses Drop with no hand item, so a
                // missing object here is normal and must not read like a dropper-module mismatch.
                if (Time.time - data.LastItemDeleteLogTime >= 1f)
                {
                    // The warning is limited to one per second per player through
                    // LastItemDeleteLogTime.
                    data.LastItemDeleteLogTime = Time.time;
                    Instance?.Logger.LogWarning(string.Format(
                        "Drop event from actor {0} did not expose the item object; the dropper is still tracked, but host item deletion is unavailable for this drop.",
                        owner.ActorNumber));
                }
            }

            // Drop activity is recorded even when no object was found.
            RecordItemDropActivity(data, owner.ActorNumber, droppedObj);
        }

        /// <summary>
        /// Follows the character field, its data field, then the currentItem property by
        /// reflection; any missing link or exception yields false.
        /// </summary>
        public static bool HasItemToDrop(object characterItems)
        {
            try
            {
                object character = characterItems.GetType().GetField("character", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(characterItems);
                object data = character?.GetType().GetField("data", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(character);
                object currentItem = data?.GetType().GetProperty("currentItem", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(data);
                return currentItem != null;
            }
            catch { return false; }
        }

        /// <summary>
        /// Requires the slot to exist and IsEmpty to return false; a missing IsEmpty leaves empty
        /// null, which also counts as no item.
        /// </summary>
        public static bool HasItemInDropSlot(object characterItems, byte slotNumber)
        {
            try
            {
                object character = characterItems.GetType().GetField("character", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(characterItems);
                object player = character?.GetType().GetProperty("player", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(character);
                MethodInfo getItemSlot = player?.GetType().GetMethod("GetItemSlot", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                object itemSlot = getItemSlot?.Invoke(player, new object[] { slotNumber });
                bool? empty = itemSlot?.GetType().GetMethod("IsEmpty", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.Invoke(itemSlot, null) as bool?;
                return itemSlot != null && empty == false;
            }
            catch { return false; }
        }

        /// <summary>
        /// Takes the same path as HasItemInDropSlot but returns the slot's data property; null when
        /// any step fails or the value is not ItemInstanceData.
        /// </summary>
        public static ItemInstanceData GetItemDataInDropSlot(object characterItems, byte slotNumber)
        {
            try
            {
                object character = characterItems.GetType().GetField("character", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(characterItems);
                object player = character?.GetType().GetProperty("player", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(character);
                MethodInfo getItemSlot = player?.GetType().GetMethod("GetItemSlot", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                object itemSlot = getItemSlot?.Invoke(player, new object[] { slotNumber });
                return itemSlot?.GetType().GetProperty("data", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(itemSlot) as ItemInstanceData;
            }
            catch { return null; }
        }
    }
}
