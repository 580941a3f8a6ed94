/*
 * Counts item spawns, drops and inventory deliveries per player in sliding half-second windows. It
 * flags senders who reach six events and, while deletion is enabled, removes the flooded items:
 * for everyone when this client is the master client, and locally otherwise. The recording methods
 * share PlayerData queues and timestamps with ResetExpiredItemFloodWindows, which prunes them and
 * ends expired deletion bursts; IsRoomHost and IsLagging gate every attributed count. A background
 * thread reads player property keys from the other installed plugin DLLs and hands them to
 * MergeLearnedKeys through learnedProps and learnedReady. MergeLearnedKeys merges those keys and
 * PunRPC names into the known-mod registries and report files, from which BuildPropertyFamilies
 * derives owners for key prefixes.
 */
using BepInEx;
using HarmonyLib;
using Photon.Pun;
using Photon.Realtime;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using System.IO;
using System.Threading;
using BepInEx.Configuration;
using BepInEx.Bootstrap;
using ExitGames.Client.Photon;

namespace BadScoutWatcher
{
    public partial class BadScoutWatcherPlugin : BaseUnityPlugin, IInRoomCallbacks
    {
        #region ITEM FLOOD

        /// <summary>
        /// Handles a delivery whose sender could not be identified. It is only counted and logged,
        /// never passed to FlagOriginal. The warning needs six times in the recipient's window and
        /// fires at most once per second, and LastInventoryThresholdLogTime is shared with the
        /// attributed path on the same PlayerData.
        /// </summary>
        private static void RecordUnattributedInventoryChange(PlayerData recipientData, int recipientActorNum)
        {
            float now = Time.time;
            recipientData.UnattributedInventoryTimes.Enqueue(now);
            // Pruning after the enqueue keeps only times less than 0.5 s old, so the count is the
            // number of deliveries in the last half second, this one included.
            PruneItemFloodWindow(recipientData.UnattributedInventoryTimes, now);

            if (recipientData.UnattributedInventoryTimes.Count >= ItemFloodTriggerCount &&
                now - recipientData.LastInventoryThresholdLogTime >= 1.0f)
            {
                recipientData.LastInventoryThresholdLogTime = now;
                Instance?.Logger.LogWarning(string.Format(
                    "Inventory flood observed for recipient {0} (actor {1}), but no non-host source actor could be confirmed. The recipient was not flagged.",
                    recipientData.PlayerName, recipientActorNum));
            }
        }

        /// <summary>
        /// Deliveries from the host or during lag return before anything is recorded, so they never
        /// enter the sender's window.
        /// </summary>
        private static void RecordAttributedInventoryChange(PlayerData sourceData, int sourceActorNum, string recipientName)
        {
            if (IsRoomHost(sourceActorNum) || IsLagging()) return;

            float now = Time.time;
            // A one-time info line per PlayerData showing that attribution is producing data.
            if (!sourceData.InventoryActivityObserved)
            {
                sourceData.InventoryActivityObserved = true;
                Instance?.Logger.LogInfo(string.Format(
                    "Inventory flood attribution observed item origins from {0} (actor {1}).",
                    sourceData.PlayerName, sourceActorNum));
            }

            sourceData.InventoryAddTimes.Enqueue(now);
            PruneItemFloodWindow(sourceData.InventoryAddTimes, now);
            // Mirrored into InventoryAddedItemsCount, which ResetExpiredItemFloodWindows also
            // refreshes so the count falls back after quiet periods.
            sourceData.InventoryAddedItemsCount = sourceData.InventoryAddTimes.Count;

            // Six deliveries inside 0.5 s are needed. For example, times 10.0, 10.1, 10.2, 10.3,
            // 10.4 and 10.45 s give six entries and continue. A sixth at 10.5 instead would find
            // 10.0 pruned (10.5 − 10.0 = 0.5) and stop at five.
            if (sourceData.InventoryAddedItemsCount < ItemFloodTriggerCount) return;

            if (now - sourceData.LastInventoryThresholdLogTime >= 1.0f)
            {
                sourceData.LastInventoryThresholdLogTime = now;
                Instance?.Logger.LogWarning(string.Format(
                    "Inventory flood attributed to {0} (actor {1}): {2} items delivered to {3} within {4:F0} ms.",
                    sourceData.PlayerName, sourceActorNum, sourceData.InventoryAddedItemsCount, recipientName, 500f));
            }

            // At most one flag per 6 s per sender. LastItemFloodFlagTime is shared with the spawn,
            // drop and same-item paths, so a flag from any of them starts the cooldown for all.
            if (now - sourceData.LastItemFloodFlagTime >= ItemFloodFlagCooldownSeconds)
            {
                sourceData.LastItemFloodFlagTime = now;
                FlagOriginal("ItemFlood", sourceActorNum, sourceData.PlayerName, sourceData.PlayerId,
                    "Item Flood", "High risk",
                    string.Format("{0} inventory additions in {1:F0} ms (to {2})",
                        sourceData.InventoryAddedItemsCount, 500f, recipientName));
            }
        }

        /// <summary>
        /// Counts a spawn for actorNum. An eventTime of zero or more is when the spawn happened and
        /// drives the window, while duplicate checks and flood tracking use the current time. With
        /// scorePlayer false the spawn still counts and can start deletion, but the same-item check
        /// and the flag are skipped.
        /// </summary>
        private static void RecordItemActivity(PlayerData p, int actorNum, GameObject itemObject, bool scorePlayer = true, float eventTime = -1f)
        {
            if (itemObject == null) return;

            // The room host is the authority: its own mods and scripted item objects are trusted and never count as a flood
            if (IsRoomHost(actorNum) || IsLagging()) return;

            // Ignore backpack contents; they would otherwise be counted as an item flood
            if (IsRecentBackpackContent(GetItemGuid(itemObject))) return;

            float now = Time.time;
            float spawnedAt = eventTime >= 0f ? eventTime : now;

            // The same spawn can reach us through more than one path; count it once
            int instanceId = itemObject.GetInstanceID();
            float lastRecorded;
            // An instance already recorded less than 2 s ago is ignored, which also means a
            // re-reported item never refreshes its own timestamp.
            if (p.RecentItemInstanceIds.TryGetValue(instanceId, out lastRecorded) && now - lastRecorded < 2f) return;
            p.RecentItemInstanceIds[instanceId] = now;
            // Entries older than 2 s are swept on every call, keeping the dictionary limited to
            // recently seen instances.
            var expiredInstanceIds = new List<int>();
            foreach (var kvp in p.RecentItemInstanceIds) if (now - kvp.Value > 2f) expiredInstanceIds.Add(kvp.Key);
            foreach (var id in expiredInstanceIds) p.RecentItemInstanceIds.Remove(id);

            // Log that item-monitoring is actually working, so silence in the log isn't mistaken for a problem
            if (!p.ItemActivityObserved)
            {
                p.ItemActivityObserved = true;
                Instance?.Logger.LogInfo(string.Format("Item-spawn monitoring observed a PEAK item for {0} (actor {1}).", p.PlayerName, actorNum));
            }

            // The window is pruned relative to spawnedAt, so an old eventTime measures the burst
            // around when the spawn happened rather than when it was reported.
            p.ItemSpawnTimes.Enqueue(spawnedAt);
            PruneItemFloodWindow(p.ItemSpawnTimes, spawnedAt);
            p.SpawnedItemsCount = p.ItemSpawnTimes.Count;

            // Tracking comes before the active check so that StartFloodDeletion can later remove
            // the items seen just before the threshold. If a burst is already running, this item
            // is removed at once and the burst is extended.
            TrackFloodItem(p, itemObject, now);
            if (IsFloodDeleteActive(p, now)) ExtendFloodDeletion(p, actorNum, itemObject, now);

            // Catches slower spam of a single item that never reaches six events in half a second.
            if (scorePlayer) CheckSustainedSameItem(p, actorNum, itemObject, spawnedAt);

            if (p.SpawnedItemsCount < ItemFloodTriggerCount) return;

            HandleItemFloodResponse(p, actorNum, p.SpawnedItemsCount,
                string.Format("{0} item spawns in {1:F0} ms", p.SpawnedItemsCount, 500f),
                itemObject, string.Format("Item-spam threshold reached for actor {0}", actorNum), scorePlayer);
        }

        /// <summary>
        /// Keeps a 10 s queue per item name and flags once it holds SustainedSameItemCount entries.
        /// Names containing glider, parasol, passport or backpack, and the unknown name "?", are
        /// never counted. Example: spawns of one name at 0, 3, 6, 9 and 12 s leave four entries at
        /// 12 s, since 12 − 0 exceeds 10.
        /// </summary>
        private static void CheckSustainedSameItem(PlayerData p, int actorNum, GameObject itemObject, float now)
        {
            string name = ItemNameFor(GetItemGuid(itemObject), itemObject);
            // Excluded by NAME too, not only by the exact backpack GUID
            string lowerName = name.ToLowerInvariant();
            if (lowerName.Contains("glider") || lowerName.Contains("parasol") || lowerName.Contains("passport") || lowerName.Contains("backpack") || name == "?") return;
            Queue<float> queue;
            if (!p.SameItemSpawnTimes.TryGetValue(name, out queue)) { queue = new Queue<float>(); p.SameItemSpawnTimes[name] = queue; }
            queue.Enqueue(now);
            while (queue.Count > 0 && now - queue.Peek() > SustainedWindowSeconds) queue.Dequeue();
            if (queue.Count < SustainedSameItemCount) return;
            // Shares the 6 s cooldown with the threshold flags, so one burst cannot produce both
            // kinds of flag together.
            if (now - p.LastItemFloodFlagTime < ItemFloodFlagCooldownSeconds) return;
            p.LastItemFloodFlagTime = now;
            FlagOriginal("ItemFlood", actorNum, p.PlayerName, p.PlayerId, "Item Spam", "High risk",
                string.Format("{0} x {1} created in {2:F0} s", queue.Count, name, SustainedWindowSeconds));
            NoteModSignal(actorNum, null, "item spawner behaviour (unlisted mod suspected)");
        }

        /// <summary>
        /// The drop counterpart of RecordItemActivity. A null droppedObject is still counted, just
        /// without the duplicate check, and TrackFloodItem and DeleteFloodItem return early on
        /// null.
        /// </summary>
        private static void RecordItemDropActivity(PlayerData p, int actorNum, GameObject droppedObject)
        {
            // The room host is the authority: its own mods and scripted item objects are trusted and never count as a flood
            if (IsRoomHost(actorNum) || IsLagging()) return;

            // The same dropped item can be reported through more than one path; don't count it more than once
            float now = Time.time;
            if (droppedObject != null)
            {
                int instanceId = droppedObject.GetInstanceID();
                float lastRecorded;
                // An instance reported again within 0.2 s is ignored. After recording,
                // entries older than 2 s are swept.
                if (p.RecentItemDropIds.TryGetValue(instanceId, out lastRecorded) && now - lastRecorded < 0.2f) return;
                p.RecentItemDropIds[instanceId] = now;
                var expired = new List<int>();
                foreach (var kvp in p.RecentItemDropIds) if (now - kvp.Value > 2f) expired.Add(kvp.Key);
                foreach (var id in expired) p.RecentItemDropIds.Remove(id);
            }
            p.ItemDropTimes.Enqueue(now);
            PruneItemFloodWindow(p.ItemDropTimes, now);
            p.DroppedItemsCount = p.ItemDropTimes.Count;

            TrackFloodItem(p, droppedObject, now);
            if (IsFloodDeleteActive(p, now)) ExtendFloodDeletion(p, actorNum, droppedObject, now);

            if (p.DroppedItemsCount < ItemFloodTriggerCount) return;

            HandleItemFloodResponse(p, actorNum, p.DroppedItemsCount,
                string.Format("{0} item drops in {1:F0} ms", p.DroppedItemsCount, 500f),
                droppedObject, string.Format("Item-drop flood threshold reached for actor {0}", actorNum), true);
        }

        /// <summary>
        /// Shared response once any window reaches six. The warning is limited to once per second
        /// through LastItemThresholdLogTime, and the flag to once per 6 s.
        /// </summary>
        private static void HandleItemFloodResponse(PlayerData p, int actorNum, int eventCount, string description,
            GameObject itemObject, string logPrefix, bool scorePlayer)
        {
            float now = Time.time;
            if (now - p.LastItemThresholdLogTime >= 1.0f)
            {
                p.LastItemThresholdLogTime = now;
                Instance?.Logger.LogWarning(string.Format("{0}: {1} item events within {2:F0} ms.", logPrefix, eventCount, 500f));
            }

            if (scorePlayer && now - p.LastItemFloodFlagTime >= ItemFloodFlagCooldownSeconds)
            {
                p.LastItemFloodFlagTime = now;
                FlagOriginal("ItemFlood", actorNum, p.PlayerName, p.PlayerId, "Item Flood", "High risk", description);
            }

            // Anti-Item Flooding is opt-in. Only remove a flooded item on arrival while the deletion feature is on and the player is not trusted; otherwise leave it be.
            bool deletionOn = ConfigItemDeletion != null && ConfigItemDeletion.Value;
            // Starting deletion returns before the notice below, so StartFloodDeletion's start log
            // takes its place.
            if (deletionOn && !p.IsTrusted)
            {
                StartFloodDeletion(p, actorNum, now);
                return;
            }

            // Otherwise a once-per-second notice explains why nothing was removed.
            // LastItemDeleteLogTime is shared with DeleteFloodItem's removal log, so the two
            // throttle each other.
            if (now - p.LastItemDeleteLogTime < 1.0f) return;
            p.LastItemDeleteLogTime = now;
            Instance?.Logger.LogWarning(deletionOn
                ? string.Format("Item flood from actor {0} was detected, but the player is trusted, so nothing was removed.", actorNum)
                : string.Format("Item flood from actor {0} was detected, but Anti-Item Flooding is disabled.", actorNum));
        }

        /// <summary>
        /// Holds references to the items seen in the last 0.5 s, so a burst that starts can also
        /// remove the items that arrived before the threshold was hit. Null objects are never
        /// queued.
        /// </summary>
        private static void TrackFloodItem(PlayerData p, GameObject itemObject, float now)
        {
            if (itemObject == null) return;
            p.RecentFloodItems.Enqueue(new FloodItemRef { Obj = itemObject, At = now });
            while (p.RecentFloodItems.Count > 0 && now - p.RecentFloodItems.Peek().At >= ItemFloodRapidWindowSeconds) p.RecentFloodItems.Dequeue();
        }

        private static bool IsFloodDeleteActive(PlayerData p, float now)
        {
            // Turning the option off, or trusting the player during a burst, stops removal of
            // further items at once, even though FloodDeleteUntil is left in place.
            return p.FloodDeleteUntil > 0f && now < p.FloodDeleteUntil && ConfigItemDeletion != null && ConfigItemDeletion.Value && !p.IsTrusted;
        }

        /// <summary>
        /// Sets a 0.5 s deadline, removes every tracked item and clears the queue so those items
        /// are not handled twice. wasActive separates a new burst from a renewal, giving one start
        /// log per burst.
        /// </summary>
        private static void StartFloodDeletion(PlayerData p, int actorNum, float now)
        {
            bool wasActive = p.FloodDeleteUntil > 0f && now < p.FloodDeleteUntil;
            p.FloodDeleteUntil = now + 0.5f;
            foreach (var floodItem in p.RecentFloodItems) DeleteFloodItem(p, actorNum, floodItem.Obj);
            p.RecentFloodItems.Clear();
            if (!wasActive)
            {
                Instance?.Logger.LogInfo(string.Format("Item-flood deletion started for {0} (actor {1}).", p.PlayerName, actorNum));
                LobbyLogger.Record("DELETE", string.Format("{0} (actor {1}) | item-flood deletion started", p.PlayerName, actorNum));
            }
        }

        /// <summary>
        /// Each item arriving during a burst pushes the deadline 0.5 s past that item, so a steady
        /// stream keeps deletion on. It ends 0.5 s after the stream stops, once
        /// ResetExpiredItemFloodWindows sees the deadline pass.
        /// </summary>
        private static void ExtendFloodDeletion(PlayerData p, int actorNum, GameObject itemObject, float now)
        {
            p.FloodDeleteUntil = now + 0.5f;
            DeleteFloodItem(p, actorNum, itemObject);
        }

        private static void DeleteFloodItem(PlayerData p, int actorNum, GameObject itemObject)
        {
            if (itemObject == null) return;
            int instanceId = itemObject.GetInstanceID();
            float now = Time.time;
            // FloodDeletedItemIds is shared by all players and is marked before the attempt. Each
            // instance is tried once while its entry remains, even when removal fails.
            if (FloodDeletedItemIds.ContainsKey(instanceId)) return;
            FloodDeletedItemIds[instanceId] = now;
            // Pruning runs only above 256 entries and only drops entries older than 5 s, so a
            // large recent burst can leave the set above 256.
            if (FloodDeletedItemIds.Count > 256)
            {
                var old = new List<int>();
                foreach (var kvp in FloodDeletedItemIds) if (now - kvp.Value > 5f) old.Add(kvp.Key);
                foreach (var id in old) FloodDeletedItemIds.Remove(id);
            }
            // Read before removal so the message matches the path TryDeleteFloodedItem takes.
            bool isMasterClient = PhotonNetwork.IsMasterClient;
            if (!TryDeleteFloodedItem(itemObject)) return;   // not in a room, or the network removal failed; counter untouched
            // Counts successful removals for the current burst. The total is reported and reset
            // when the burst ends.
            p.FloodDeletedCount++;
            if (now - p.LastItemDeleteLogTime >= 1.0f)
            {
                p.LastItemDeleteLogTime = now;
                Instance?.Logger.LogInfo(isMasterClient
                    ? string.Format("Item flood from actor {0}: removed spam item(s) for everyone.", actorNum)
                    : string.Format("Item flood from actor {0}: removed spam item(s) from your game only (only the host can remove them for everyone).", actorNum));
            }
        }

        private static void UpdateLagState()
        {
            // realtimeSinceStartup is not affected by time scale or pauses. A gap longer than
            // LagHitchSeconds between two calls marks lag at the current moment.
            float realtime = Time.realtimeSinceStartup;
            if (lastUpdateRealtime > 0f && realtime - lastUpdateRealtime > LagHitchSeconds) lastLagAt = realtime;
            lastUpdateRealtime = realtime;
        }

        /// <summary>
        /// Repeats the hitch check without moving lastUpdateRealtime, so a check made during a long
        /// stall sees the stall too. It also marks lag while ping exceeds HighPingMs, and the
        /// result stays true for 2 s after the last mark; a hitch at 100.0 s keeps it true until
        /// 102.0 s.
        /// </summary>
        internal static bool IsLagging()
        {
            float realtime = Time.realtimeSinceStartup;
            if (lastUpdateRealtime > 0f && realtime - lastUpdateRealtime > LagHitchSeconds) lastLagAt = realtime;
            try { if (PhotonNetwork.InRoom && PhotonNetwork.GetPing() > HighPingMs) lastLagAt = realtime; } catch { }
            bool lagging = realtime - lastLagAt < LagGraceSeconds;
            // The reason passed is "game hitch" when not in a room or when ping is within the
            // limit, and the ping text otherwise.
            LagStateChanged(lagging,
                !PhotonNetwork.InRoom || PhotonNetwork.GetPing() <= HighPingMs ? "game hitch" : "ping over " + HighPingMs + " ms");
            return lagging;
        }

        // The room host is the authority and is always exempt from the item-flood checks
        private static bool IsRoomHost(int actorNum)
        {
            // When MasterClient is null, no actor counts as host.
            return PhotonNetwork.MasterClient != null && PhotonNetwork.MasterClient.ActorNumber == actorNum;
        }

        /// <summary>
        /// Drops entries from the front while the oldest is 0.5 s or more behind now. Example:
        /// times 1.0, 1.3 and 1.6 with now at 1.6 lose 1.0 (0.6 s old) and stop at 1.3 (0.3 s old).
        /// </summary>
        private static void PruneItemFloodWindow(Queue<float> eventTimes, float now)
        {
            while (eventTimes.Count > 0 && now - eventTimes.Peek() >= ItemFloodRapidWindowSeconds)
                eventTimes.Dequeue();
        }

        // Prune every player's flood windows and end item-flood deletion once it has expired
        private static void ResetExpiredItemFloodWindows()
        {
            // Refreshing the counts lets them fall to zero after quiet periods instead of holding
            // their last peak. A deadline of -1 reads as inactive both here and in
            // IsFloodDeleteActive and StartFloodDeletion.
            float now = Time.time;
            foreach (var p in Players.Values)
            {
                if (p == null) continue;
                PruneItemFloodWindow(p.ItemSpawnTimes, now);
                p.SpawnedItemsCount = p.ItemSpawnTimes.Count;
                PruneItemFloodWindow(p.ItemDropTimes, now);
                p.DroppedItemsCount = p.ItemDropTimes.Count;
                PruneItemFloodWindow(p.InventoryAddTimes, now);
                p.InventoryAddedItemsCount = p.InventoryAddTimes.Count;
                PruneItemFloodWindow(p.UnattributedInventoryTimes, now);
                while (p.RecentFloodItems.Count > 0 && now - p.RecentFloodItems.Peek().At >= ItemFloodRapidWindowSeconds) p.RecentFloodItems.Dequeue();
                if (p.FloodDeleteUntil > 0f && now >= p.FloodDeleteUntil)
                {
                    p.FloodDeleteUntil = -1f;
                    Instance?.Logger.LogInfo(string.Format("Item-flood deletion ended for {0} (actor {1}): {2} item(s) removed.",
                        p.PlayerName, p.ActorNumber, p.FloodDeletedCount));
                    LobbyLogger.Record("DELETE", string.Format("{0} (actor {1}) | item-flood deletion ended, {2} item(s) removed",
                        p.PlayerName, p.ActorNumber, p.FloodDeletedCount));
                    // Reset so that the next burst's total starts from zero.
                    p.FloodDeletedCount = 0;
                }
            }
        }

        // Remove a confirmed flooded PEAK item without deleting an unrelated scene object
        private static bool TryDeleteFloodedItem(GameObject itemObject)
        {
            // Returns false outside a room, so DeleteFloodItem leaves FloodDeletedCount unchanged.
            if (itemObject == null || !PhotonNetwork.InRoom) return false;

            // The view may sit on a child object. Passing true also searches inactive children.
            var view = itemObject.GetComponent<PhotonView>() ?? itemObject.GetComponentInChildren<PhotonView>(true);
            bool isMasterClient = PhotonNetwork.IsMasterClient;

            // A local Destroy counts as success and returns true.
            if (!isMasterClient || view == null)
            {
                // Without a PhotonView there is no network reference, and only the Master Client may remove Photon-spawned objects for everyone, so only delete it locally.
                UnityEngine.Object.Destroy(view != null ? view.gameObject : itemObject);
                return true;
            }
            try
            {
                PhotonNetwork.Destroy(view.gameObject);
                // Verification needs Instance because coroutines run on a MonoBehaviour; without
                // it the removal is still reported as done.
                if (Instance != null) Instance.StartCoroutine(VerifyFloodItemRemoval(view));
                return true;
            }
            catch (Exception ex)
            {
                // Report the failure. Do not call Destroy() on the item here: that only deletes the local copy and de-syncs us from the room.
                Instance?.Logger.LogWarning("Network removal of spam item failed: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Waits one frame. Unity's overloaded null check treats a destroyed object as null, so the
        /// warning appears only if the object outlived the destroy request.
        /// </summary>
        private static IEnumerator VerifyFloodItemRemoval(PhotonView spawnedView)
        {
            yield return null;
            if (spawnedView != null && spawnedView.gameObject != null)
                Instance?.Logger.LogWarning("Photon did not remove the spam item after the destroy request; check the room host and item ownership.");
        }

        #endregion

        #region MOD DETECTION

        // Read the property keys of the other installed plugins on a background thread
        private static void StartKeyScan()
        {
            try
            {
                // The plugin's own DLL is excluded by path, compared without regard to case.
                string ownPath = typeof(BadScoutWatcherPlugin).Assembly.Location;
                var jobs = new List<KeyValuePair<string, string>>();
                foreach (var info in Chainloader.PluginInfos.Values)
                {
                    string path = info.Location ?? string.Empty;
                    // Plugins with no location, or whose file no longer exists, are skipped. With
                    // no jobs left, no thread starts and learnedReady stays false.
                    if (path.Length == 0 || string.Equals(path, ownPath, StringComparison.OrdinalIgnoreCase) || !File.Exists(path)) continue;
                    jobs.Add(new KeyValuePair<string, string>(info.Metadata.Name, path));
                }
                if (jobs.Count == 0) return;
                // A background thread does not keep the process alive on exit, and below-normal
                // priority leaves the game's threads ahead of it.
                var worker = new Thread(() => RunKeyScan(jobs)) { IsBackground = true, Name = "BSW key scan" };
                worker.Priority = ThreadPriority.BelowNormal;
                worker.Start();
            }
            catch (Exception ex) { Instance?.Logger.LogWarning("[ModScan] could not start the property key scan: " + ex.Message); }
        }

        /// <summary>
        /// Builds a map from each key to the set of plugin names that contain it. A key found in
        /// two plugins keeps both names, and MergeLearnedKeys reports it as ambiguous. A DLL whose
        /// read throws is counted and skipped without stopping the rest. Keys compare ordinally;
        /// plugin names compare without regard to case.
        /// </summary>
        private static void RunKeyScan(List<KeyValuePair<string, string>> jobs)
        {
            try
            {
                var keyToOwners = new Dictionary<string, SortedSet<string>>(StringComparer.Ordinal);
                int unreadable = 0;
                foreach (var job in jobs)
                {
                    try
                    {
                        foreach (string key in ReadKeysOf(job.Value))
                        {
                            SortedSet<string> owners;
                            if (!keyToOwners.TryGetValue(key, out owners)) { owners = new SortedSet<string>(StringComparer.OrdinalIgnoreCase); keyToOwners[key] = owners; }
                            owners.Add(job.Key);
                        }
                    }
                    catch { unreadable++; }
                }
                if (unreadable > 0) Instance?.Logger.LogInfo(string.Format("[ModScan] property key scan: {0} DLL(s) could not be read and were skipped.", unreadable));
                learnedProps = keyToOwners;
                learnedReady = true;     // last, so the fast path never sees the dictionary half-written
            }
            catch { /* best effort */ }
        }

        // Kept out of line so the scanner and Mono.Cecil are only loaded when the worker thread calls it
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static List<string> ReadKeysOf(string path)
        {
            return ModKeyScanner.ReadPropertyKeys(path);
        }

        // Merge the keys read from the installed mods into the registry and write the learned-mods report
        private static void MergeLearnedKeys()
        {
            // Taking the dictionary and clearing both fields first means a second call does
            // nothing until a new scan publishes.
            learnedReady = false;
            var ownersOf = learnedProps;
            learnedProps = null;
            if (ownersOf == null) return;
            try
            {
                var lines = new List<string>();
                // New property lines and new RPC lines both go to ownLines, and from there to
                // AppendToKnownModsFile.
                var ownLines = new List<string>();
                int propAdded = 0, rpcAdded = 0;
                // Ordinal key order, so the report is the same on every run
                foreach (var kvp in ownersOf.OrderBy(e => e.Key, StringComparer.Ordinal))
                {
                    string key = kvp.Key;
                    // Keys shorter than 5 characters, ShareKey and the game's own player
                    // properties are left out of both the report and the registry.
                    if (key.Length < 5 || key == ShareKey || VanillaPlayerProperties.Contains(key)) continue;
                    string owners = string.Join(" / ", kvp.Value.ToArray());
                    string line = kvp.Value.Count == 1 ? "prop: " + key + " = " + owners : "prop: " + key + " = ambiguous (" + owners + ")";
                    lines.Add(line);
                    // Every remaining key goes into the report, but only keys not already
                    // registered are added, so an existing entry is never overwritten.
                    if (KnownPropertyMods.ContainsKey(key)) continue;
                    // A single owner is stored as its name; several are stored as GroupPrefix
                    // followed by the names joined with " / ".
                    KnownPropertyMods[key] = kvp.Value.Count == 1 ? owners : GroupPrefix + owners;
                    ownLines.Add(line);
                    propAdded++;
                }
                // RPC method names of the installed mods; names the game itself uses are skipped so a common name is not blamed on a mod
                foreach (var kvp in ModRpcOwners.OrderBy(o => o.Key, StringComparer.Ordinal))
                {
                    string key = kvp.Key;
                    if (key.Length < 5 || VanillaRpcNames.Contains(key)) continue;
                    int cut = kvp.Value.LastIndexOf(' ');
                    // The owner is the text before the last space: "A B" gives "A". A value with
                    // no space, or a space only at its first character, is kept whole.
                    string owner = cut > 0 ? kvp.Value.Substring(0, cut) : kvp.Value;
                    string line = "rpc: " + key + " = " + owner;
                    lines.Add(line);
                    if (KnownRpcMods.ContainsKey(key)) continue;
                    KnownRpcMods[key] = owner;
                    ownLines.Add(line);
                    rpcAdded++;
                }
                var path = Path.Combine(Paths.ConfigPath, "BadScoutWatcher.LearnedMods.txt");
                var report = new List<string> { "# Signals read from the mods installed on this PC (written by BadScoutWatcher, never loaded from).", "# Same format as BadScoutWatcher.KnownMods.txt. New lines are also appended to that file when LearnFromInstalledMods is on." };
                report.AddRange(lines);
                string text = string.Join(Environment.NewLine, report.ToArray()) + Environment.NewLine;
                // Written only when the content differs, so an unchanged scan leaves the file
                // untouched. The report lists every signal, not only new ones.
                if (!File.Exists(path) || File.ReadAllText(path) != text) File.WriteAllText(path, text);
                int appended = 0;
                // An unbound config entry counts as on.
                if (ConfigLearnToKnownMods == null || ConfigLearnToKnownMods.Value) appended = AppendToKnownModsFile(ownLines);
                Instance?.Logger.LogInfo(string.Format("[ModScan] Read from your installed mods: {0} signal(s), {1} property key(s) and {2} RPC name(s) new to the registry, {3} line(s) added to BadScoutWatcher.KnownMods.txt.", lines.Count, propAdded, rpcAdded, appended));
            }
            catch (Exception ex) { Instance?.Logger.LogWarning("[ModScan] could not use the signals of your installed mods: " + ex.Message); }
        }

        // Only appends to the file: only keys not already in it, only in "A = B" form, under a dated header
        private static int AppendToKnownModsFile(List<string> lines)
        {
            if (lines.Count == 0) return 0;
            var path = Path.Combine(Paths.ConfigPath, "BadScoutWatcher.KnownMods.txt");
            var have = new HashSet<string>(StringComparer.Ordinal);
            bool endedWithNewline = true;
            if (File.Exists(path))
            {
                string text = File.ReadAllText(path);
                // An empty file counts as ending with a newline. Otherwise a newline is written
                // first, so the header does not join the file's last line.
                endedWithNewline = text.Length == 0 || text.EndsWith("\n", StringComparison.Ordinal);
                foreach (string raw in text.Split('\n'))
                {
                    string trimmed = raw.Trim();
                    int eq = trimmed.IndexOf('=');
                    if (eq > 0 && (trimmed.StartsWith("prop:", StringComparison.OrdinalIgnoreCase) || trimmed.StartsWith("rpc:", StringComparison.OrdinalIgnoreCase))) have.Add(trimmed.Substring(0, eq).Trim());
                }
            }
            var add = new List<string>();
            foreach (string line in lines)
            {
                int eq = line.IndexOf('=');
                if (eq <= 0) continue;
                if (have.Add(line.Substring(0, eq).Trim())) add.Add(line);
            }
            if (add.Count == 0) return 0;
            var sb = new StringBuilder();
            if (!endedWithNewline) sb.Append(Environment.NewLine);
            // The header carries the current local date in yyyy-MM-dd form.
            sb.Append("# Added by BadScoutWatcher from the mods installed on this PC (").Append(DateTime.Now.ToString("yyyy-MM-dd")).Append(')').Append(Environment.NewLine);
            foreach (string line in add) sb.Append(line).Append(Environment.NewLine);
            File.AppendAllText(path, sb.ToString());
            // Returns the number of lines written. When nothing is new, it returns 0 and the file
            // is not touched.
            return add.Count;
        }

        private void BindModScanConfig()
        {
            // The Mod Scan entries must be bound before their Value is read. ModScanOn and the
            // learn check treat a still-null entry as enabled.
            ConfigModScan = Config.Bind("Mod Scan", "Enabled", true, "Show which mods other players seem to have (from the network data their game sends) and list your own mods.");
            ConfigReportCheatMods = Config.Bind("Mod Scan", "ReportCheatMods", true, "Show a notice and write a log line when another player's game carries the marker of a known cheat or admin-console mod (Cherry, Atlas, PEAK-MX, PeakConsole). Information only: nobody is flagged or kicked for it. Use the Blacklist to keep them out.");
            ConfigShareMods = Config.Bind("Mod Scan", "ShareMyMods", true, "Tell other BadScoutWatcher users which mods you have (names and versions, nothing else) so they see an exact list. Everyone in the lobby can read it. Turn off to keep your mod list private.");
            ConfigLearnToKnownMods = Config.Bind("Mod Scan", "LearnFromInstalledMods", true,
                "Read the RPC names and player property keys of the mods you have installed (from their files, nothing is run) and add the new ones to BepInEx/config/BadScoutWatcher.KnownMods.txt, so players with those mods are recognized by name. Only new lines are appended; nothing is changed or removed. Nothing leaves your PC.");
        }

        private static bool ModScanOn { get { return ConfigModScan == null || ConfigModScan.Value; } }

        // GetTypes throws ReflectionTypeLoadException when a DLL references a type it cannot resolve; return the types that did load
        private static IEnumerable<Type> SafeTypes(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException ex) { return ex.Types.Where(t => t != null); }
            catch { return new Type[0]; }
        }

        /// <summary>
        /// Lazily yields the name of every method declared on each type that carries PunRPC.
        /// DeclaredOnly keeps inherited methods from being repeated for each subclass. A type or
        /// method whose metadata cannot be read is skipped on its own, and a name used by several
        /// types is yielded each time.
        /// </summary>
        private static IEnumerable<string> RpcNamesOf(Assembly assembly)
        {
            const BindingFlags Flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;
            foreach (var type in SafeTypes(assembly))
            {
                MethodInfo[] methods;
                try { methods = type.GetMethods(Flags); }
                catch { continue; }
                foreach (var method in methods)
                {
                    bool isRpc;
                    try { isRpc = method.IsDefined(typeof(PunRPC), false); }
                    catch { continue; }
                    if (isRpc) yield return method.Name;
                }
            }
        }

        /// <summary>
        /// Returns the leading run of 2 to 4 capitals, or an empty string. A run longer than two
        /// that is followed by a lowercase letter gives up its last capital as the start of the
        /// next word. Examples: "ABCdef" gives "AB", "ABCDxyz" gives "ABC", "XYz" gives "XY", "Key"
        /// gives "", and "ABC" stays "ABC" because no letter follows.
        /// </summary>
        private static string CapitalPrefix(string key)
        {
            int n = 0;
            while (n < key.Length && char.IsUpper(key[n])) n++;
            if (n < key.Length && n > 2 && char.IsLower(key[n])) n--;
            return n >= 2 && n <= 4 ? key.Substring(0, n) : string.Empty;
        }

        /// <summary>
        /// Rebuilds PropertyFamilies from scratch by grouping registered keys by prefix and
        /// counting owners. A prefix is given to one owner when it has at least 5 keys and that
        /// owner holds at least 90% of them. For example, 10 keys with 9 from one owner pass (90 ≥
        /// 90), but 5 keys with 4 fail (40 &lt; 45).
        /// </summary>
        private static void BuildPropertyFamilies()
        {
            PropertyFamilies.Clear();
            var countsByPrefix = new Dictionary<string, Dictionary<string, int>>();
            foreach (var kvp in KnownPropertyMods)
            {
                string head = CapitalPrefix(kvp.Key);
                if (head.Length == 0) continue;
                Dictionary<string, int> counts;
                if (!countsByPrefix.TryGetValue(head, out counts)) countsByPrefix[head] = counts = new Dictionary<string, int>();
                int count; counts[kvp.Value] = counts.TryGetValue(kvp.Value, out count) ? count + 1 : 1;
            }
            foreach (var kvp in countsByPrefix)
            {
                int total = 0, best = 0; string owner = "";
                foreach (var ownerCount in kvp.Value)
                {
                    total += ownerCount.Value;
                    // A group of mods is not a family owner
                    if (ownerCount.Value > best && !ownerCount.Key.StartsWith("one of:", StringComparison.Ordinal) && !ownerCount.Key.StartsWith("used by", StringComparison.Ordinal)) { best = ownerCount.Value; owner = ownerCount.Key; }
                }
                // Group entries add to the total but can never be the owner. A prefix made only of
                // groups keeps best at 0 and fails the test.
                if (total >= 5 && best * 10 >= total * 9) PropertyFamilies[kvp.Key] = owner;
            }
        }

        #endregion
    }
}
