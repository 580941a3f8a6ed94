/*
 * Enforces the player and mod blacklists in a Photon room, draws their settings panel, and decides
 * when a player is spared from the air-movement checks. BlacklistTick runs on each call and
 * matches every remote player first by account id, then by their mod list. As host it kicks the
 * player, with a short cooldown per actor; as a client it warns once per actor per room. The
 * air-check side pulls together a sampled hover effect, a group air event and carried item names
 * matched against normalised words. Each result is cached per actor number in static dictionaries
 * with its own time window, and the end cutscene state is polled through reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BepInEx;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

namespace BadScoutWatcher
{
    public partial class BadScoutWatcherPlugin : BaseUnityPlugin, IInRoomCallbacks
    {
        /// <summary>
        /// Flips a mod's blacklist state. When the name belongs to a spelling group, the whole
        /// group follows the state of the clicked name: a blocked name clears every member's
        /// entries, and an unblocked name adds each member of four or more characters. For a group
        /// ["ABCD","AB"] that is unblocked, only "ABCD" is added.
        /// </summary>
        internal static void ToggleModBlacklist(string mod)
        {
            // A null from GroupMembers means the name is in no known group, so it takes the
            // single-name path below.
            List<string> group = GroupMembers(mod);
            if (group != null)
            {
                // The state is read once before the loop. If it were checked per member, removing
                // the first member could flip it and make a later member be added back.
                bool wasBlacklisted = IsModBlacklisted(mod);
                foreach (string member in group)
                {
                    if (wasBlacklisted)
                        foreach (string entry in BlockedModEntriesFor(member)) RemoveBlockedMod(entry);
                    else if (member.Length >= 4)
                        AddBlockedMod(member);
                }
                return;
            }
            // Outside a group the call is a plain toggle: any entries tied to the name are
            // removed, and only when none exist is the name itself added.
            List<string> exact = BlockedModEntriesFor(mod);
            if (exact.Count > 0)
                foreach (string entry in exact) RemoveBlockedMod(entry);
            else
                AddBlockedMod(mod);
        }

        /// <summary>
        /// Returns the first of the player's mod names that has any blacklist entry, or null.
        /// Declared mods are searched first, then not-declared, then unidentified ones, so that
        /// order decides which name the reason text shows.
        /// </summary>
        static string BlacklistedModOf(int actor)
        {
            // Skips building the mod view when nothing is blocked.
            if (BlockedMods.Count == 0) return null;
            ModView view = GetModView(actor);
            foreach (List<string> names in new[] { view.Mods, view.NotDeclared, view.Unidentified })
                foreach (string name in names)
                    if (BlockedModEntriesFor(name).Count > 0) return name;
            return null;
        }

        internal static void BlacklistTick()
        {
            try
            {
                // Leaving the room forgets all warnings and kick times, so actor numbers reused in
                // the next room get a fresh warning and no leftover cooldown.
                if (!PhotonNetwork.InRoom) { blacklistWarned.Clear(); blacklistKickedAt.Clear(); return; }
                // Recent players are recorded before the enable checks, so the list keeps filling
                // even when both blacklists are switched off.
                RememberRecentPlayers();
                // A missing config entry counts as enabled, for both lists.
                bool playersOn = ConfigBlacklistPlayersEnabled == null || ConfigBlacklistPlayersEnabled.Value;
                bool modsOn = ConfigBlacklistModsEnabled == null || ConfigBlacklistModsEnabled.Value;
                if (!playersOn && !modsOn) return;
                // Stops when every enabled list is empty. For example, players on with 0 entries
                // and mods off returns here.
                if ((!playersOn || BlockedPlayers.Count == 0) && (!modsOn || BlockedMods.Count == 0)) return;
                foreach (Photon.Realtime.Player player in PhotonNetwork.PlayerList)
                {
                    if (player == null || player.IsLocal) continue;
                    // A player match wins: the mod lookup only runs for unmatched players, so a
                    // player on both lists is reported as a blacklisted player.
                    BlockedPlayer matched = playersOn ? FindBlockedPlayer(player.UserId) : null;
                    string modHit = matched == null && modsOn ? BlacklistedModOf(player.ActorNumber) : null;
                    if (matched == null && modHit == null) continue;
                    // The nickname goes through CleanName, and a player with no nickname falls
                    // back to "Scout #" plus the actor number.
                    string name = !string.IsNullOrEmpty(player.NickName) ? CleanName(player.NickName) : "Scout #" + player.ActorNumber;
                    // The saved name follows the player's current nickname. SaveBlacklist runs
                    // only when the name actually differs, not on every tick.
                    if (matched != null && !string.Equals(matched.Name, name, StringComparison.Ordinal) && name.Length > 0)
                    {
                        matched.Name = Clean(name);
                        SaveBlacklist();
                    }
                    string reason = matched != null ? "blacklisted player" : "blacklisted mod: " + modHit;
                    // Only the host can kick, never another host, and only a player already
                    // tracked in Players. Every other case goes to the one-time warning branch.
                    bool canKick = PhotonNetwork.IsMasterClient && !player.IsMasterClient && Players.TryGetValue(player.ActorNumber, out PlayerData blacklistTarget) && blacklistTarget != null;
                    if (canKick)
                    {
                        // Five-second cooldown per actor. Kicked at 100.0, every tick before 105.0
                        // skips this player, and after that the kick is retried if they are still
                        // present.
                        if (blacklistKickedAt.TryGetValue(player.ActorNumber, out float kickedAt) && Time.time - kickedAt < 5f) continue;
                        blacklistKickedAt[player.ActorNumber] = Time.time;
                        Players.TryGetValue(player.ActorNumber, out PlayerData banTarget);
                        LobbyLogger.Record("BLACKLIST", "kicking " + name + " (actor " + player.ActorNumber + ") | " + reason);
                        ShowNoticeBanner("Blacklist\n" + name + ": " + reason);
                        // The configured blacklist action is passed through AutoActionBans to
                        // decide what ExecuteKick is asked to do.
                        if (banTarget != null) ExecuteKick(banTarget, AutoActionBans(ConfigBlacklistAction));
                    }
                    else if (blacklistWarned.Add(player.ActorNumber))
                    {
                        // The warning shows once per actor per room. The Add in the condition
                        // turns later passes away, and the set is emptied when the room is left.
                        string why = player.IsMasterClient ? "they are the host" : "only the host can remove players";
                        LobbyLogger.Record("BLACKLIST", name + " (actor " + player.ActorNumber + ") | " + reason + " | not removed: " + why);
                        ShowNoticeBanner("Blacklist warning\n" + name + ": " + reason + " (" + why + ")");
                    }
                }
            }
            catch (Exception ex) { UnityEngine.Debug.LogWarning("[BadScoutWatcher] Blacklist check failed: " + ex.Message); }
        }

        // Blocks every known spelling of a mod.
        static void AddModWithSpellings(string shown, Dictionary<string, List<string>> variants)
        {
            // A pick from the search list stands for its whole group, so every spelling in that
            // group is blocked. Typed text that is not in the map is blocked as written.
            if (variants.TryGetValue(shown, out List<string> spellings))
                foreach (string spelling in spellings) AddBlockedMod(spelling);
            else
                AddBlockedMod(shown);
        }

        /// <summary>
        /// Draws the blacklist panel on every IMGUI event. Removals are collected during the loops
        /// and applied after them, and the Recent toggle is deferred to a Layout pass. The mod
        /// search rebuilds its matches from the typed text on each call.
        /// </summary>
        void DrawBlacklistCategory()
        {
        DrawHeading(Tr("Player blacklist ({0})", BlockedPlayers.Count));
            GUILayout.BeginVertical(bubbleStyle ?? GUI.skin.box);
            bool playersToggle = DrawCustomToggle(ConfigBlacklistPlayersEnabled == null || ConfigBlacklistPlayersEnabled.Value, Tr("Kick blacklisted players"));
            if (ConfigBlacklistPlayersEnabled != null) ConfigBlacklistPlayersEnabled.Value = playersToggle;
            GUILayout.Label(Tr("Only the room host can keep players out; as a client you only get a warning."), MenuLabel);
            GUILayout.Space(3f);
            if (BlockedPlayers.Count == 0) GUILayout.Label(Tr("No blacklisted players yet. Use the Blacklist button on a player in Lobby Watch."), MenuLabel);
            // The clicked entry is only remembered here. Removing it inside the foreach would
            // change the list being looped over.
            BlockedPlayer removePlayer = null;
            foreach (BlockedPlayer blocked in BlockedPlayers)
            {
                GUILayout.BeginHorizontal();
                // Streamer mode hides the saved name, but the id column on the next line is still
                // drawn through PublicId.
                GUILayout.Label(StreamerOn ? Tr("Hidden (streamer mode)") : (string.IsNullOrEmpty(blocked.Name) ? Tr("Unknown Scout") : blocked.Name), MenuLabel, GUILayout.ExpandWidth(true));
                GUILayout.Label(PublicId(blocked.Id), MenuLabel, GUILayout.ExpandWidth(false));
                if (GUILayout.Button(Tr("Remove"), flatButtonStyle ?? GUI.skin.button, GUILayout.MinWidth(Sz(70f)), GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(20f)))) removePlayer = blocked;
                GUILayout.EndHorizontal();
            }
            if (removePlayer != null) RemoveBlockedPlayer(removePlayer);
            GUILayout.Space(4f);
            GUILayout.Label(Tr("Player name or Steam ID:"), MenuLabel);
            SearchMark("Player name or Steam ID:");
            GUILayout.BeginHorizontal();
            // The field is capped at 64 characters.
            blacklistPlayerInput = TrackedTextField(blacklistPlayerInput, 64, MenuField, GUILayout.ExpandWidth(true), GUILayout.MinHeight(Sz(22f)));
            if (GUILayout.Button(Tr("Add"), flatButtonStyle ?? GUI.skin.button, GUILayout.MinWidth(Sz(60f)), GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(22f))))
            {
                AddBlockedPlayerFromInput(blacklistPlayerInput);
                // The input is cleared after Add whatever AddBlockedPlayerFromInput did with it.
                blacklistPlayerInput = string.Empty;
            }
            GUILayout.EndHorizontal();
            GUILayout.Label(Tr("Pick a player in the lobby by name, or paste a Steam ID to block someone who is not here. A name only works while the player is in the lobby: the block is saved by their account id, so someone else with the same name is never removed."), MenuLabel);
            // Toggled at the start of a layout pass, so the layout and its
            // repaint can never disagree about the panel height.
            if (UnityEngine.Event.current.type == EventType.Layout && recentTogglePending)
            {
                recentOpen = !recentOpen;
                recentTogglePending = false;
            }
            GUILayout.Space(4f);
            // The click only sets a pending flag. The open state itself flips on the next Layout
            // event above.
            if (GUILayout.Button((recentOpen ? "▲ " : "▼ ") + Tr("Recent players ({0})", RecentPlayers.Count), flatButtonStyle ?? GUI.skin.button, GUILayout.MinHeight(Sz(22f)))) recentTogglePending = true;
            SearchMark("Recent players");
            if (recentOpen)
            {
                if (RecentPlayers.Count == 0) GUILayout.Label(Tr("No players from earlier lobbies yet (this game session)."), MenuLabel);
                // The list is sorted on a copy, newest LastSeen first, so RecentPlayers keeps its
                // own order.
                List<RecentPlayer> sortedRecent = new List<RecentPlayer>(RecentPlayers);
                sortedRecent.Sort((RecentPlayer a, RecentPlayer b) => b.LastSeen.CompareTo(a.LastSeen));
                foreach (RecentPlayer recent in sortedRecent)
                {
                    bool blocked = FindBlockedPlayer(recent.Id) != null;
                    GUILayout.BeginHorizontal();
                    GUILayout.Label(StreamerOn ? Tr("Hidden (streamer mode)") : (string.IsNullOrEmpty(recent.Name) ? Tr("Unknown Scout") : recent.Name), MenuLabel, GUILayout.ExpandWidth(true));
                    if (GUILayout.Button(blocked ? Tr("Unblacklist") : Tr("Blacklist"), flatButtonStyle ?? GUI.skin.button, GUILayout.MinWidth(Sz(90f)), GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(20f))))
                    {
                        BlockedPlayer existing = FindBlockedPlayer(recent.Id);
                        // The same button toggles: it unblocks when the id is on the list and
                        // blocks by id and saved name otherwise.
                        if (existing != null) RemoveBlockedPlayer(existing);
                        else AddBlockedPlayerById(recent.Id, recent.Name);
                    }
                    GUILayout.EndHorizontal();
                }
            }
            GUILayout.EndVertical();

            DrawHeading(Tr("Mod blacklist ({0})", BlockedMods.Count));
            GUILayout.BeginVertical(bubbleStyle ?? GUI.skin.box);
            bool modsToggle = DrawCustomToggle(ConfigBlacklistModsEnabled == null || ConfigBlacklistModsEnabled.Value, Tr("Kick players with blacklisted mods"));
            // As with the player toggle, a missing config entry is drawn as on, and the click is
            // stored only when the entry exists.
            if (ConfigBlacklistModsEnabled != null) ConfigBlacklistModsEnabled.Value = modsToggle;
            GUILayout.Space(3f);
            if (BlockedMods.Count == 0) GUILayout.Label(Tr("No blacklisted mods yet."), MenuLabel);
            string removeMod = null;
            foreach (string mod in BlockedMods)
            {
                GUILayout.BeginHorizontal();
                GUILayout.Label(mod, MenuLabel, GUILayout.ExpandWidth(true));
                if (GUILayout.Button(Tr("Remove"), flatButtonStyle ?? GUI.skin.button, GUILayout.MinWidth(Sz(70f)), GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(20f)))) removeMod = mod;
                GUILayout.EndHorizontal();
            }
            // Same deferred removal as the player list, for the same reason.
            if (removeMod != null) RemoveBlockedMod(removeMod);
            GUILayout.Space(4f);
            GUILayout.Label(Tr("Mod name:"), MenuLabel);
            SearchMark("Mod name:");
            // Known mods matching the typed text are offered as picks, each
            // standing for every spelling in its group.
            string typed = blacklistModInput.Trim();
            // matches holds one displayed spelling per group. variantsFor maps that spelling back
            // to its full group for AddModWithSpellings.
            List<string> matches = new List<string>();
            Dictionary<string, List<string>> variantsFor = new Dictionary<string, List<string>>(StringComparer.Ordinal);
            if (typed.Length > 0)
            {
                // Inside a group, the first spelling in group order that contains the typed text
                // (ignoring case) is the one shown. For typed "ab" in the group ["Xab","ABc"],
                // "Xab" is shown.
                foreach (List<string> group in KnownModGroups())
                {
                    string hit = null;
                    foreach (string spelling in group)
                        if (spelling.IndexOf(typed, StringComparison.OrdinalIgnoreCase) >= 0) { hit = spelling; break; }
                    if (hit == null) continue;
                    bool allBlocked = true;
                    // A group is hidden only when every spelling is already blocked. A partly
                    // blocked group is still offered, so its missing spellings can be added.
                    foreach (string spelling in group) if (!IsModBlacklisted(spelling)) allBlocked = false;
                    // A spelling already used as a key, shown by an earlier group, is skipped so
                    // two picks never share one entry in variantsFor.
                    if (allBlocked || variantsFor.ContainsKey(hit)) continue;
                    matches.Add(hit);
                    variantsFor[hit] = group;
                }
                // Spellings that start with what was typed are listed first.
                matches.Sort((string a, string b) =>
                {
                    // Prefix matches sort first, and ties sort alphabetically ignoring case. With
                    // typed "ab", a="Xab" and b="Abc" gives 1-0=1, so "Abc" comes before "Xab".
                    int comparison = (b.StartsWith(typed, StringComparison.OrdinalIgnoreCase) ? 1 : 0)
                                     - (a.StartsWith(typed, StringComparison.OrdinalIgnoreCase) ? 1 : 0);
                    return comparison != 0 ? comparison : string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
                });
            }
            string exactMatch = null;
            // A case-insensitive equal spelling is the exact match. If several are equal, the last
            // one in sorted order is kept.
            foreach (string option in matches)
                if (string.Equals(option, typed, StringComparison.OrdinalIgnoreCase)) exactMatch = option;
            // With no equal spelling, a single remaining match also counts as exact, so Enter and
            // Add take it.
            if (exactMatch == null && matches.Count == 1) exactMatch = matches[0];
            // Enter picks the exact or only match; with no matches it blocks
            // exactly what was typed.
            UnityEngine.Event current = UnityEngine.Event.current;
            // Enter counts only while the mod field has focus. The name compared must stay the
            // same as the one given by SetNextControlName below.
            bool modEnter = current.type == EventType.KeyDown
                            && (current.keyCode == KeyCode.Return || current.keyCode == KeyCode.KeypadEnter)
                            && GUI.GetNameOfFocusedControl() == "BSWModNameField";
            GUILayout.BeginHorizontal();
            GUI.SetNextControlName("BSWModNameField");
            blacklistModInput = TrackedTextField(blacklistModInput, 64, MenuField, GUILayout.ExpandWidth(true), GUILayout.MinHeight(Sz(22f)));
            bool modAdd = GUILayout.Button(Tr("Add"), flatButtonStyle ?? GUI.skin.button, GUILayout.MinWidth(Sz(60f)), GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(22f)));
            GUILayout.EndHorizontal();
            string pickedMod = null;
            if (typed.Length > 0)
            {
                if (matches.Count == 0) GUILayout.Label(Tr("No known mod matches. Add uses the text you typed."), MenuLabel);
                // At most six picks are drawn. With 9 matches there are 6 buttons and a "3 more
                // results" label.
                int shown = Mathf.Min(matches.Count, 6);
                for (int i = 0; i < shown; i++)
                    if (GUILayout.Button((string.Equals(matches[i], exactMatch, StringComparison.Ordinal) ? "> " : "+ ") + matches[i], flatButtonStyle ?? GUI.skin.button, GUILayout.MinHeight(Sz(20f)))) pickedMod = matches[i];
                if (matches.Count > shown) GUILayout.Label(Tr("{0} more results", matches.Count - shown), MenuLabel);
            }
            // Only one action runs per event: a clicked pick first, then Enter, then the Add
            // button.
            if (pickedMod != null)
            {
                AddModWithSpellings(pickedMod, variantsFor);
                blacklistModInput = string.Empty;
            }
            else if (modEnter)
            {
                // Enter is consumed even when it adds nothing. With several matches and none
                // exact, the input is kept so the user can narrow it.
                current.Use();
                if (exactMatch != null)
                {
                    AddModWithSpellings(exactMatch, variantsFor);
                    blacklistModInput = string.Empty;
                }
                else if (matches.Count == 0)
                {
                    AddBlockedMod(typed);
                    blacklistModInput = string.Empty;
                }
            }
            else if (modAdd)
            {
                // Unlike Enter, Add always acts: with several matches and none exact it blocks the
                // typed text literally.
                if (exactMatch != null) AddModWithSpellings(exactMatch, variantsFor);
                else AddBlockedMod(typed);
                blacklistModInput = string.Empty;
            }
            GUILayout.Label(Tr("A player with a blacklisted mod is kicked while they have it. Once they remove it they can join again. A name matches any mod whose name contains it."), MenuLabel);
            GUILayout.EndVertical();
        }

        /// <summary>
        /// Reports whether the ending cutscene is playing or ended within AfterEndGraceSeconds. It
        /// reads the isPlayingCinematic field of a PeakHandler object through reflection and caches
        /// the answer in cinematicNow.
        /// </summary>
        internal static bool IsEndCutscene()
        {
            // Polled at most every 0.5 s so per-frame callers stay cheap.
            // After the cutscene ends the answer stays true for a minute.
            try
            {
                float now = UnityEngine.Time.realtimeSinceStartup;
                // Between polls the last answer is returned unchanged.
                if (now < nextCinematicCheck) return cinematicNow;
                nextCinematicCheck = now + 0.5f;

                // The type and field lookup runs only once. If it fails, every later call returns
                // false without searching again.
                if (!cinematicLookupDone)
                {
                    cinematicLookupDone = true;
                    foreach (System.Reflection.Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        // Only assemblies whose name starts with "Assembly-CSharp" are searched
                        // for the type.
                        if (asm.GetName().Name?.StartsWith("Assembly-CSharp", StringComparison.Ordinal) != true) continue;
                        peakHandlerType = asm.GetType("PeakHandler");
                        if (peakHandlerType != null) break;
                    }
                    cinematicField = peakHandlerType?.GetField("isPlayingCinematic",
                                        BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                }
                if (peakHandlerType == null || cinematicField == null) return cinematicNow = false;

                // The restart can destroy and recreate the handler; rescan when
                // the cached instance is gone.
                if (peakHandlerObject == null && (now - lastCinematicAt) < AfterEndGraceSeconds) return cinematicNow = true;
                // The scene-wide search runs only when no instance is cached, not on every poll.
                if (peakHandlerObject == null) peakHandlerObject = UnityEngine.Object.FindFirstObjectByType(peakHandlerType);

                // Counts as active only when the field holds a boolean true. A missing object or
                // any other value reads as inactive.
                bool active = peakHandlerObject != null && cinematicField.GetValue(peakHandlerObject) is bool cut && cut;
                // Logs one note per cutscene start. The flag resets whenever the cutscene is seen
                // inactive, so the next start logs again.
                if (active && !cinematicLogged)
                {
                    cinematicLogged = true;
                    LobbyLogger.Record("NOTE", "ending cutscene / credits started | movement and air flags are held back until the lobby ends");
                }
                if (!active) cinematicLogged = false;
                if (active) lastCinematicAt = now;
                // The answer stays true until AfterEndGraceSeconds after the last poll that saw
                // the cutscene active.
                bool result = active || (now - lastCinematicAt) < AfterEndGraceSeconds;
                cinematicNow = result;
                return result;
            }
            catch { return cinematicNow = false; }
        }

        void BindHoverItemsConfig()
        {
            // The default is an empty string, which yields no configured words, so only the
            // built-in words apply.
            ConfigHoverItemNames = Config.Bind(
                "Exemptions",
                "HoverItemNames",
                "",
                "Optional. Comma-separated words. A player carrying an item whose name contains one of them is not flagged by the air checks (Airborne, Flight, Defying gravity, Walking on air, Super jump, Landing). Spaces, dashes and case are ignored.");
        }

        /// <summary>
        /// Keeps only letters and digits, lower-cased with the invariant culture. For example,
        /// "Sky-Lift 2" becomes "skylift2", and a text with no letters or digits becomes empty.
        /// </summary>
        static string Normalize(string text)
        {
            List<char> chars = new List<char>();
            foreach (char letter in text)
                if (char.IsLetterOrDigit(letter)) chars.Add(char.ToLowerInvariant(letter));
            return new string(chars.ToArray());
        }

        /// <summary>
        /// Returns the configured hover words, normalised, and re-splits them only when the config
        /// string has changed since the last call.
        /// </summary>
        static string[] HoverWords()
        {
            string raw = ConfigHoverItemNames != null ? ConfigHoverItemNames.Value : "";
            if (raw != hoverWordsSource)
            {
                hoverWordsSource = raw;
                // Words written by hand may carry case, spaces or dashes, so
                // each one is normalised.
                hoverWords = raw.Split(',').Select(Normalize).Where(w => w.Length > 0).ToArray();
            }
            return hoverWords;
        }

        /// <summary>
        /// Reads an instance property or field by name, public or not. A non-indexed property is
        /// tried first, then a field. A null target, a missing member or any exception gives null,
        /// so calls can be chained safely through missing links.
        /// </summary>
        static object Member(object target, string name)
        {
            if (target == null) return null;
            Type type = target.GetType();
            try
            {
                PropertyInfo property = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (property != null && property.GetIndexParameters().Length == 0) return property.GetValue(target);
                return type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(target);
            }
            catch { return null; }
        }

        /// <summary>
        /// Lists the item names a player carries, cached per actor for one second. Empty and failed
        /// results are cached too.
        /// </summary>
        internal static string[] LoadoutNames(int actorNum)
        {
            float now = UnityEngine.Time.time;
            // A cached entry younger than one second is returned as is, even if the loadout
            // changed meanwhile.
            if (LoadoutCache.TryGetValue(actorNum, out KeyValuePair<float, string[]> cached) && now - cached.Key < 1f) return cached.Value;
            List<string> names = new List<string>();
            try
            {
                if (Players.TryGetValue(actorNum, out PlayerData data) && data != null && data.PlayerComponent != null &&
                    TryGetCharacterData(data.PlayerComponent, out object character, out object characterData) && character != null)
                {
                    object current = Member(characterData, "currentItem");
                    // The held item gives its GameObject name. The Unity null check also skips a
                    // destroyed component.
                    if (current is Component item && item != null) names.Add(item.gameObject.name);
                    // Stowed items and the backpack are not in the held item.
                    object inventory = Member(character, "player");
                    List<object> containers = new List<object>();
                    if (Member(inventory, "itemSlots") is System.Collections.IEnumerable slots)
                        foreach (object slot in slots) containers.Add(slot);
                    containers.Add(Member(inventory, "tempFullSlot"));
                    containers.Add(Member(inventory, "backpackSlot"));
                    foreach (object container in containers)
                    {
                        if (container == null) continue;
                        // Each container needs a parameterless GetPrefabName. Containers without
                        // one, or with an empty result, add nothing.
                        MethodInfo prefab = container.GetType().GetMethod("GetPrefabName",
                            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                        if (prefab?.Invoke(container, null) is string name && name.Length > 0) names.Add(name);
                    }
                }
            }
            catch { }
            // Names gathered before an exception are kept and cached, so a failure gives a partial
            // list rather than none.
            string[] result = names.ToArray();
            LoadoutCache[actorNum] = new KeyValuePair<float, string[]>(now, result);
            return result;
        }

        /// <summary>
        /// Scans a player's afflictions no more than once per 0.25 s. A matching one
        /// extends that player's hover window to now plus HoverGraceSeconds.
        /// </summary>
        internal static void SampleHoverEffects(int actorNum, object character)
        {
            float now = UnityEngine.Time.time;
            if (HoverSampledAt.TryGetValue(actorNum, out float sampledAt) && now - sampledAt < 0.25f) return;
            // The timestamp is stored before the scan, so a scan that fails still waits out the
            // interval.
            HoverSampledAt[actorNum] = now;
            try
            {
                object afflictions = Member(Member(character, "refs"), "afflictions");
                if (!(Member(afflictions, "afflictionList") is System.Collections.IEnumerable list)) return;
                foreach (object affliction in list)
                {
                    if (affliction == null) continue;
                    MethodInfo getType = affliction.GetType().GetMethod("GetAfflictionType",
                        BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                    string kind = getType?.Invoke(affliction, null)?.ToString() ?? "";
                    // Matched by substring of the affliction type's text, so any kind whose name
                    // contains one of these words counts. The first hit ends the scan.
                    if (kind.Contains("Gravity") || kind.Contains("SuperJump") ||
                        kind.Contains("DoubleJump") || kind.Contains("Float") || kind.Contains("Wind"))
                    {
                        HoverEffectUntil[actorNum] = now + HoverGraceSeconds;
                        return;
                    }
                }
            }
            catch { }
        }

        internal static bool HoverEffectActive(int actorNum)
        {
            // The bound is inclusive: at exactly the stored time the effect still counts.
            return HoverEffectUntil.TryGetValue(actorNum, out float until) && UnityEngine.Time.time <= until;
        }

        // Several players off the ground for the same stretch is a
        // lobby-wide event, not someone flying: the player must be one of at
        // least two airborne others, and either three are airborne or all
        // present ones are.
        internal static bool GroupAirEvent(int actorNum)
        {
            try
            {
                // The local player is left out of both counts. The value is -1 when there is no
                // local player.
                int local = PhotonNetwork.LocalPlayer != null ? PhotonNetwork.LocalPlayer.ActorNumber : -1;
                int present = 0, airborne = 0;
                bool self = false;
                foreach (KeyValuePair<int, PlayerData> entry in Players)
                {
                    PlayerData other = entry.Value;
                    if (other == null || entry.Key == local || other.PlayerComponent == null) continue;
                    present++;
                    // Airborne means a recorded start time and at least eight seconds on the
                    // timer.
                    if (other.AirborneStartedAt >= 0f && other.AirborneTimer >= 8f)
                    {
                        airborne++;
                        if (entry.Key == actorNum) self = true;
                    }
                }
                // With present 4 and airborne 2 this is false (2<3 and 2≠4). With 2 of 2, or 3 of
                // 5, it is true.
                return self && airborne >= 2 && (airborne >= 3 || airborne == present);
            }
            catch { return false; }
        }

        // Logs the reason whenever the air checks are skipped for a player.
        public static bool HasHoverItem(int actorNum)
        {
            string reason = HoverExemptReason(actorNum);
            if (reason == null) return false;
            // Every exempt call is passed to LogSkip with its reason.
            LogSkip(actorNum, "air checks", reason);
            return true;
        }

        /// <summary>
        /// Returns the first reason that applies, or null. The checks run in this order: an active
        /// hover effect, a group air event, a built-in word in a carried item, then a configured
        /// word. Item names are normalised before the substring check.
        /// </summary>
        static string HoverExemptReason(int actorNum)
        {
            if (HoverEffectActive(actorNum)) return "hover / low-gravity effect active (effects: " + EffectsText(actorNum) + ")";
            if (GroupAirEvent(actorNum)) return "group air event: most of the lobby is off the ground at the same time";
            float now = UnityEngine.Time.time;
            string[] configured = HoverWords();
            foreach (string item in LoadoutNames(actorNum))
            {
                string compact = Normalize(item);
                foreach (string word in BuiltInHoverWords)
                    if (compact.Contains(word))
                    {
                        // Only built-in words refresh GliderSeenAt. A configured hover item gives
                        // no grace after it is dropped.
                        GliderSeenAt[actorNum] = now;
                        return "carrying " + item;
                    }
                foreach (string word in configured)
                    if (compact.Contains(word)) return "carrying configured hover item " + item;
            }
            // Grace lasts ten seconds after the last built-in sighting. Seen at 50.0, the reason
            // holds at 59.0 and is gone at 61.0.
            return GliderSeenAt.TryGetValue(actorNum, out float glider) && now - glider <= GliderGraceSeconds ? "had a Glider/Parasol a moment ago" : null;
        }

        /// <summary>
        /// Writes one line of a player's items and effects, at most once per actor every 30
        /// seconds. The time is stored before the work, so a failed attempt also waits.
        /// </summary>
        internal static void LogLoadout(int actorNum, string detector)
        {
            if (Instance == null) return;
            float now = UnityEngine.Time.time;
            if (LoadoutLoggedAt.TryGetValue(actorNum, out float last) && now - last < 30f) return;
            LoadoutLoggedAt[actorNum] = now;
            try
            {
                // "?" means the character data could not be read, and "none" means the affliction
                // list was read but was empty.
                string effects = "?";
                if (Players.TryGetValue(actorNum, out PlayerData data) && data != null && data.PlayerComponent != null &&
                    TryGetCharacterData(data.PlayerComponent, out object character, out object characterData) && character != null)
                {
                    object afflictions = Member(Member(character, "refs"), "afflictions");
                    if (Member(afflictions, "afflictionList") is System.Collections.IEnumerable list)
                    {
                        List<string> kinds = new List<string>();
                        foreach (object affliction in list)
                        {
                            if (affliction == null) continue;
                            MethodInfo getType = affliction.GetType().GetMethod("GetAfflictionType",
                                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                            // When an affliction has no GetAfflictionType method, its class name
                            // is used instead.
                            kinds.Add(getType?.Invoke(affliction, null)?.ToString() ?? affliction.GetType().Name);
                        }
                        effects = kinds.Count == 0 ? "none" : string.Join(", ", kinds.ToArray());
                    }
                }
                string items = string.Join(", ", LoadoutNames(actorNum));
                string line = string.Format("[Loadout] actor {0} | {1} | items: {2} | effects: {3}",
                    actorNum, detector, items.Length == 0 ? "none seen" : items, effects);
                Instance.Logger.LogInfo(line);
                // The same line goes to the lobby log without its "[Loadout] " prefix.
                LobbyNote("LOADOUT", line.Substring("[Loadout] ".Length), null, 0f);
            }
            catch { }
        }

        void BindIdentityConfig()
        {
            // On by default. It only controls log lines and never flags or kicks anyone.
            ConfigIdentityChecks = Config.Bind(
                "Logging",
                "IdentityChecks",
                true,
                "Write a lobby-log line when a player renames themselves mid-game or two players report the same account. Log only: nobody is flagged or kicked.");
        }
    }
}
