/*
 * Detects item floods and supports the mod scan. Item spawns, drops and inventory additions are
 * recorded per player as timestamps in queues that keep only the last half second. Once a queue
 * holds six or more entries, the code logs a warning, flags the player (no more than once every
 * six seconds, across all item-flood kinds) and, if item deletion is enabled, opens a short window
 * in which the player's recent and new items are removed. Every scoring path checks IsLagging
 * first, so hitches and high ping suppress detection. The mod-scan part binds its settings, lists
 * RPC method names found by reflection and groups known property keys by their capital prefix.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

namespace BadScoutWatcher
{
    public partial class BadScoutWatcherPlugin : BaseUnityPlugin, IInRoomCallbacks
    {
        /// <summary>
        /// Finds the Photon player behind a character's drop, records the dropped item's GUID as
        /// coming from that player, and passes the last dropped object to MonitorDrop. The
        /// character and its view are read by reflection, so a missing field gives a null owner
        /// rather than an exception.
        /// </summary>
        public static void MonitorDropFromCharacterItems(object characterItems, bool validDrop, ItemInstanceData droppedData = null)
        {
            if (!validDrop)
            {
                return;
            }

            try
            {
                var characterField = characterItems.GetType().GetField("character", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                var characterObj = characterField == null ? null : characterField.GetValue(characterItems);
                var dropCharacter = characterObj as Character;
                PhotonView ownerView = dropCharacter != null ? dropCharacter.photonView : null;
                // Covers a character object that is not a Character, or one whose photonView is
                // null, by reading its "view" field instead.
                if (ownerView == null && characterObj != null)
                {
                    var viewField = characterObj.GetType().GetField("view", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    ownerView = viewField == null ? null : viewField.GetValue(characterObj) as PhotonView;
                }

                Photon.Realtime.Player owner = ownerView == null ? null : ownerView.Owner;
                // A local character whose view has no owner is treated as the local player.
                if (owner == null && dropCharacter != null && dropCharacter.IsLocal)
                {
                    owner = PhotonNetwork.LocalPlayer;
                }

                int rpcSenderActorNumber = CurrentRpcSenderActorNumber;
                // With no master client the host number is -1, so any positive sender number
                // counts as a non-host sender.
                int hostActorNumber = PhotonNetwork.MasterClient == null ? -1 : PhotonNetwork.MasterClient.ActorNumber;
                // An RPC sent by the host never overrides the owner taken from the view, because
                // the host does not score itself.
                if (rpcSenderActorNumber > 0 && rpcSenderActorNumber != hostActorNumber && PhotonNetwork.PlayerList != null)
                {
                    // Prefer the RPC sender's actor, falling back to the view owner if it can't be matched.
                    foreach (Photon.Realtime.Player candidate in PhotonNetwork.PlayerList)
                    {
                        if (candidate != null && candidate.ActorNumber == rpcSenderActorNumber)
                        {
                            owner = candidate;
                            break;
                        }
                    }
                }

                // Without an owner nothing is traced or remembered, and MonitorDrop is not called.
                if (owner == null)
                {
                    return;
                }

                if (droppedData != null)
                {
                    Guid dropGuid = GetItemGuid(droppedData);
                    ItemTrace("drop", owner.ActorNumber, ItemNameFor(dropGuid, null), dropGuid, "rpc sender " + rpcSenderActorNumber);
                    // The remembered origin lets RecordInventoryAdditionByOrigin trace a later
                    // pickup of the same GUID back to this dropper through TryGetItemOrigin.
                    RememberItemOrigin(owner.ActorNumber, dropGuid, true);
                }
                else
                {
                    ItemTrace("drop", owner.ActorNumber, "?", Guid.Empty, "no item data, rpc sender " + rpcSenderActorNumber);
                }

                GameObject droppedObject = null;
                var droppedItemsField = characterItems.GetType().GetField("droppedItems", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                object droppedItemsObj = droppedItemsField == null ? null : droppedItemsField.GetValue(characterItems);
                if (droppedItemsObj is IEnumerable droppedItems)
                {
                    // Each usable entry overwrites droppedObject, so the last PhotonView,
                    // Component or GameObject in the list wins. Entries of other types keep the
                    // earlier value, and an empty or missing list passes null.
                    foreach (object item in droppedItems)
                    {
                        droppedObject = item switch
                        {
                            PhotonView view when view != null => view.gameObject,
                            Component component when component != null => component.gameObject,
                            GameObject gameObject when gameObject != null => gameObject,
                            _ => droppedObject
                        };
                    }
                }

                MonitorDrop(owner, droppedObject);
            }
            catch (Exception ex)
            {
                // Any reflection or lookup failure ends the method here, so MonitorDrop is skipped
                // for that drop.
                Debug.LogWarning($"[BadScoutWatcher] Could not inspect dropped item: {ex.Message}");
            }
        }

        /// <summary>
        /// Takes a snapshot of the GUIDs held in the regular slots, the temporary full slot and the
        /// backpack slot. MonitorInventorySync compares two such snapshots. A null player gives an
        /// empty set.
        /// </summary>
        public static HashSet<Guid> CaptureInventoryItemGuids(Player player)
        {
            var guids = new HashSet<Guid>();
            if (player == null)
            {
                return guids;
            }

            if (player.itemSlots != null)
            {
                foreach (var slot in player.itemSlots)
                {
                    AddInventoryItemGuid(guids, slot);
                }
            }

            AddInventoryItemGuid(guids, player.tempFullSlot);
            AddInventoryItemGuid(guids, player.backpackSlot);
            return guids;
        }

        private static void AddInventoryItemGuid(HashSet<Guid> guids, ItemSlot slot)
        {
            if (slot == null || slot.IsEmpty())
            {
                return;
            }

            Guid guid = GetItemGuid(slot.data);
            // Items with an empty GUID cannot be told apart, so they are left out of the snapshot.
            if (guid != Guid.Empty)
            {
                guids.Add(guid);
            }
        }

        /// <summary>
        /// Resolves the Photon player that owns an inventory: first through the owner of the
        /// reflected "view" field, then the local player if the character is local. Any reflection
        /// error is swallowed and the method returns null.
        /// </summary>
        private static Photon.Realtime.Player GetInventoryOwner(Player player)
        {
            try
            {
                var viewField = typeof(Player).GetField("view", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (viewField?.GetValue(player) is PhotonView view && view.Owner != null)
                {
                    return view.Owner;
                }

                if (player.character != null && player.character.IsLocal)
                {
                    return PhotonNetwork.LocalPlayer;
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Handles an item added to an inventory on the room host. When a non-host RPC sender is
        /// known and tracked, it is charged directly. Otherwise the item's recorded origin decides
        /// who is charged.
        /// </summary>
        public static void MonitorInventoryAdd(Player player, bool itemAdded, ItemInstanceData instanceData, ItemSlot resultSlot)
        {
            // Only the host handles additions here. Other clients detect additions by diffing
            // snapshots in MonitorInventorySync.
            if (!itemAdded || player == null || !PhotonNetwork.IsMasterClient)
            {
                return;
            }

            Photon.Realtime.Player owner = GetInventoryOwner(player);
            // Actor numbers of zero or below are not real room players, so they are not
            // attributed.
            if (owner == null || owner.ActorNumber <= 0)
            {
                return;
            }

            Guid instanceGuid = GetItemGuid(instanceData);
            // If the instance data carries no GUID, the GUID stored in the resulting slot is used
            // instead.
            if (instanceGuid == Guid.Empty && resultSlot != null)
            {
                instanceGuid = GetItemGuid(resultSlot.data);
            }
            if (instanceGuid != Guid.Empty)
            {
                // Backpack content isn't dropped loot and shouldn't count toward the flood threshold.
                if (IsRecentBackpackContent(instanceGuid) || GetBackpackContentGuids(player).Contains(instanceGuid))
                {
                    return;
                }
            }

            // The recipient's record is created even when the sender is charged, because its name
            // appears in the sender's flood message.
            var recipientData = GetOrCreatePlayerData(owner);
            int rpcSenderActorNumber = CurrentRpcSenderActorNumber;
            int hostActorNumber = PhotonNetwork.MasterClient == null ? -1 : PhotonNetwork.MasterClient.ActorNumber;
            if (rpcSenderActorNumber > 0 && rpcSenderActorNumber != hostActorNumber)
            {
                // An unknown sender actor falls through to attribution by origin below.
                var sourceData = GetPlayerDataByActor(rpcSenderActorNumber);
                if (sourceData != null)
                {
                    // A repeat of the same GUID within two seconds is dropped. An addition with no
                    // GUID skips this check and is charged to the sender every time.
                    if (instanceGuid != Guid.Empty && !TryMarkRecentInventoryGuid(instanceGuid))
                    {
                        return;
                    }

                    RecordAttributedInventoryChange(sourceData, rpcSenderActorNumber, recipientData.PlayerName);
                    return;
                }
            }

            // An empty GUID reaching this call is rejected by TryMarkRecentInventoryGuid, so it is
            // never counted.
            RecordInventoryAdditionByOrigin(instanceGuid, recipientData, owner.ActorNumber);
        }

        /// <summary>
        /// Used on non-host clients, which do not get MonitorInventoryAdd. Each GUID present after
        /// a sync but not before it counts as an addition. For example, before {A, B} and after {B,
        /// C} records only C.
        /// </summary>
        public static void MonitorInventorySync(Player player, HashSet<Guid> itemGuidsBeforeSync)
        {
            if (player == null || PhotonNetwork.IsMasterClient)
            {
                return;
            }

            Photon.Realtime.Player owner = GetInventoryOwner(player);
            if (owner == null || owner.ActorNumber <= 0)
            {
                return;
            }

            var recipientData = GetOrCreatePlayerData(owner);
            // The first sync for a recipient sets the baseline and returns, so the items the
            // player already holds are not counted as a flood.
            if (!recipientData.InventoryBaselineInitialized)
            {
                recipientData.InventoryBaselineInitialized = true;
                return;
            }

            HashSet<Guid> itemGuidsAfterSync = CaptureInventoryItemGuids(player);
            if (itemGuidsBeforeSync == null)
            {
                return;
            }

            // GUIDs that were already in the snapshot taken before the sync are skipped. Only new
            // ones are passed on for attribution.
            foreach (Guid guid in itemGuidsAfterSync)
            {
                if (itemGuidsBeforeSync.Contains(guid))
                {
                    continue;
                }

                RecordInventoryAdditionByOrigin(guid, recipientData, owner.ActorNumber);
            }
        }

        /// <summary>
        /// Charges a new inventory item to the player who dropped it, or to the recipient's
        /// unattributed counter if no usable non-host source is known.
        /// </summary>
        private static void RecordInventoryAdditionByOrigin(Guid itemGuid, PlayerData recipientData, int recipientActorNum)
        {
            // Backpack content isn't dropped loot and must not count toward the flood threshold.
            if (IsRecentBackpackContent(itemGuid))
            {
                return;
            }

            // Shares its two-second dedup with MonitorInventoryAdd, so one item reported by both
            // paths is counted once.
            if (!TryMarkRecentInventoryGuid(itemGuid))
            {
                return;
            }

            ItemTrace("inventory+", recipientActorNum, ItemNameFor(itemGuid, null), itemGuid, "added to their inventory");
            // An unknown origin, or an origin that is the host, cannot be charged to anyone.
            if (!TryGetItemOrigin(itemGuid, out int sourceActorNum) || (PhotonNetwork.MasterClient != null && sourceActorNum == PhotonNetwork.MasterClient.ActorNumber))
            {
                RecordUnattributedInventoryChange(recipientData, recipientActorNum);
                return;
            }

            // An origin actor with no player record, for example one that has already left, is
            // also treated as unattributed.
            var sourceData = GetPlayerDataByActor(sourceActorNum);
            if (sourceData == null)
            {
                RecordUnattributedInventoryChange(recipientData, recipientActorNum);
                return;
            }

            RecordAttributedInventoryChange(sourceData, sourceActorNum, recipientData.PlayerName);
        }

        /// <summary>
        /// Returns true and stamps the GUID if it was not stamped within the last two seconds. For
        /// example, a GUID stamped at 10.0 returns false at 11.5 and true again at 12.1. An empty
        /// GUID always returns false.
        /// </summary>
        private static bool TryMarkRecentInventoryGuid(Guid itemGuid)
        {
            if (itemGuid == Guid.Empty)
            {
                return false;
            }

            float now = Time.time;
            // The check uses "less than 2" and the prune uses "more than 2", so an entry exactly
            // two seconds old no longer blocks but is not removed yet.
            if (RecentInventoryGuids.TryGetValue(itemGuid, out float loggedAt) && now - loggedAt < 2f)
            {
                return false;
            }

            RecentInventoryGuids[itemGuid] = now;
            // Stale stamps are collected first and removed afterwards, because a dictionary cannot
            // be changed while it is being enumerated.
            var expired = new List<Guid>();
            foreach (var entry in RecentInventoryGuids)
            {
                if (now - entry.Value > 2f)
                {
                    expired.Add(entry.Key);
                }
            }

            foreach (var expiredGuid in expired)
            {
                RecentInventoryGuids.Remove(expiredGuid);
            }

            return true;
        }

        /// <summary>
        /// Counts additions that could not be tied to a source. This only logs; nobody is flagged.
        /// </summary>
        private static void RecordUnattributedInventoryChange(PlayerData recipientData, int recipientActorNum)
        {
            float now = Time.time;
            recipientData.UnattributedInventoryTimes.Enqueue(now);
            PruneItemFloodWindow(recipientData.UnattributedInventoryTimes, now);

            // The warning needs six additions within the half-second window and is limited to one
            // per second per recipient.
            if (recipientData.UnattributedInventoryTimes.Count < 6 || now - recipientData.LastInventoryThresholdLogTime < 1f)
            {
                return;
            }

            recipientData.LastInventoryThresholdLogTime = now;
            Instance?.Logger.LogWarning($"Inventory flood observed for recipient {recipientData.PlayerName} (actor {recipientActorNum}), but no non-host source actor could be confirmed. The recipient was not flagged.");
        }

        /// <summary>
        /// Counts items delivered by a source player to others. Six within half a second logs a
        /// warning (at most once a second) and flags the source (at most once every six seconds).
        /// </summary>
        private static void RecordAttributedInventoryChange(PlayerData sourceData, int sourceActorNum, string recipientName)
        {
            // Nothing is scored for the host, or while a hitch or high ping is in effect.
            if (IsRoomHost(sourceActorNum) || IsLagging())
            {
                return;
            }

            float now = Time.time;
            if (!sourceData.InventoryActivityObserved)
            {
                sourceData.InventoryActivityObserved = true;
                Instance?.Logger.LogInfo($"Inventory flood attribution observed item origins from {sourceData.PlayerName} (actor {sourceActorNum}).");
            }

            sourceData.InventoryAddTimes.Enqueue(now);
            PruneItemFloodWindow(sourceData.InventoryAddTimes, now);
            // The count mirrors the pruned queue, so it already excludes entries older than half a
            // second.
            sourceData.InventoryAddedItemsCount = sourceData.InventoryAddTimes.Count;

            if (sourceData.InventoryAddedItemsCount < 6)
            {
                return;
            }

            if (now - sourceData.LastInventoryThresholdLogTime >= 1f)
            {
                sourceData.LastInventoryThresholdLogTime = now;
                Instance?.Logger.LogWarning($"Inventory flood attributed to {sourceData.PlayerName} (actor {sourceActorNum}): {sourceData.InventoryAddedItemsCount} items delivered to {recipientName} within {POLL_INTERVAL * 2500f:F0} ms.");
            }

            // LastItemFloodFlagTime is also used by spawn, drop and sustained-item flags, so one
            // flag of any kind silences the others for six seconds.
            if (now - sourceData.LastItemFloodFlagTime >= 6f)
            {
                sourceData.LastItemFloodFlagTime = now;
                FlagOriginal("ItemFlood", sourceActorNum, sourceData.PlayerName, sourceData.PlayerId, "Item Flood", "High risk", $"{sourceData.InventoryAddedItemsCount} inventory additions in {POLL_INTERVAL * 2500f:F0} ms (to {recipientName})");
            }
        }

        /// <summary>
        /// Records one item spawned by a player, then runs the flood checks. Passing scorePlayer
        /// false still tracks the item and can still trigger deletion, but skips the sustained-item
        /// check and flagging. Items with no GameObject are ignored.
        /// </summary>
        private static void RecordItemActivity(PlayerData p, int actorNum, GameObject itemObject, bool scorePlayer = true, float eventTime = -1f)
        {
            if (itemObject == null)
            {
                return;
            }

            if (IsRoomHost(actorNum) || IsLagging())
            {
                return;
            }

            // Backpack content is not dropped loot; skip it.
            if (IsRecentBackpackContent(GetItemGuid(itemObject)))
            {
                return;
            }

            float now = Time.time;
            // A caller may pass an earlier event time. That time goes into the spawn window, while
            // dedup and deletion tracking use the current time.
            float eventTimestamp = eventTime >= 0f ? eventTime : now;
            int instanceId = itemObject.GetInstanceID();
            // The same object reported again within two seconds is counted once.
            if (p.RecentItemInstanceIds.TryGetValue(instanceId, out float loggedAt) && now - loggedAt < 2f)
            {
                return;
            }

            p.RecentItemInstanceIds[instanceId] = now;

            // Drops dedup stamps older than two seconds, so the dictionary holds only recent
            // objects.
            var expired = new List<int>();
            foreach (var entry in p.RecentItemInstanceIds)
            {
                if (now - entry.Value > 2f)
                {
                    expired.Add(entry.Key);
                }
            }

            foreach (int expiredKey in expired)
            {
                p.RecentItemInstanceIds.Remove(expiredKey);
            }

            if (!p.ItemActivityObserved)
            {
                p.ItemActivityObserved = true;
                Instance?.Logger.LogInfo($"Item-spawn monitoring observed a PEAK item for {p.PlayerName} (actor {actorNum}).");
            }

            // Only queue entries at least half a second older than the event time are pruned. With
            // events at 0.1, 0.3 and 0.55, the 0.55 event removes 0.1 and keeps 0.3.
            p.ItemSpawnTimes.Enqueue(eventTimestamp);
            PruneItemFloodWindow(p.ItemSpawnTimes, eventTimestamp);
            p.SpawnedItemsCount = p.ItemSpawnTimes.Count;

            // The item is tracked before the active-window check, so an item that arrives during a
            // deletion window is removed at once. Its marker in FloodDeletedItemIds then stops
            // StartFloodDeletion from deleting it again.
            TrackFloodItem(p, itemObject, now);
            if (IsFloodDeleteActive(p, now))
            {
                ExtendFloodDeletion(p, actorNum, itemObject, now);
            }

            if (scorePlayer)
            {
                CheckSustainedSameItem(p, actorNum, itemObject, eventTimestamp);
            }

            // Six or more spawns within the half-second window count as a flood.
            if (p.SpawnedItemsCount < 6)
            {
                return;
            }

            HandleItemFloodResponse(p, actorNum, p.SpawnedItemsCount, $"{p.SpawnedItemsCount} item spawns in {POLL_INTERVAL * 2500f:F0} ms", itemObject, $"Item-spam threshold reached for actor {actorNum}", scorePlayer);
        }

        // Tracks the rate of one item type over ten seconds, catching a spawner that repeats
        // the same item too slowly for the burst detector. Gliders, parasols, passports and
        // backpacks are excluded.
        private static void CheckSustainedSameItem(PlayerData p, int actorNum, GameObject itemObject, float now)
        {
            // The exclusion check ignores case, but the per-name queue is keyed by the exact name,
            // so names that differ only in case are counted separately.
            string itemName = ItemNameFor(GetItemGuid(itemObject), itemObject);
            string itemNameKey = itemName.ToLowerInvariant();
            bool excluded = itemNameKey.Contains("glider") || itemNameKey.Contains("parasol") ||
                itemNameKey.Contains("passport") || itemNameKey.Contains("backpack");
            // A name of "?" means the item could not be named, so it is not counted.
            if (excluded || itemName == "?")
            {
                return;
            }

            if (!p.SameItemSpawnTimes.TryGetValue(itemName, out var times))
            {
                times = new Queue<float>();
                p.SameItemSpawnTimes[itemName] = times;
            }

            times.Enqueue(now);
            // Keeps spawns at most ten seconds old. For example, at 25.0 an entry at 15.0 stays
            // and one at 14.9 is removed.
            while (times.Count > 0 && now - times.Peek() > 10f)
            {
                times.Dequeue();
            }

            if (times.Count < SustainedSameItemCount)
            {
                return;
            }

            // Same six-second flag cooldown as the burst flags.
            if (now - p.LastItemFloodFlagTime < 6f)
            {
                return;
            }

            p.LastItemFloodFlagTime = now;
            FlagOriginal("ItemFlood", actorNum, p.PlayerName, p.PlayerId, "Item Spam", "High risk", $"{times.Count} x {itemName} created in {10f:F0} s");
            // Besides the flag, the event is also reported as a mod signal for this actor.
            NoteModSignal(actorNum, null, "item spawner behaviour (unlisted mod suspected)");
        }

        // Drop analog of RecordItemActivity.
        private static void RecordItemDropActivity(PlayerData p, int actorNum, GameObject droppedObject)
        {
            if (IsRoomHost(actorNum) || IsLagging())
            {
                return;
            }

            // Re-firing the same drop object is not a new drop event.
            float now = Time.time;
            // A drop with no object is still counted toward the flood window, but it cannot be
            // deduplicated, tracked or deleted.
            if (droppedObject != null)
            {
                int instanceId = droppedObject.GetInstanceID();
                // A repeat of the same object within one poll interval is ignored. Stamps are kept
                // for two seconds before pruning.
                if (p.RecentItemDropIds.TryGetValue(instanceId, out float loggedAt) && now - loggedAt < POLL_INTERVAL)
                {
                    return;
                }

                p.RecentItemDropIds[instanceId] = now;
                var expired = new List<int>();
                foreach (var entry in p.RecentItemDropIds)
                {
                    if (now - entry.Value > 2f)
                    {
                        expired.Add(entry.Key);
                    }
                }

                foreach (int expiredKey in expired)
                {
                    p.RecentItemDropIds.Remove(expiredKey);
                }
            }

            p.ItemDropTimes.Enqueue(now);
            PruneItemFloodWindow(p.ItemDropTimes, now);
            p.DroppedItemsCount = p.ItemDropTimes.Count;

            // TrackFloodItem ignores null, but ExtendFloodDeletion still pushes the window end
            // forward even when there is no object to remove.
            TrackFloodItem(p, droppedObject, now);
            if (IsFloodDeleteActive(p, now))
            {
                ExtendFloodDeletion(p, actorNum, droppedObject, now);
            }

            // Six drops within half a second cross the threshold. Drops always score, unlike
            // spawns.
            if (p.DroppedItemsCount < 6)
            {
                return;
            }

            HandleItemFloodResponse(p, actorNum, p.DroppedItemsCount, $"{p.DroppedItemsCount} item drops in {POLL_INTERVAL * 2500f:F0} ms", droppedObject, $"Item-drop flood threshold reached for actor {actorNum}", true);
        }

        /// <summary>
        /// Common reaction once a threshold is reached: a rate-limited warning, an optional flag,
        /// and either the start of deletion or a one-per-second note on why nothing was removed.
        /// </summary>
        private static void HandleItemFloodResponse(PlayerData p, int actorNum, int eventCount, string description, GameObject itemObject, string logPrefix, bool scorePlayer)
        {
            float now = Time.time;
            if (now - p.LastItemThresholdLogTime >= 1f)
            {
                p.LastItemThresholdLogTime = now;
                Instance?.Logger.LogWarning($"{logPrefix}: {eventCount} item events within {POLL_INTERVAL * 2500f:F0} ms.");
            }

            // With scorePlayer false the player is not flagged, but deletion below can still
            // start.
            if (scorePlayer && now - p.LastItemFloodFlagTime >= 6f)
            {
                p.LastItemFloodFlagTime = now;
                FlagOriginal("ItemFlood", actorNum, p.PlayerName, p.PlayerId, "Item Flood", "High risk", description);
            }

            // A missing config entry is treated as deletion disabled.
            bool canDelete = ConfigItemDeletion != null && ConfigItemDeletion.Value;
            if (canDelete && !p.IsTrusted)
            {
                StartFloodDeletion(p, actorNum, now);
            }
            else if (now - p.LastItemDeleteLogTime >= 1f)
            {
                // LastItemDeleteLogTime is also used by DeleteFloodItem, so the removal messages
                // and these notes share the one-per-second limit.
                p.LastItemDeleteLogTime = now;
                Instance?.Logger.LogWarning(canDelete
                    ? $"Item flood from actor {actorNum} was detected, but the player is trusted, so nothing was removed."
                    : $"Item flood from actor {actorNum} was detected, but Anti-Item Flooding is disabled.");
            }
        }

        // Keeps the player's items from the last half second as deletion candidates
        // during a flood window.
        private static void TrackFloodItem(PlayerData p, GameObject itemObject, float now)
        {
            if (itemObject == null)
            {
                return;
            }

            // Keeps only items under half a second old, which matches the counting window, so
            // StartFloodDeletion removes exactly the items that made up the burst.
            p.RecentFloodItems.Enqueue(new FloodItemRef { Obj = itemObject, At = now });
            while (p.RecentFloodItems.Count > 0 && now - p.RecentFloodItems.Peek().At >= 0.5f)
            {
                p.RecentFloodItems.Dequeue();
            }
        }

        private static bool IsFloodDeleteActive(PlayerData p, float now)
        {
            // The window end alone is not enough: turning deletion off or trusting the player
            // during a window stops any further removals.
            return p.FloodDeleteUntil > 0f && now < p.FloodDeleteUntil && ConfigItemDeletion != null && ConfigItemDeletion.Value && !p.IsTrusted;
        }

        // Begins a flood-deletion window: everything recently tracked goes too.
        private static void StartFloodDeletion(PlayerData p, int actorNum, float now)
        {
            // Records whether a window was already open so that the start message is written once
            // per window, not at every new threshold hit.
            bool wasActive = p.FloodDeleteUntil > 0f && now < p.FloodDeleteUntil;
            // Every threshold hit pushes the window end half a second forward.
            p.FloodDeleteUntil = now + 0.5f;
            foreach (var candidate in p.RecentFloodItems)
            {
                DeleteFloodItem(p, actorNum, candidate.Obj);
            }

            // The candidates are cleared after removal. Objects that are hit again are skipped by
            // the FloodDeletedItemIds markers in DeleteFloodItem.
            p.RecentFloodItems.Clear();
            if (!wasActive)
            {
                Instance?.Logger.LogInfo($"Item-flood deletion started for {p.PlayerName} (actor {actorNum}).");
                LobbyLogger.Record("DELETE", $"{p.PlayerName} (actor {actorNum}) | item-flood deletion started");
            }
        }

        // Every newly spawned/dropped item from a flagging player during the window dies too.
        private static void ExtendFloodDeletion(PlayerData p, int actorNum, GameObject itemObject, float now)
        {
            // Each item that arrives during the window keeps it open for another half second, so a
            // steady stream of spam keeps being deleted.
            p.FloodDeleteUntil = now + 0.5f;
            DeleteFloodItem(p, actorNum, itemObject);
        }

        /// <summary>
        /// Removes one flood item at most once and adds it to the player's removal count. A removal
        /// that fails is neither counted nor logged.
        /// </summary>
        private static void DeleteFloodItem(PlayerData p, int actorNum, GameObject itemObject)
        {
            if (itemObject == null)
            {
                return;
            }

            int instanceId = itemObject.GetInstanceID();
            float now = Time.time;
            // The marker set is shared by all players and keyed by Unity instance id. It stops the
            // same object from being destroyed twice when both the start and the extension paths
            // reach it.
            if (FloodDeletedItemIds.ContainsKey(instanceId))
            {
                return;
            }

            FloodDeletedItemIds[instanceId] = now;

            // Markers are pruned only once there are more than 256 of them, and only those older
            // than five seconds are removed.
            if (FloodDeletedItemIds.Count > 256)
            {
                var expiredMarkerKeys = new List<int>();
                foreach (var entry in FloodDeletedItemIds)
                {
                    if (now - entry.Value > 5f)
                    {
                        expiredMarkerKeys.Add(entry.Key);
                    }
                }

                foreach (int expiredMarkerKey in expiredMarkerKeys)
                {
                    FloodDeletedItemIds.Remove(expiredMarkerKey);
                }
            }

            // The host state is read before the removal so the log message matches the kind of
            // removal that was attempted.
            bool wasMaster = PhotonNetwork.IsMasterClient;
            if (!TryDeleteFloodedItem(itemObject))
            {
                return;
            }

            p.FloodDeletedCount++;

            if (now - p.LastItemDeleteLogTime >= 1f)
            {
                p.LastItemDeleteLogTime = now;
                Instance?.Logger.LogInfo(wasMaster
                    ? $"Item flood from actor {actorNum}: removed spam item(s) for everyone."
                    : $"Item flood from actor {actorNum}: removed spam item(s) from your game only (only the host can remove them for everyone).");
            }
        }

        /// <summary>
        /// Sets lastLagAt whenever the real time between two calls exceeds LagHitchSeconds. It uses
        /// unscaled real time, so pausing or time scaling does not hide a hitch.
        /// </summary>
        private static void UpdateLagState()
        {
            float realtime = Time.realtimeSinceStartup;
            // The first call only sets lastUpdateRealtime, because there is no earlier call to
            // compare with.
            if (lastUpdateRealtime > 0f && realtime - lastUpdateRealtime > LagHitchSeconds)
            {
                lastLagAt = realtime;
            }

            lastUpdateRealtime = realtime;
        }

        // Activity alone must not score a player: a long game-freeze or a high ping can make
        // events look like a burst. Any event processed during such a hitch (or while the
        // ping is high) marks the window as dirty for two seconds.
        internal static bool IsLagging()
        {
            float now = Time.realtimeSinceStartup;
            // Also catches a stall that is still going on, when UpdateLagState has not run for
            // longer than the hitch limit.
            if (lastUpdateRealtime > 0f && now - lastUpdateRealtime > LagHitchSeconds)
            {
                lastLagAt = now;
            }

            try
            {
                // Ping errors are swallowed, so a failed ping check never prevents the lag check.
                if (PhotonNetwork.InRoom && PhotonNetwork.GetPing() > HighPingMs)
                {
                    lastLagAt = now;
                }
            }
            catch
            {
            }

            // Any lag stamp less than two seconds old counts as lagging. For example, a hitch
            // stamped at 100.0 suppresses scoring until 102.0.
            bool lagging = now - lastLagAt < 2f;
            // The reason text is high ping when ping is over the limit right now, and a game hitch
            // otherwise.
            LagStateChanged(lagging, PhotonNetwork.InRoom && PhotonNetwork.GetPing() > HighPingMs ? $"ping over {HighPingMs} ms" : "game hitch");
            return lagging;
        }

        private static bool IsRoomHost(int actorNum)
        {
            // Returns false when there is no master client, so every actor is then scored.
            return PhotonNetwork.MasterClient != null && PhotonNetwork.MasterClient.ActorNumber == actorNum;
        }

        private static void PruneItemFloodWindow(Queue<float> eventTimes, float now)
        {
            // Removes entries that are half a second old or older, so the window is strictly under
            // half a second. With now at 1.0, an entry at 0.5 is removed and one at 0.51 is kept.
            while (eventTimes.Count > 0 && now - eventTimes.Peek() >= 0.5f)
            {
                eventTimes.Dequeue();
            }
        }

        /// <summary>
        /// Prunes every player's windows and refreshes their counts, so counts fall back without
        /// new events. It also closes expired deletion windows and logs each one's total.
        /// </summary>
        private static void ResetExpiredItemFloodWindows()
        {
            float now = Time.time;
            foreach (var p in Players.Values)
            {
                if (p == null)
                {
                    continue;
                }

                PruneItemFloodWindow(p.ItemSpawnTimes, now);
                p.SpawnedItemsCount = p.ItemSpawnTimes.Count;
                PruneItemFloodWindow(p.ItemDropTimes, now);
                p.DroppedItemsCount = p.ItemDropTimes.Count;
                PruneItemFloodWindow(p.InventoryAddTimes, now);
                p.InventoryAddedItemsCount = p.InventoryAddTimes.Count;
                // This queue has no count field. RecordUnattributedInventoryChange reads its Count
                // directly.
                PruneItemFloodWindow(p.UnattributedInventoryTimes, now);
                while (p.RecentFloodItems.Count > 0 && now - p.RecentFloodItems.Peek().At >= 0.5f)
                {
                    p.RecentFloodItems.Dequeue();
                }

                if (p.FloodDeleteUntil > 0f && now >= p.FloodDeleteUntil)
                {
                    // A value of -1 marks no active window. Every check requires the value to be
                    // above zero.
                    p.FloodDeleteUntil = -1f;
                    Instance?.Logger.LogInfo($"Item-flood deletion ended for {p.PlayerName} (actor {p.ActorNumber}): {p.FloodDeletedCount} item(s) removed.");
                    LobbyLogger.Record("DELETE", $"{p.PlayerName} (actor {p.ActorNumber}) | item-flood deletion ended, {p.FloodDeletedCount} item(s) removed");
                    // The total is reset so the next window reports only its own removals.
                    p.FloodDeletedCount = 0;
                }
            }
        }

        // Removes a flooded item. Only the room host can remove a networked object for
        // everyone; for non-host users the spam is removed from their own game only (the
        // method still returns true, so callers keep counting "items removed").
        private static bool TryDeleteFloodedItem(GameObject itemObject)
        {
            if (itemObject == null || !PhotonNetwork.InRoom)
            {
                return false;
            }

            // The PhotonView may sit on a child object. Inactive children are searched too.
            PhotonView spawnedView = itemObject.GetComponent<PhotonView>() ?? itemObject.GetComponentInChildren<PhotonView>(true);
            if (!PhotonNetwork.IsMasterClient || spawnedView == null)
            {
                // Without a view, only the item's own GameObject is destroyed. With a view, the
                // view's GameObject is destroyed, which may be a child of the item.
                UnityEngine.Object.Destroy(spawnedView != null ? spawnedView.gameObject : itemObject);
                return true;
            }
            try
            {
                // A network destroy throws for objects the caller cannot remove. That error
                // returns false below, so the item is not counted.
                PhotonNetwork.Destroy(spawnedView.gameObject);
                if (Instance != null)
                {
                    // The check runs a frame later, because the object is not gone right after the
                    // destroy call.
                    Instance.StartCoroutine(VerifyFloodItemRemoval(spawnedView));
                }

                return true;
            }
            catch (Exception ex)
            {
                Instance?.Logger.LogWarning($"Network removal of spam item failed: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Waits one frame, then warns if the item still exists. Unity compares destroyed objects
        /// as null, so a removed item passes this check quietly.
        /// </summary>
        private static IEnumerator VerifyFloodItemRemoval(PhotonView spawnedView)
        {
            yield return null;

            if (spawnedView != null && spawnedView.gameObject != null)
            {
                Instance?.Logger.LogWarning("Photon did not remove the spam item after the destroy request; check the room host and item ownership.");
            }
        }

        /// <summary>
        /// Binds the three mod-scan settings under the "Mod Scan" section. All default to on.
        /// </summary>
        private void BindModScanConfig()
        {
            ConfigModScan = Config.Bind("Mod Scan", "Enabled", true, "Show which mods other players seem to have (from the network data their game sends) and list your own mods.");
            ConfigReportCheatMods = Config.Bind("Mod Scan", "ReportCheatMods", true, "Show a notice and write a log line when another player's game carries the marker of a known cheat or admin-console mod (Cherry, Atlas, PEAK-MX, PeakConsole). Information only: nobody is flagged or kicked for it. Use the Blacklist to keep them out.");
            ConfigShareMods = Config.Bind("Mod Scan", "ShareMyMods", true, "Tell other BadScoutWatcher users which mods you have (names and versions, nothing else) so they see an exact list. Everyone in the lobby can read it. Turn off to keep your mod list private.");
        }

        private static bool ModScanOn
        {
            // Before the settings are bound the scan counts as enabled.
            get => ConfigModScan == null || ConfigModScan.Value;
        }

        /// <summary>
        /// Returns the assembly's types, keeping the types that did load when some fail. Any other
        /// failure gives an empty list instead of an error.
        /// </summary>
        private static IEnumerable<Type> SafeTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException rle)
            {
                return rle.Types.Where(t => t != null);
            }
            catch
            {
                return new Type[0];
            }
        }

        /// <summary>
        /// Lazily yields the name of every method, of any visibility and static or instance, that
        /// is declared on each type and marked with PunRPC. Types and methods whose reflection
        /// throws are skipped. The same name can appear more than once.
        /// </summary>
        private static IEnumerable<string> RpcNamesOf(Assembly assembly)
        {
            foreach (var type in SafeTypes(assembly))
            {
                MethodInfo[] methods;
                try
                {
                    // DeclaredOnly stops an inherited RPC from being listed again for every
                    // subclass.
                    methods = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly);
                }
                catch
                {
                    continue;
                }

                foreach (var method in methods)
                {
                    bool isRpc;
                    try
                    {
                        // The attribute check only looks at the method itself, not at base
                        // declarations.
                        isRpc = method.IsDefined(typeof(PunRPC), false);
                    }
                    catch
                    {
                        continue;
                    }

                    if (isRpc)
                    {
                        yield return method.Name;
                    }
                }
            }
        }

        // The leading run of capitals of a property key, if it looks like a mod prefix ("CW" in "CWSize").
        private static string CapitalPrefix(string key)
        {
            // Counts the leading capitals. For example, "CWSize" gives 3, "Ab" gives 1.
            int index = 0;
            while (index < key.Length && char.IsUpper(key[index]))
            {
                index++;
            }

            // If there are more than two capitals and a lowercase letter follows, the last capital
            // starts the next word. "CWSize" becomes 2, while "ABSize" stays at 2 because the step
            // needs more than two.
            if (index < key.Length && index > 2 && char.IsLower(key[index]))
            {
                index--;
            }

            // Only prefixes of two to four letters count. "CWSize" gives "CW", an all-capital
            // "ABC" gives "ABC", and "ABCDEFx" (5 after the step) gives an empty string.
            return index >= 2 && index <= 4 ? key.Substring(0, index) : string.Empty;
        }

        // Maps a capital prefix to the mod that carries at least 90% of the known property
        // names using it, provided at least five names use that prefix.
        private static void BuildPropertyFamilies()
        {
            // The families are rebuilt from scratch each time, so entries removed from
            // KnownPropertyMods disappear.
            PropertyFamilies.Clear();
            var modsByPrefix = new Dictionary<string, Dictionary<string, int>>();
            foreach (var entry in KnownPropertyMods)
            {
                string prefix = CapitalPrefix(entry.Key);
                if (prefix.Length == 0)
                {
                    continue;
                }

                if (!modsByPrefix.TryGetValue(prefix, out var mods))
                {
                    modsByPrefix[prefix] = mods = new Dictionary<string, int>();
                }

                // Counts, per prefix, how many known property keys each mod name carries.
                mods[entry.Value] = mods.TryGetValue(entry.Value, out int count) ? count + 1 : 1;
            }

            foreach (var entry in modsByPrefix)
            {
                // The total includes every mod name, but "one of:" and "used by" entries cannot be
                // chosen as the best, so they only make the dominant share harder to reach.
                int total = 0;
                int best = 0;
                string bestName = "";
                foreach (var mod in entry.Value)
                {
                    total += mod.Value;
                    if (mod.Value > best && !mod.Key.StartsWith("one of:", StringComparison.Ordinal) && !mod.Key.StartsWith("used by", StringComparison.Ordinal))
                    {
                        best = mod.Value;
                        bestName = mod.Key;
                    }
                }

                // A prefix spread over several mods is not one mod's family.
                if (total < 5 || best * 10 < total * 9)
                {
                    continue;
                }

                // For example, a prefix with 10 keys and 9 of them from one mod passes, since 90
                // is not below 90. With 8 of 10 the prefix is skipped.
                PropertyFamilies[entry.Key] = bestName;
            }
        }
    }
}
