/*
 * Watches item and identity events in a Photon room and keeps a per-item creator record keyed by
 * item Guid, so later drops and inventory additions can be attributed to a player. Spawn hooks
 * record an origin actor, preferring a non-host RPC sender over the view's owner. Drop hooks move
 * that origin to the dropper, and inventory hooks look the origin up and credit it, or record the
 * addition as unattributed. Items found inside backpack data get a short ignore window so they are
 * not counted as fresh spawns or additions. All state sits in static dictionaries pruned by age;
 * IdentityTick separately polls the player list for renames and shared account IDs, and non-hosts
 * spawning host-only prefabs are submitted as detector hits.
 */
using BepInEx;
using Photon.Pun;
using Photon.Realtime;
using HarmonyLib;
using System.Collections.Generic;
using System;
using UnityEngine;
using BadScoutWatcher.Detectors;
using System.Collections;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;

namespace BadScoutWatcher
{
    public partial class BadScoutWatcherPlugin : BaseUnityPlugin, IInRoomCallbacks
    {
        /// <summary>
        /// Called repeatedly; it limits itself to one scan every five seconds of real time and
        /// tracks the first and latest cleaned nickname for each actor number.
        /// </summary>
        internal static void IdentityTick()
        {
            if (ConfigIdentityChecks != null && !ConfigIdentityChecks.Value) return;     // option off: no scan at all
            if (!PhotonNetwork.InRoom || Time.realtimeSinceStartup < nextIdentityScan) return;
            // The next scan time is set before the try block, so a scan that throws still waits
            // the full five seconds.
            nextIdentityScan = Time.realtimeSinceStartup + 5f;
            try
            {
                string room = PhotonNetwork.CurrentRoom?.Name ?? string.Empty;
                if (room != identityRoom)                                                // new room: forget and re-learn
                {
                    identityRoom = room;
                    FirstNames.Clear(); LastNames.Clear(); IdentityReported.Clear();
                }
                // Maps a UserID property to the first player seen with it in this pass; it is
                // rebuilt on every scan, so only players present at the same time are compared.
                Dictionary<string, Photon.Realtime.Player> byUser = new Dictionary<string, Photon.Realtime.Player>();
                foreach (Photon.Realtime.Player p in PhotonNetwork.PlayerList)
                {
                    if (p == null) continue;
                    string nick = CleanName(p.NickName ?? string.Empty);

                    // A first sighting seeds both names with the same nick; later scans compare
                    // against LastNames, so each change is logged once. Example: A renamed to B
                    // logs once, then B to C logs again, both quoting first name A.
                    if (!FirstNames.TryGetValue(p.ActorNumber, out string first)) { FirstNames[p.ActorNumber] = nick; LastNames[p.ActorNumber] = nick; }
                    else if (LastNames[p.ActorNumber] != nick)
                    { LastNames[p.ActorNumber] = nick; LobbyNote("IDENTITY", $"{nick} (actor {p.ActorNumber}) | renamed themselves mid-game (first seen as '{first}')"); }

                    // Only a non-empty string UserID custom property takes part; players without
                    // one are never paired.
                    if (p.CustomProperties != null && p.CustomProperties.TryGetValue("UserID", out object userValue) && userValue is string user && user.Length > 0)
                    {
                        // The pair key puts the smaller actor number first, so actors 7 and 3 both
                        // give "3|7" and a pair is reported once per room whichever player was
                        // listed first.
                        if (byUser.TryGetValue(user, out Photon.Realtime.Player other) && other != null
                            && IdentityReported.Add(System.Math.Min(p.ActorNumber, other.ActorNumber) + "|" + System.Math.Max(p.ActorNumber, other.ActorNumber)))
                            LobbyNote("IDENTITY", $"{nick} (actor {p.ActorNumber}) and {CleanName(other.NickName ?? string.Empty)} (actor {other.ActorNumber}) | report the same account (possible impersonation)");
                        else if (other == null) byUser[user] = p;
                    }
                }
            }
            catch { /* never disturb a round */ }
        }

        /// <summary>
        /// Registers the Debug/ItemTrace switch, default on; ItemTrace returns early while
        /// ConfigItemTrace is null, so tracing stays silent until this has run.
        /// </summary>
        private void BindItemTraceConfig()
        {
            ConfigItemTrace = Config.Bind("Debug", "ItemTrace", true,
                "Log every item spawn, drop and inventory addition by other players ([ItemTrace] lines in LogOutput.log). Logging only; never flags anyone.");
        }

        /// <summary>Best name for an item: from the item component if still present, else the cache (survives destruction).</summary>
        private static string ItemNameFor(Guid guid, GameObject itemObject = null)
        {
            // A live object wins over the cache; the Item may be on the root or on any child,
            // inactive ones included. Example: "Rope(Clone)" gives "Rope".
            if (itemObject != null)
            {
                Item item = itemObject.GetComponent<Item>() ?? itemObject.GetComponentInChildren<Item>(true);
                if (item != null) return item.gameObject.name.Replace("(Clone)", "").Trim();
            }
            // An empty Guid or one never named gives "?", which callers pass straight into log
            // lines.
            return (guid != Guid.Empty && ItemNames.TryGetValue(guid, out string cached)) ? cached : "?";
        }

        /// <summary>One diagnostic line per item event, plus a lobby row. Nothing here peeks into RPCs or changes game behavior.</summary>
        private static void ItemTrace(string kind, int actorNum, string itemName, Guid guid, string extra)
        {
            // Silent until the config is bound and Instance exists, since the line is written
            // through Instance.Logger.
            if (ConfigItemTrace == null || !ConfigItemTrace.Value || Instance == null) return;
            try
            {
                if (PhotonNetwork.LocalPlayer != null && actorNum == PhotonNetwork.LocalPlayer.ActorNumber) return;   // only other players
                // Prefers the tracked PlayerData name and falls back to the actor number.
                string who = Players.TryGetValue(actorNum, out PlayerData pd) && pd != null ? pd.PlayerName : $"actor {actorNum}";
                // Shows whatever origin is stored for this Guid at the moment of logging; spawns
                // record their origin just before tracing.
                string creator = TryGetItemOrigin(guid, out int creatorActor) ? creatorActor.ToString() : "none";
                string host = IsRoomHost(actorNum) ? " (host)" : "";
                // Only the first eight hex characters of the Guid are logged, enough to match
                // lines about the same item.
                string gid = guid == Guid.Empty ? "-" : guid.ToString().Substring(0, 8);
                Instance.Logger.LogInfo($"[ItemTrace] {kind} | {who} (actor {actorNum}){host} | {itemName} | id {gid} | created by {creator} | {extra}");
                // Host spawns are passed to CountHostSpawn instead of a lobby row; every other
                // event gets a lobby row unless LogItemEvents is bound and switched off. The
                // [ItemTrace] log line above is written in both cases.
                if (kind == "spawn" && IsRoomHost(actorNum)) CountHostSpawn(itemName);
                else if (ConfigLogItemEvents == null || ConfigLogItemEvents.Value)
                    LobbyNote("ITEM", $"{kind} | {who} (actor {actorNum}){host} | {itemName} | id {gid} | created by {creator} | {extra}");
            }
            catch { }
        }

        /// <summary>
        /// Strips a trailing "(Clone)" from the instantiated object's name and submits a
        /// HostOnlySpawn hit when the name is in HostOnlyPrefabNames; the local player and the
        /// master client are exempt. A null owner or object ends in the catch and is ignored.
        /// </summary>
        private static void CheckHostOnlySpawn(Photon.Realtime.Player owner, GameObject instantiated)
        {
            try
            {
                if (owner.IsLocal || owner.IsMasterClient) return;
                string name = instantiated.name;
                // Example: "Foo(Clone)" becomes "Foo"; only a trailing suffix is removed, whereas
                // ItemNameFor removes it anywhere in the name.
                if (name.EndsWith("(Clone)", StringComparison.Ordinal)) name = name.Substring(0, name.Length - "(Clone)".Length).Trim();
                if (!HostOnlyPrefabNames.Contains(name)) return;
                ExtraDetectorEngine.SubmitNetworkHit(owner.ActorNumber, new Hit("HostOnlySpawn", 0.7f, "created '" + name + "', an object only the host may create", "prefab=" + name, WatchClock.Now, false));
            }
            catch { }
        }

        /// <summary>
        /// Same check as CheckHostOnlySpawn, but on the raw spawn data, whose key 0 is read as the
        /// prefab name, so it runs without needing an object. A missing or non-string name returns
        /// without a hit.
        /// </summary>
        public static void MonitorSpawnMessage(ExitGames.Client.Photon.Hashtable data, Photon.Realtime.Player owner)
        {
            try
            {
                if (data == null || owner == null || owner.ActorNumber <= 0 || owner.IsLocal || owner.IsMasterClient) return;
                string name = data[(byte)0] as string;
                if (name == null) return;
                if (!HostOnlyPrefabNames.Contains(name)) return;
                ExtraDetectorEngine.SubmitNetworkHit(owner.ActorNumber, new Hit("HostOnlySpawn", 0.7f, "created '" + name + "', an object only the host may create", "prefab=" + name, WatchClock.Now, false));
            }
            catch { }
        }

        /// <summary>
        /// Forwards the view's owner to MonitorNetworkInstantiation and skips views that have no
        /// owner.
        /// </summary>
        public static void MonitorPlayerInstantiation(PhotonView pv, GameObject instantiatedObj)
        {
            if (pv == null || pv.Owner == null) return;
            MonitorNetworkInstantiation(pv.Owner, instantiatedObj);
        }

        public static void MonitorNetworkInstantiation(Photon.Realtime.Player owner, GameObject instantiatedObj)
        {
            // Actor numbers of zero or below are not treated as real players.
            if (owner == null || instantiatedObj == null || owner.ActorNumber <= 0) return;
            // Items are also spawned by other systems (e.g. balloon animals); only attribute real item instances
            // to the sender.
            if (instantiatedObj.GetComponentInChildren<Item>(true) == null) return;

            // When the host owns the instance but another player sent the RPC, attribute it to that sender.
            int creditedActor = owner.ActorNumber;
            // Set to -1 when there is no master client, so no real actor matches it.
            int hostActor = PhotonNetwork.MasterClient != null ? PhotonNetwork.MasterClient.ActorNumber : -1;
            int senderActor = CurrentRpcSenderActorNumber;
            // Example: the host is actor 1, the object's owner is 1 and the RPC sender is 4, so
            // the spawn is credited to actor 4 if that player is found; otherwise it stays with
            // the host.
            if (creditedActor == hostActor && senderActor > 0 && senderActor != hostActor)
            {
                Photon.Realtime.Player senderOwner = GetNetPlayerByActor(senderActor);
                if (senderOwner != null)
                {
                    owner = senderOwner;
                    creditedActor = senderActor;
                }
            }

            // The origin is stored before tracing so ItemTrace can show it; without overwrite, an
            // origin that already exists is kept and only refreshed.
            Guid itemGuid = GetItemGuid(instantiatedObj);
            RememberItemOrigin(creditedActor, itemGuid);
            if (itemGuid != Guid.Empty) ItemNames[itemGuid] = ItemNameFor(itemGuid, instantiatedObj);   // keep the name: the object may be gone by the time it is dropped
            ItemTrace("spawn", creditedActor, ItemNameFor(itemGuid, instantiatedObj), itemGuid, "rpc sender " + senderActor);

            float now = Time.time;
            // Each Item component is tagged by its Unity instance ID with the creator and time, so
            // MonitorItemInstanceData can still attribute it within 30 seconds when no non-host
            // RPC sender is present.
            foreach (var item in instantiatedObj.GetComponentsInChildren<Item>(true))
            {
                RecentItemInstanceCreators[item.GetInstanceID()] = new ItemOriginRecord
                {
                    ActorNumber = creditedActor,
                    LastSeenAt = now
                };
                // Items stored in this item's backpack data get the same origin and a ten-second
                // ignore window.
                RememberBackpackContents(GetItemInstanceData(item), creditedActor);
            }

            // Records older than 30 seconds are pruned on every spawn; keys are gathered first
            // because a Dictionary cannot be changed while it is being enumerated.
            var keysToRemove = new List<int>();
            foreach (var kvp in RecentItemInstanceCreators)
                if (now - kvp.Value.LastSeenAt > 30f)
                    keysToRemove.Add(kvp.Key);
            foreach (var key in keysToRemove) RecentItemInstanceCreators.Remove(key);

            // With a plugin instance the activity record is deferred by a coroutine so backpack
            // data arriving shortly after can be seen; without one it is recorded now, unless the
            // item is already known backpack content.
            if (Instance != null)
                Instance.StartCoroutine(RecordSpawnAfterBackpackData(owner, creditedActor, instantiatedObj, now));
            else if (!IsRecentBackpackContent(itemGuid))
                RecordItemActivity(GetOrCreatePlayerData(owner), creditedActor, instantiatedObj, true, now);
        }

        /// <summary>
        /// Waits 0.15 s, re-reads backpack contents that may have been filled in since the spawn,
        /// then records the spawn only if the object still exists and is not itself recent backpack
        /// content. eventTime is the original spawn time, not the time after the wait.
        /// </summary>
        private static IEnumerator RecordSpawnAfterBackpackData(Photon.Realtime.Player owner, int actorNum, GameObject spawnedObject, float eventTime)
        {
            yield return new WaitForSeconds(0.15f);
            // Unity's overloaded equality makes a destroyed object compare equal to null, so an
            // object destroyed during the wait stops here.
            if (spawnedObject == null) yield break;

            foreach (var item in spawnedObject.GetComponentsInChildren<Item>(true))
                RememberBackpackContents(GetItemInstanceData(item), actorNum);
            if (IsRecentBackpackContent(GetItemGuid(spawnedObject))) yield break;

            PlayerData data = GetOrCreatePlayerData(owner);
            RecordItemActivity(data, actorNum, spawnedObject, true, eventTime);
        }

        /// <summary>
        /// Reads the guid field by reflection; null data, a missing field or a non-Guid value all
        /// give Guid.Empty, which every caller treats as an item with no identity.
        /// </summary>
        private static Guid GetItemGuid(ItemInstanceData instanceData)
        {
            if (instanceData == null) return Guid.Empty;
            var guidField = AccessTools.Field(typeof(ItemInstanceData), "guid");
            return guidField?.GetValue(instanceData) is Guid guid ? guid : Guid.Empty;
        }

        private static Guid GetItemGuid(GameObject itemObject)
        {
            if (itemObject == null) return Guid.Empty;
            // Prefers an Item on the root, then the first one found among children, inactive ones
            // included.
            Item item = itemObject.GetComponent<Item>() ?? itemObject.GetComponentInChildren<Item>(true);
            return item == null ? Guid.Empty : GetItemGuid(GetItemInstanceData(item));
        }

        private static ItemInstanceData GetItemInstanceData(Item item)
        {
            // Gives null if the field is absent or holds something other than ItemInstanceData.
            var dataField = AccessTools.Field(typeof(Item), "data");
            return dataField?.GetValue(item) as ItemInstanceData;
        }

        /// <summary>
        /// Runs when an Item receives instance data; it decides who created the item, caches its
        /// name and passes the same origin on to any backpack contents.
        /// </summary>
        public static void MonitorItemInstanceData(Item item, ItemInstanceData instanceData)
        {
            if (item == null || instanceData == null) return;

            try
            {
                Guid itemGuid = GetItemGuid(instanceData);
                int senderActor = CurrentRpcSenderActorNumber;
                int masterActor = PhotonNetwork.MasterClient != null ? PhotonNetwork.MasterClient.ActorNumber : -1;

                // Attribute to a non-host RPC sender, else to a recently recorded creator of this instance,
                // else (without overwriting a known origin) to the owner of the item's view.
                PhotonView view = AccessTools.Field(typeof(Item), "view")?.GetValue(item) as PhotonView;
                // Stays 0 when no source applies, and RememberItemOrigin ignores actor 0, so
                // nothing is recorded in that case.
                int creditedActor = 0;
                bool overwriteOrigin = false;
                // A non-host sender and a spawn record no more than 30 s old both replace an
                // existing origin; the view owner only fills one in when none is known. Example: a
                // record 12 s old wins, while one 31 s old is skipped and the view owner is used.
                if (senderActor > 0 && senderActor != masterActor)
                {
                    creditedActor = senderActor;
                    overwriteOrigin = true;
                }
                else if (RecentItemInstanceCreators.TryGetValue(item.GetInstanceID(), out ItemOriginRecord receivedRecord)
                    && receivedRecord != null
                    && Time.time - receivedRecord.LastSeenAt <= 30f)
                {
                    creditedActor = receivedRecord.ActorNumber;
                    overwriteOrigin = true;
                }
                else if (view?.Owner != null)
                {
                    creditedActor = view.Owner.ActorNumber;
                }

                RememberItemOrigin(creditedActor, itemGuid, overwriteOrigin);
                // The name is cached here too, so later drop and inventory lines can still name
                // the item after its object is destroyed.
                if (itemGuid != Guid.Empty) ItemNames[itemGuid] = item.gameObject.name.Replace("(Clone)", "").Trim();
                RememberBackpackContents(instanceData, creditedActor, overwriteOrigin);
            }
            catch { }
        }

        /// <summary>
        /// Gives every Guid stored in this item's backpack data a ten-second ignore window and the
        /// given origin; with overwrite false an existing origin is only refreshed.
        /// </summary>
        private static void RememberBackpackContents(ItemInstanceData instanceData, int originActor, bool overwrite = false)
        {
            float now = Time.time;
            foreach (Guid guid in GetBackpackContentGuids(instanceData))
            {
                BackpackContentIgnoreUntil[guid] = now + 10f;
                RememberItemOrigin(originActor, guid, overwrite);
            }
        }

        /// <summary>
        /// Reads the contents of the player's backpack slot; gives an empty set when there is no
        /// player or no slot.
        /// </summary>
        private static HashSet<Guid> GetBackpackContentGuids(Player player)
        {
            return player != null && player.backpackSlot != null
                ? GetBackpackContentGuids(player.backpackSlot.data)
                : new HashSet<Guid>();
        }

        /// <summary>
        /// Finds the generic two-parameter TryGetDataEntry by reflection, calls it as
        /// TryGetDataEntry&lt;BackpackData&gt; with key value 7, and collects the Guids of occupied
        /// item slots. Any reflection or invoke failure yields an empty set instead of an error.
        /// </summary>
        private static HashSet<Guid> GetBackpackContentGuids(ItemInstanceData instanceData)
        {
            var result = new HashSet<Guid>();
            if (instanceData == null) return result;

            try
            {
                var method = typeof(ItemInstanceData).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(method => method.Name == "TryGetDataEntry" && method.IsGenericMethodDefinition && method.GetParameters().Length == 2);
                if (method == null) return result;

                Type enumType = method.GetParameters()[0].ParameterType;
                // The key is built as an enum value when the parameter type is an enum and
                // converted to that type otherwise, so the call matches whatever key type the
                // method declares.
                object dataKey = enumType.IsEnum ? Enum.ToObject(enumType, BackpackDataEntryKey) : Convert.ChangeType(BackpackDataEntryKey, enumType);
                // Reflection writes the out value back into the argument array, so the
                // BackpackData arrives in the second element after Invoke.
                var arguments = new object[] { dataKey, null };
                var typedMethod = method.MakeGenericMethod(typeof(BackpackData));
                // Stops unless the call returned true and actually produced a value.
                if (!(typedMethod.Invoke(instanceData, arguments) is bool found && found) || arguments[1] == null) return result;

                FieldInfo itemSlotsField = AccessTools.Field(typeof(BackpackData), "itemSlots");
                var itemSlots = itemSlotsField?.GetValue(arguments[1]) as IEnumerable;
                if (itemSlots == null) return result;

                foreach (object slot in itemSlots)
                {
                    if (slot is ItemSlot itemSlot) AddInventoryItemGuid(result, itemSlot);
                }
            }
            catch { }

            return result;
        }

        /// <summary>
        /// True while a Guid is inside its ignore window; an expired entry is removed by the read
        /// that finds it expired. Example: marked at t=100, it is ignored up to t=110 inclusive and
        /// cleared at t=110.1.
        /// </summary>
        private static bool IsRecentBackpackContent(Guid guid)
        {
            if (guid == Guid.Empty || !BackpackContentIgnoreUntil.TryGetValue(guid, out float expiresAt)) return false;
            if (Time.time <= expiresAt) return true;

            BackpackContentIgnoreUntil.Remove(guid);
            return false;
        }

        /// <summary>
        /// Without overwrite the first recorded actor is kept and only its LastSeenAt is refreshed;
        /// with overwrite the record is replaced. Non-positive actors and empty Guids are ignored.
        /// </summary>
        private static void RememberItemOrigin(int actorNum, Guid guid, bool overwrite = false)
        {
            if (actorNum <= 0 || guid == Guid.Empty) return;

            float now = Time.time;
            if (!overwrite && ItemOrigins.TryGetValue(guid, out ItemOriginRecord record) && record != null)
            {
                record.LastSeenAt = now;
                return;
            }

            ItemOrigins[guid] = new ItemOriginRecord { ActorNumber = actorNum, LastSeenAt = now };

            // Pruning only runs when a record is written, and drops entries untouched for more
            // than 1800 seconds, which is 30 minutes.
            var keysToRemove = new List<Guid>();
            foreach (var kvp in ItemOrigins)
            {
                if (now - kvp.Value.LastSeenAt > 1800f)
                    keysToRemove.Add(kvp.Key);
            }

            foreach (var key in keysToRemove) ItemOrigins.Remove(key);
        }

        /// <summary>
        /// Reads an origin without refreshing it; a record older than 1800 seconds is deleted and
        /// reported as missing, matching the pruning in RememberItemOrigin.
        /// </summary>
        private static bool TryGetItemOrigin(Guid guid, out int actorNum)
        {
            actorNum = 0;
            if (guid == Guid.Empty || !ItemOrigins.TryGetValue(guid, out ItemOriginRecord record) || record == null)
                return false;

            if (Time.time - record.LastSeenAt > 1800f)
            {
                ItemOrigins.Remove(guid);
                return false;
            }

            actorNum = record.ActorNumber;
            return actorNum > 0;
        }

        /// <summary>
        /// Moves the dropped item's origin to the dropper and clears any backpack ignore window on
        /// it, so a later pickup is credited to the dropper rather than the creator.
        /// </summary>
        public static void MonitorDrop(Photon.Realtime.Player owner, GameObject droppedObj)
        {
            if (owner == null || owner.ActorNumber <= 0) return;
            PlayerData data = GetOrCreatePlayerData(owner);

            if (droppedObj != null)
            {
                Guid droppedGuid = GetItemGuid(droppedObj);
                BackpackContentIgnoreUntil.Remove(droppedGuid);
                RememberItemOrigin(owner.ActorNumber, droppedGuid, true);
            }

            // A drop without an object is warned about at most once per second per player, with
            // LastItemDeleteLogTime as the throttle.
            if (droppedObj == null && Time.time - data.LastItemDeleteLogTime >= 1.0f)
            {
                data.LastItemDeleteLogTime = Time.time;
                Instance?.Logger.LogWarning($"Drop event from actor {owner.ActorNumber} did not expose the item object; the dropper is still tracked, but host item deletion is unavailable for this drop.");
            }

            RecordItemDropActivity(data, owner.ActorNumber, droppedObj);
        }

        /// <summary>
        /// Follows character, then data, then currentItem by reflection; a missing member, a null
        /// characterItems or any exception gives false.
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
        /// Reflects character, player, GetItemSlot(slotNumber) and IsEmpty(); true only when the
        /// slot exists and IsEmpty returned false, so a slot whose IsEmpty cannot be read counts as
        /// empty.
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
        /// Same reflection path as HasItemInDropSlot but returns the slot's data property; any
        /// missing step or exception gives null.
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

        /// <summary>
        /// Works out who made a character's drop and forwards it to MonitorDrop; an invalid drop
        /// does nothing.
        /// </summary>
        public static void MonitorDropFromCharacterItems(object characterItems, bool validDrop, ItemInstanceData droppedData = null)
        {
            if (!validDrop) return;
            try
            {
                object character = characterItems.GetType().GetField("character", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(characterItems);
                var typedCharacter = character as Character;
                // Uses the Character's photonView when the object is a Character, else a field
                // named view found by reflection.
                PhotonView view = typedCharacter != null ? ((MonoBehaviourPun)typedCharacter).photonView : null;
                if (view == null)
                    view = character?.GetType().GetField("view", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(character) as PhotonView;
                Photon.Realtime.Player owner = view != null ? view.Owner : null;

                // Without a view owner, a local character belongs to the local player; a non-host RPC sender
                // takes precedence over the view owner.
                if (owner == null && typedCharacter != null && typedCharacter.IsLocal)
                    owner = PhotonNetwork.LocalPlayer;
                int senderActor = CurrentRpcSenderActorNumber;
                int hostActor = PhotonNetwork.MasterClient != null ? PhotonNetwork.MasterClient.ActorNumber : -1;
                // The sender is looked up in the current player list; if they are no longer
                // present, the owner found above is kept.
                if (senderActor > 0 && senderActor != hostActor)
                {
                    Photon.Realtime.Player[] players = PhotonNetwork.PlayerList;
                    if (players != null)
                        foreach (Photon.Realtime.Player p in players)
                            if (p != null && p.ActorNumber == senderActor) { owner = p; break; }
                }

                if (owner == null) return;

                // When the slot data is known, the origin is moved to the dropper here, before any
                // object is found, so the move holds even if no object turns up.
                if (droppedData != null)
                {
                    Guid droppedGuid = GetItemGuid(droppedData);
                    ItemTrace("drop", owner.ActorNumber, ItemNameFor(droppedGuid, null), droppedGuid, "rpc sender " + senderActor);
                    RememberItemOrigin(owner.ActorNumber, droppedGuid, true);
                }
                else ItemTrace("drop", owner.ActorNumber, "?", Guid.Empty, "no item data, rpc sender " + senderActor);

                GameObject droppedObject = null;
                object droppedItems = characterItems.GetType().GetField("droppedItems", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(characterItems);
                if (droppedItems is IEnumerable droppedItemsList)
                {
                    // The last non-null entry in droppedItems wins, so with several dropped items
                    // only the final one reaches MonitorDrop.
                    foreach (object droppedItem in droppedItemsList)
                    {
                        switch (droppedItem)
                        {
                            case PhotonView droppedPhotonView when droppedPhotonView != null:
                                droppedObject = droppedPhotonView.gameObject;
                                break;
                            case Component droppedComponent when droppedComponent != null:
                                droppedObject = droppedComponent.gameObject;
                                break;
                            case GameObject droppedGameObject when droppedGameObject != null:
                                droppedObject = droppedGameObject;
                                break;
                        }
                    }
                }
                // droppedObject may still be null; MonitorDrop then records the drop and writes
                // its throttled warning.
                MonitorDrop(owner, droppedObject);
            }
            catch (Exception ex)
            {
                Debug.LogWarning("[BadScoutWatcher] Could not inspect dropped item: " + ex.Message);
            }
        }

        /// <summary>
        /// Collects Guids from every item slot plus the temporary full slot and the backpack slot;
        /// empty slots and Guid.Empty are skipped, and a duplicate Guid appears once.
        /// </summary>
        public static HashSet<Guid> CaptureInventoryItemGuids(Player player)
        {
            var result = new HashSet<Guid>();
            if (player == null) return result;

            if (player.itemSlots != null)
            {
                foreach (var slot in player.itemSlots)
                    AddInventoryItemGuid(result, slot);
            }

            AddInventoryItemGuid(result, player.tempFullSlot);
            AddInventoryItemGuid(result, player.backpackSlot);
            return result;
        }

        private static void AddInventoryItemGuid(HashSet<Guid> guids, ItemSlot slot)
        {
            if (slot == null || slot.IsEmpty()) return;
            Guid guid = GetItemGuid(slot.data);
            if (guid != Guid.Empty) guids.Add(guid);
        }

        /// <summary>
        /// Tries the view owner first, then maps a local character to the local player; a null
        /// result makes both inventory hooks return early.
        /// </summary>
        private static Photon.Realtime.Player GetInventoryOwner(Player player)
        {
            try
            {
                PhotonView view = typeof(Player).GetField("view", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(player) as PhotonView;
                if (view?.Owner != null) return view.Owner;
                if (player.character != null && player.character.IsLocal) return PhotonNetwork.LocalPlayer;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Runs only on the master client and only for a successful add. Backpack contents, whether
        /// recently marked or currently in this player's backpack, are skipped.
        /// </summary>
        public static void MonitorInventoryAdd(Player player, bool itemAdded, ItemInstanceData instanceData, ItemSlot resultSlot)
        {
            if (!itemAdded || player == null || !PhotonNetwork.IsMasterClient) return;

            Photon.Realtime.Player owner = GetInventoryOwner(player);
            if (owner == null || owner.ActorNumber <= 0) return;

            Guid guid = GetItemGuid(instanceData);
            // Falls back to the Guid in the resulting slot when the passed data has none.
            if (guid == Guid.Empty && resultSlot != null) guid = GetItemGuid(resultSlot.data);
            if (guid != Guid.Empty && (IsRecentBackpackContent(guid) || GetBackpackContentGuids(player).Contains(guid))) return;
            PlayerData recipientData = GetOrCreatePlayerData(owner);
            int senderActor = CurrentRpcSenderActorNumber;
            int masterActor = PhotonNetwork.MasterClient != null ? PhotonNetwork.MasterClient.ActorNumber : -1;
            // Only a real sender that is different from the current Master Client is eligible for blame.
            if (senderActor > 0 && senderActor != masterActor)
            {
                // A sender with tracked data is blamed directly, and a repeat of the same Guid
                // within 2 s is dropped; an empty Guid skips the repeat check and is still
                // recorded.
                PlayerData sender = GetPlayerDataByActor(senderActor);
                if (sender != null)
                {
                    if (guid != Guid.Empty && !TryMarkRecentInventoryGuid(guid)) return;
                    RecordAttributedInventoryChange(sender, senderActor, recipientData.PlayerName);
                    return;
                }
            }

            // Otherwise the stored origin decides who is credited.
            RecordInventoryAdditionByOrigin(guid, recipientData, owner.ActorNumber);
        }

        /// <summary>
        /// Runs only on non-host clients: compares the inventory after a sync with the set captured
        /// before it and credits each new Guid by its origin. The first call for each player only
        /// marks the baseline as set and records nothing.
        /// </summary>
        public static void MonitorInventorySync(Player player, HashSet<Guid> itemGuidsBeforeSync)
        {
            if (player == null || PhotonNetwork.IsMasterClient) return;

            Photon.Realtime.Player owner = GetInventoryOwner(player);
            if (owner == null || owner.ActorNumber <= 0) return;

            PlayerData recipientData = GetOrCreatePlayerData(owner);
            if (!recipientData.InventoryBaselineInitialized)
            {
                recipientData.InventoryBaselineInitialized = true;
                return;
            }

            HashSet<Guid> currentGuids = CaptureInventoryItemGuids(player);
            // A null before-set returns only after the baseline step, so the baseline still counts
            // as set.
            if (itemGuidsBeforeSync == null) return;

            foreach (Guid guid in currentGuids)
            {
                if (itemGuidsBeforeSync.Contains(guid)) continue;
                RecordInventoryAdditionByOrigin(guid, recipientData, owner.ActorNumber);
            }
        }

        /// <summary>
        /// Shared by both inventory paths: skips backpack contents and any Guid seen in the last 2
        /// s, empty Guids included, then traces the addition. It credits the origin actor, or
        /// records the addition as unattributed when there is no origin, the origin is the host, or
        /// the origin has no tracked data.
        /// </summary>
        private static void RecordInventoryAdditionByOrigin(Guid itemGuid, PlayerData recipientData, int recipientActorNum)
        {
            if (IsRecentBackpackContent(itemGuid)) return;
            if (!TryMarkRecentInventoryGuid(itemGuid)) return;
            ItemTrace("inventory+", recipientActorNum, ItemNameFor(itemGuid, null), itemGuid, "added to their inventory");

            if (!TryGetItemOrigin(itemGuid, out int originActor) ||
                (PhotonNetwork.MasterClient != null && originActor == PhotonNetwork.MasterClient.ActorNumber))
            {
                RecordUnattributedInventoryChange(recipientData, recipientActorNum);
                return;
            }

            PlayerData originData = GetPlayerDataByActor(originActor);
            if (originData == null)
            {
                RecordUnattributedInventoryChange(recipientData, recipientActorNum);
                return;
            }

            RecordAttributedInventoryChange(originData, originActor, recipientData.PlayerName);
        }

        /// <summary>
        /// Debounces each Guid: false for an empty Guid or one marked less than 2 s ago, otherwise
        /// it stamps the Guid and prunes older entries. Example: marked at t=10, a call at t=11.5
        /// returns false without restamping, while one at t=12 returns true.
        /// </summary>
        private static bool TryMarkRecentInventoryGuid(Guid itemGuid)
        {
            if (itemGuid == Guid.Empty) return false;

            float now = Time.time;
            if (RecentInventoryGuids.TryGetValue(itemGuid, out float seenAt) && now - seenAt < 2f) return false;

            RecentInventoryGuids[itemGuid] = now;
            var keysToRemove = new List<Guid>();
            foreach (var kvp in RecentInventoryGuids)
                if (now - kvp.Value > 2f)
                    keysToRemove.Add(kvp.Key);
            foreach (var key in keysToRemove) RecentInventoryGuids.Remove(key);
            return true;
        }
    }
}
