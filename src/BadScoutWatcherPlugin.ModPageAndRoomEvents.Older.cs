/*
 * Draws the per-player mod list window, reads a scout's character state by reflection so movement
 * checks can skip legitimate airborne cases, binds the security and kick settings, and keeps the
 * shared Players table in step with Photon room joins and leaves. DrawModPageContent builds a
 * ModView for modPageActor and hands each mod to DrawModRow, which shortens grouped names through
 * ShortModParts and keeps its expand state in ExpandedModRows. The reflection helpers all begin
 * with TryGetCharacterData, which reads a component's character field and then that object's data
 * field, and IsLandingExempt builds on IsFlightExempt and IsRecentlyWarped. OnEnable registers the
 * instance for Photon callbacks and OnDisable removes it, so the room callbacks run only while the
 * plugin is enabled. ExecuteKick acts only when the local client is master and drops the player
 * from Players after closing the connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using ExitGames.Client.Photon;
using BadScoutWatcher.Detectors;

namespace BadScoutWatcher
{
    public partial class BadScoutWatcherPlugin : BaseUnityPlugin, IInRoomCallbacks
    {
        /// <summary>
        /// Returns the mod unchanged when GroupMembers gives null; otherwise joins the shortened
        /// member names with "/".
        /// </summary>
        internal static string ShortModLabel(string mod)
        {
            List<string> members = GroupMembers(mod);
            return members == null ? mod : string.Join("/", ShortModParts(members).ToArray());
        }
        /// <summary>
        /// Tries ShortName prefix lengths 2, 3 and 4 in turn and returns the first list in which no
        /// two short names collide. The order of members is kept, so index i of the result matches
        /// members[i], which DrawModRow relies on for its tooltips. An empty input is unique on the
        /// first pass and returns an empty list.
        /// </summary>
        internal static List<string> ShortModParts(List<string> members)
        {
            for (int length = 2; length <= 4; length++)
            {
                List<string> parts = new List<string>();
                // Case-insensitive, so short names that differ only by letter case still count as
                // a collision.
                HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                bool unique = true;
                foreach (string member in members)
                {
                    string part = ShortName(member, length);
                    // The loop does not stop at the first collision; the list is still filled but
                    // is thrown away unless every entry was new.
                    if (!seen.Add(part)) unique = false;
                    parts.Add(part);
                }
                if (unique) return parts;
            }
            // No length from 2 to 4 made the names distinct, so a copy of the full member names is
            // used.
            return new List<string>(members);
        }
        /// <summary>
        /// Draws one row of the mod page: a grouped mod shows as many short names as fit on one
        /// line, each showing its full name on hover, plus a "+N more" or "Hide" toggle; other mods
        /// show as a single label. Remote players' rows also get a Blacklist toggle.
        /// </summary>
        private static void DrawModRow(string mod, bool isLocal)
        {
            List<string> members = GroupMembers(mod);
            Rect tipRect = new Rect();
            string tip = null;
            GUILayout.BeginHorizontal();
            if (members != null && members.Count > 1)
            {
                List<string> names = ShortModParts(members);
                // Width left for the inline names after room for the Blacklist button and the
                // expand button.
                float budget = modPageWidth - Sz(70f) - Sz(120f);
                int shown = 0;
                float used = 0f;
                // Counts how many names fit. Example: widths 80, 90 and 70 with a margin of 10
                // against a budget of 200 make used 90, 190, then 270, so the loop stops with
                // shown at 2.
                for (; shown < names.Count; shown++)
                {
                    used += MenuLabel.CalcSize(new GUIContent(names[shown])).x + LauncherMargin;
                    // The shown > 0 test keeps at least one name visible even when the first alone
                    // is wider than the budget.
                    if (used > budget && shown > 0) break;
                }
                bool expanded = ExpandedModRows.Contains(mod);
                GUILayout.BeginHorizontal(GUILayout.ExpandWidth(true));
                GUILayout.Label("•  ", MenuLabel, GUILayout.ExpandWidth(false));
                for (int i = 0; i < shown; i++)
                {
                    if (i > 0) GUILayout.Label("/", MenuLabel, GUILayout.ExpandWidth(false));
                    // GetRect is called in every event type so layout and repaint see the same
                    // controls; only the drawing depends on the event.
                    Rect part = GUILayoutUtility.GetRect(new GUIContent(names[i]), MenuLabel, GUILayout.ExpandWidth(false));
                    bool onPart = part.Contains(Event.current.mousePosition);
                    // During Repaint with the mouse over a part, the short label is not drawn; its
                    // rect and full name are kept so the tooltip is painted in that place after
                    // the row.
                    if (Event.current.type != EventType.Repaint || !onPart)
                    {
                        if (Event.current.type == EventType.Repaint)
                            MenuLabel.Draw(part, names[i], false, false, false, false);
                    }
                    else
                    {
                        tipRect = part;
                        // members[i] is the full name for names[i] because ShortModParts keeps the
                        // input order.
                        tip = members[i];
                    }
                }
                // The toggle also shows when every name fits but the row is expanded, so the full
                // list can still be collapsed with "Hide".
                if (shown < members.Count || expanded)
                {
                    string small = expanded ? "Hide" : "+" + (members.Count - shown) + " more";
                    if (GUILayout.Button(small, flatButtonStyle != null ? flatButtonStyle : GUI.skin.button, GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(18f))))
                    {
                        // HashSet.Add returns false when the mod is already present, so a second
                        // click removes it and the row collapses.
                        if (!ExpandedModRows.Add(mod)) ExpandedModRows.Remove(mod);
                    }
                }
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
            }
            else GUILayout.Label("•  " + (members != null ? members[0] : mod), MenuLabel, GUILayout.ExpandWidth(true));
            // Not offered for the local player's own list; the label follows the current blacklist
            // state of the mod.
            if (!isLocal && GUILayout.Button(IsModBlacklisted(mod) ? Tr("Unblacklist") : Tr("Blacklist"), flatButtonStyle != null ? flatButtonStyle : GUI.skin.button, GUILayout.MinWidth(Sz(70f)), GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(18f))))
                ToggleModBlacklist(mod);
            GUILayout.EndHorizontal();
            // The full member list goes below the closed horizontal group, so each name gets its
            // own line.
            if (members != null && members.Count > 1 && ExpandedModRows.Contains(mod))
            {
                foreach (string member in members) GUILayout.Label("        -  " + member, MenuLabel);
            }
            // Painted last, only on Repaint, so the box covers the row; its width is at least the
            // hovered part's and grows to the text width plus 4.
            if (tip != null && Event.current.type == EventType.Repaint)
            {
                Vector2 size = MenuLabel.CalcSize(new GUIContent(tip));
                Rect tipBox = new Rect(tipRect.x, tipRect.y, Mathf.Max(tipRect.width, size.x + 4f), tipRect.height);
                Color prev = GUI.color;
                // GUI.color tints the white texture into a dark fill that hides the short name
                // underneath; the previous color is restored before the text is drawn.
                GUI.color = new Color(0.10f, 0.12f, 0.17f);
                GUI.DrawTexture(tipBox, Texture2D.whiteTexture);
                GUI.color = prev;
                MenuLabel.Draw(tipBox, tip, false, false, false, false);
            }
        }

        /// <summary>
        /// Window function for the mod page of modPageActor. If that actor is no longer in Players,
        /// the page is closed by setting modPageActor to -1 and nothing is drawn.
        /// </summary>
        private void DrawModPageContent(int windowId)
        {
            PlayerData data;
            if (!Players.TryGetValue(modPageActor, out data) || data == null)
            {
                modPageActor = -1;
                return;
            }
            ModView view = GetModView(modPageActor);
            // Stored in a static field because the static DrawModRow reads it for its width
            // budget; it has to be set before any row is drawn.
            modPageWidth = modPageRect.width;
            Color prev = GUI.color;
            GUI.color = MenuAccent;
            // Thin accent strip across the top of the window, inset 8 on each side and never
            // narrower than 1.
            GUI.DrawTexture(new Rect(8f, 0f, Mathf.Max(1f, modPageRect.width - 16f), 3f), Texture2D.whiteTexture);
            GUI.color = prev;
            GUILayout.BeginHorizontal();
            // The style is built on first use inside the GUI call, where GUI.skin can be read, and
            // then reused each frame.
            if (modTitleStyle == null)
            {
                modTitleStyle = new GUIStyle(GUI.skin.label) { fontSize = 16, fontStyle = FontStyle.Bold, richText = true };
                modTitleStyle.normal.textColor = Color.white;
            }
            GUILayout.Label(Tr("Mods") + "  ·  " + RichClip(data.RawName, 24), modTitleStyle);
            GUILayout.FlexibleSpace();
            // The close button clears modPageActor, the same state used when the player has left.
            if (GUILayout.Button("X", flatButtonStyle != null ? flatButtonStyle : GUI.skin.button, GUILayout.Width(Sz(26f)), GUILayout.MinHeight(Sz(SafeLandingMinFallHeightMeters))))
                modPageActor = -1;
            GUILayout.EndHorizontal();

            string summary;
            // The source of the list picks the summary, checked in order: local list, host's list,
            // list shared by the player, then mods inferred from network traffic.
            if (view.IsLocal) summary = Tr("{0} installed (exact list from BepInEx)", view.Mods.Count);
            else if (view.FromHost) summary = Tr("{0} plugin(s), the host's exact list (sent by PEAKLib.Core)", view.Count);
            else if (view.Shared) summary = Tr("{0} mod(s), shared by their BadScoutWatcher", view.Count);
            else summary = Tr("{0} identified, {1} unidentified signal(s)", view.Mods.Count, view.Unidentified.Count);
            GUILayout.Label(summary, MenuLabel);

            modPageScroll = GUILayout.BeginScrollView(modPageScroll, GUILayout.ExpandHeight(true));
            // Empty state only when all three lists are empty; the text depends on whether this is
            // the local page.
            if (view.Mods.Count + view.Unidentified.Count + view.NotDeclared.Count == 0)
                GUILayout.Label(view.IsLocal ? Tr("The plugin list has not been read yet.") : Tr("No mod signals seen from this player yet."), MenuLabel);
            foreach (string mod in view.Mods) DrawModRow(mod, view.IsLocal);
            // A shared total above the number of received names means the list was cut short.
            // Example: SharedTotal 40 with 25 mods gives "+ 15 more".
            if (view.Shared && view.SharedTotal > view.Mods.Count)
                GUILayout.Label(Tr("+ {0} more (their list was too long to share in full)", view.SharedTotal - view.Mods.Count), MenuLabel);

            // Mods seen in traffic that the player's shared list leaves out, drawn with the same
            // row control.
            if (view.NotDeclared.Count > 0)
            {
                GUILayout.Space(4f);
                GUILayout.Label(Tr("Not in their shared list (but seen sending data)"), MenuLabel);
                foreach (string mod in view.NotDeclared) DrawModRow(mod, view.IsLocal);
            }
            if (view.Unidentified.Count > 0)
            {
                GUILayout.Space(4f);
                GUILayout.Label(Tr("Unidentified signals"), MenuLabel);
                foreach (string sample in view.Unidentified)
                    GUILayout.Label("•  " + sample, MenuLabel);
            }
            GUILayout.EndScrollView();
            // The footnote is only for other players: it marks a shared list as self-reported, and
            // otherwise explains that only networked mods are visible.
            if (!view.IsLocal)
            {
                if (modLineStyle == null)
                {
                    modLineStyle = new GUIStyle(GUI.skin.label) { fontSize = 11, wordWrap = true, richText = false };
                    modLineStyle.normal.textColor = new Color(0.72f, 0.72f, 0.8f);
                }
                GUILayout.Label(
                    view.Shared
                    ? Tr("A shared list is what the player's own mod reports. It can be edited, so treat it as a declaration.")
                    : Tr("Only mods that send network data can be seen. Ask the player to run BadScoutWatcher for an exact list."),
                    modLineStyle);
            }
            // Called after the other controls so the X button handles its clicks first; the drag
            // area spans the full width at header height.
            GUI.DragWindow(new Rect(0, 0, 10000f, OverlayHeaderHeight));
        }

        /// <summary>
        /// Reads the instance field "character" from the component, public or not, and then that
        /// object's field "data". It returns true only when both are found and non-null; any
        /// reflection exception resets both outputs to null and returns false.
        /// </summary>
        private static bool TryGetCharacterData(Component component, out object character, out object data)
        {
            character = null;
            data = null;
            try
            {
                FieldInfo characterField = component.GetType().GetField("character", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                character = characterField == null ? null : characterField.GetValue(component);
                if (character == null) return false;
                FieldInfo dataField = character.GetType().GetField("data", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                data = dataField == null ? null : dataField.GetValue(character);
                return data != null;
            }
            catch
            {
                character = null;
                data = null;
                return false;
            }
        }

        /// <summary>
        /// grounded starts at true, so a caller that ignores the return value treats an unreadable
        /// state as grounded. It returns true only when data has a bool field isGrounded.
        /// </summary>
        public static bool TryGetPeakGrounded(Component component, out bool grounded)
        {
            grounded = true;
            object character;
            object data;
            FieldInfo field;
            bool peakGrounded;
            try
            {
                if (!TryGetCharacterData(component, out character, out data) || data == null) return false;
                field = data.GetType().GetField("isGrounded", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                object value = field == null ? null : field.GetValue(data);
                if (value is bool) { peakGrounded = (bool)value; grounded = peakGrounded; return true; }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Answers whether a character may legitimately be off the ground. When character data
        /// can't be read, or any exception is thrown, the answer is exempt. The cheap field checks
        /// come first, and the actor-based hover and carry checks run only when none of them
        /// matched.
        /// </summary>
        public static bool IsFlightExempt(Component component)
        {
            object character;
            object data;
            try
            {
                if (!TryGetCharacterData(component, out character, out data) || data == null) return true;
                // Any of these bool fields being true exempts the character; a field that does not
                // exist yields null through ?. and is skipped.
                string[] flags = { "isClimbing", "isRopeClimbing", "isVineClimbing", "isCarried", "hasParachute", "_dead", "passedOut", "fullyPassedOut" };
                foreach (string name in flags)
                {
                    object v = data.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(data);
                    if (v is bool && (bool)v == true) return true;
                }

                // Any time spent in antigravity counts as exempt.
                object antigrav = data.GetType().GetField("timeInAntigrav", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(data);
                if (antigrav is float && (float)antigrav > 0f) return true;

                object climbHandle = data.GetType().GetField("currentClimbHandle", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(data);
                if (climbHandle != null) return true;

                // Balloon state lives on character.refs.balloons; currentBalloonCount is read as a
                // property, not a field.
                object refs = character?.GetType().GetField("refs", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(character);
                object balloons = refs?.GetType().GetField("balloons", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(refs);
                object balloonCount = balloons?.GetType().GetProperty("currentBalloonCount", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(balloons);
                if (balloonCount is int && (int)balloonCount > 0) return true;

                object parachuteOpen = balloons?.GetType().GetField("_isParachuteOpen", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(balloons);
                if (parachuteOpen is bool && (bool)parachuteOpen) return true;

                object holdingItem = data.GetType().GetProperty("currentItem", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(data);
                // Held items are matched by substring of their type name, not by type.
                if (holdingItem != null && (holdingItem.GetType().Name.Contains("Jetpack") || holdingItem.GetType().Name.Contains("Parasol"))) return true;

                object isInvincible = data.GetType().GetField("isInvincible", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(data);
                if (isInvincible is bool && (bool)isInvincible) return true;

                object lowGrav = data.GetType().GetField("lowGravAmount", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(data);
                // Values at or below 0.001 do not count as low gravity.
                if (lowGrav is float && (float)lowGrav > 0.001f) return true;

                // The photonView owner gives the actor number for the hover checks;
                // SampleHoverEffects runs before HoverEffectActive for that actor, and
                // HasOtherAirReason is used only for characters this client does not own.
                Character character2 = character as Character;
                if (character2 != null && character2.photonView != null && character2.photonView.Owner != null)
                {
                    int actor = character2.photonView.Owner.ActorNumber;
                    SampleHoverEffects(actor, character);
                    if (HoverEffectActive(actor)) return true;
                    if (!character2.photonView.IsMine && HasOtherAirReason(character2, data)) return true;
                }
                return false;
            }
            catch { return true; }
        }

        /// <summary>
        /// Extra airborne reasons for remote characters: being in the airport, passed out, carried
        /// or grabbed, holding an item with gliderHold set, or standing on top of another
        /// character. Exceptions give false.
        /// </summary>
        private static bool HasOtherAirReason(Character character, object data)
        {
            try
            {
                Type t = data.GetType();
                if (character.inAirport) return true;
                foreach (string name in new[] { "passedOut", "fullyPassedOut" })
                {
                    object v = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(data);
                    if (v is bool && (bool)v) return true;
                }
                foreach (string name in new[] { "carrier", "carrierCondor", "grabbingPlayer" })
                {
                    // Cast to UnityEngine.Object so the null test uses Unity's equality, which
                    // treats destroyed objects as null.
                    object carrier = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(data) as UnityEngine.Object;
                    if (carrier != null && carrier != null) return true;
                }
                // currentItem is tried as a property first and then as a field.
                object item = t.GetProperty("currentItem", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(data)
                             ?? t.GetField("currentItem", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(data);
                object gliderHold = item?.GetType().GetField("gliderHold", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(item);
                if (gliderHold is bool && (bool)gliderHold) return true;
                Vector3 centerForCarry = character.Center;
                foreach (Character other in Character.AllCharacters)
                {
                    if (other == null || other == character) continue;
                    Vector3 d = centerForCarry - other.Center;
                    // Counts as standing on another character when 0 to 2.5 above it and within
                    // 1.2 horizontally; 1.44 is 1.2 squared, so no square root is needed. Example:
                    // d = (0.6, 1.8, 0.8) gives 0.36 + 0.64 = 1.00, under 1.44, so true.
                    if (d.y > 0f && d.y < 2.5f && d.x * d.x + d.z * d.z < 1.44f) return true;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Calls refs.afflictions.GetCurrentStatus with the enum member whose underlying value is 0
        /// and returns its float result. It gives false when the method is missing, takes other
        /// than exactly one parameter, or returns something that is not a float.
        /// </summary>
        internal static bool TryGetPeakInjury(Component component, out float injury)
        {
            injury = 0f;
            object character;
            object data;
            try
            {
                if (!TryGetCharacterData(component, out character, out data) || character == null) return false;
                object refs = character?.GetType().GetField("refs", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(character);
                object afflictions = refs?.GetType().GetField("afflictions", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(refs);
                MethodInfo method = afflictions?.GetType().GetMethod("GetCurrentStatus", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (method == null || method.GetParameters().Length != 1) return false;

                Type parameterType = method.GetParameters()[0].ParameterType;
                // Enum.ToObject builds a value of the parameter's enum type without that type
                // being known at compile time.
                object enumValue = Enum.ToObject(parameterType, 0);
                object result = method.Invoke(afflictions, new[] { enumValue });
                if (result is float) { injury = (float)result; return true; }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Extends IsFlightExempt for landing checks with a parachute check and a recent warp
        /// check. Unreadable data counts as exempt, but an exception here gives false, unlike
        /// IsFlightExempt where it gives true.
        /// </summary>
        internal static bool IsLandingExempt(Component component)
        {
            object character;
            object data;
            try
            {
                if (IsFlightExempt(component)) return true;
                if (!TryGetCharacterData(component, out character, out data) || data == null) return true;
                object hasParachute = data?.GetType().GetField("hasParachute", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(data);
                if (hasParachute is bool && (bool)hasParachute) return true;

                return IsRecentlyWarped(component);
            }
            catch { return false; }
        }

        /// <summary>
        /// True while the character's warping property is set, or within 2 seconds of
        /// timeLastWarped. Example: Time.time 100.0 and timeLastWarped 98.5 give 1.5, under 2, so
        /// true.
        /// </summary>
        private static bool IsRecentlyWarped(Component component)
        {
            object character;
            try
            {
                character = component.GetType().GetField("character", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(component);
                if (character == null) return false;

                object warping = character.GetType().GetProperty("warping", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(character);
                if (warping is bool && (bool)warping) return true;

                object lastWarped = character.GetType().GetProperty("timeLastWarped", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(character);
                if (lastWarped is float) { float time = (float)lastWarped; return Time.time - time < 2f; }
                return false;
            }
            catch { return false; }
        }

        /// <summary>
        /// Binds the unidentified-block and kick settings first, then the unauthorized-RPC block,
        /// which is on by default.
        /// </summary>
        private void BindRpcBlockConfig()
        {
            BindUnidentifiedBlockConfig();
            BindCheatModKickConfig();
            ConfigBlockUnauthorizedRpcs = Config.Bind("Security", "BlockUnauthorizedRpcs", true,
                "Drop network commands the game never lets that player send: kicks while kick mode is off in the run, teleporting another scout without a warp item, teleporting yourself in the airport without a warp item, host-only commands from a non-host, and spawn-in-hand requests the game would not allow. Every block is written to the lobby log as an RPC line.");
        }

        /// <summary>
        /// Any value other than "Kick", in any letter case, means ban, and so does an entry that
        /// was never bound. "kick" gives false; "Ban" or null gives true.
        /// </summary>
        internal static bool AutoActionBans(ConfigEntry<string> entry)
        {
            return entry == null || !string.Equals(entry.Value, "Kick", StringComparison.OrdinalIgnoreCase);
        }
        private void BindCheatModKickConfig()
        {
            // AcceptableValueList limits both action settings to "Ban" or "Kick" in the BepInEx
            // config.
            ConfigAutoKickAction = Config.Bind("Host Rules", "AutoKickAction", "Ban",
                new ConfigDescription("What auto-kick does to a player: 'Ban' uses the game's kick, which also stops that player rejoining this lobby; 'Kick' only disconnects them, so they can rejoin.",
                new AcceptableValueList<string>(new[] { "Ban", "Kick" })));
            ConfigBlacklistAction = Config.Bind("Blacklist", "Action", "Ban",
                new ConfigDescription("What the blacklist does to a blacklisted player or a player with a blacklisted mod: 'Ban' (game kick, they cannot rejoin this lobby) or 'Kick' (disconnect only, they can rejoin and will be removed again while they stay blacklisted).",
                new AcceptableValueList<string>(new[] { "Ban", "Kick" })));
            ConfigAutoKickCheatMods = Config.Bind("Host Rules", "AutoKickCheatMods", true,
                "When AutoKick is on and you host: also kick players whose game shows a known cheat mod (Cherry, Atlas, PEAK-MX), even before they do anything. Admin consoles such as PeakConsole are only reported, never kicked.");
        }

        private void BindUnidentifiedBlockConfig()
        {
            ConfigBlockUnidentifiedRpcs = Config.Bind("Security", "BlockUnidentifiedRpcs", false,
                "Drop every network command from other players that is neither the game's own nor from a mod you have installed (the 'unidentified signals' in the Mods panel). Off by default: it protects your game only, and it can hide a mod's messages that you do not have. Each drop is written to the lobby log as an RPC line, once per player and name.");
        }

        /// <summary>
        /// Off when the entry is not bound, matching its default of false.
        /// </summary>
        internal static bool BlockUnidentifiedOn { get { return ConfigBlockUnidentifiedRpcs != null && ConfigBlockUnidentifiedRpcs.Value; } }
        /// <summary>
        /// On when the entry is not bound, matching its default of true.
        /// </summary>
        internal static bool BlockRpcsOn { get { return ConfigBlockUnauthorizedRpcs == null || ConfigBlockUnauthorizedRpcs.Value; } }

        private void OnEnable()
        {
            // Registers this instance for Photon callbacks, which is how the IInRoomCallbacks
            // methods below get called.
            PhotonNetwork.AddCallbackTarget(this);
        }

        private void OnDisable()
        {
            PhotonNetwork.RemoveCallbackTarget(this);
            // Unregisters the callbacks and undoes every anti-fling collision change, so disabling
            // the plugin leaves no collisions altered.
            RestoreAllAntiFlingCollisions();
        }

        /// <summary>
        /// Creates a PlayerData only when none exists for the actor. A blank nickname falls back to
        /// "Scout #actor" and a blank UserId to "0"; both timers start at the join time.
        /// BlacklistTick runs right away, so a blacklisted newcomer is handled on joining.
        /// </summary>
        public void OnPlayerEnteredRoom(Photon.Realtime.Player newPlayer)
        {
            if (newPlayer == null) return;
            float now = Time.time;
            int actor = newPlayer.ActorNumber;
            string name = !string.IsNullOrEmpty(newPlayer.NickName) ? newPlayer.NickName : $"Scout #{actor}";
            PlayerData data;
            if (!Players.TryGetValue(actor, out data) || data == null)
            {
                Players[actor] = new PlayerData
                {
                    PlayerName = name,
                    PlayerId = string.IsNullOrEmpty(newPlayer.UserId) ? "0" : newPlayer.UserId,
                    ActorNumber = actor,
                    NetPlayer = newPlayer,
                    LastDecayTime = now,
                    LastCheckTime = now
                };
            }
            LobbyLogger.PlayerJoined(newPlayer);
            BlacklistTick();
        }

        public void OnPlayerLeftRoom(Photon.Realtime.Player otherPlayer)
        {
            // Logged before the null check, so the logger receives the player even when it is
            // null.
            LobbyLogger.PlayerLeft(otherPlayer);
            if (otherPlayer != null && Players.ContainsKey(otherPlayer.ActorNumber))
            {
                Players.Remove(otherPlayer.ActorNumber);
            }
            // Per-actor state in the RPC shield and the extra detectors is dropped along with the
            // Players entry.
            if (otherPlayer != null) AntiCheatRpcShieldPatch.ForgetActor(otherPlayer.ActorNumber);
            if (otherPlayer != null) BadScoutWatcher.Detectors.ExtraDetectorEngine.Forget(otherPlayer.ActorNumber);
        }
        /// <summary>
        /// Empty bodies that satisfy IInRoomCallbacks; these events are not used here.
        /// </summary>
        public void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged) { }
        public void OnPlayerPropertiesUpdate(Photon.Realtime.Player targetPlayer, Hashtable changedProps) { }
        public void OnMasterClientSwitched(Photon.Realtime.Player newMasterClient) { }

        private void BindMenuInputConfig()
        {
            ConfigFreezeCameraInMenu = Config.Bind("General", "FreezeCameraWhileMenuOpen", true,
                "While the BadScoutWatcher menu is open the mouse moves the cursor only: the game camera stays where it is.");
        }

        internal static bool FreezeCameraNow
        {
            // True only while the menu is shown and the setting is on, or was never bound.
            get { return ShowUI && (ConfigFreezeCameraInMenu == null || ConfigFreezeCameraInMenu.Value); }
        }

        /// <summary>
        /// False when not connected or there is no master client. It compares Player objects when
        /// NetPlayer is known, otherwise actor numbers.
        /// </summary>
        public static bool IsPlayerHost(PlayerData player)
        {
            if (!PhotonNetwork.IsConnected || PhotonNetwork.MasterClient == null) return false;
            if (player.NetPlayer != null) return player.NetPlayer.Equals(PhotonNetwork.MasterClient);
            return player.ActorNumber == PhotonNetwork.MasterClient.ActorNumber;
        }

        /// <summary>
        /// Copies the player's IsMuted flag onto the game character's data. The character comes
        /// from the player component, or else from PlayerHandler. The local character is skipped,
        /// and the view owner's actor must match so the flag can't land on another player's
        /// character; the field is written only when it differs.
        /// </summary>
        public static void ApplyVoiceMuteState(PlayerData player)
        {
            if (player == null) return;
            Character target = ResolvePlayerCharacter(player.PlayerComponent);
            if (target == null && player.NetPlayer != null)
            {
                try { target = PlayerHandler.GetPlayerCharacter(player.NetPlayer); } catch { }
            }
            if (target == null) return;
            if (target.IsLocal) return;
            PhotonView photonView = target.photonView;
            if (photonView == null || photonView.Owner == null || photonView.Owner.ActorNumber != player.ActorNumber) return;
            CharacterData data = target.data;
            if (data == null) return;
            if (data.isMuted != player.IsMuted) data.isMuted = player.IsMuted;
        }

        /// <summary>
        /// Runs the cheat-mod kick check at most once per second, then reapplies mute to each muted
        /// player no more often than POLL_INTERVAL. Example: at now 10.2 with nextCheatModKickCheck
        /// 10.0 the check runs and the next one is due at 11.2.
        /// </summary>
        private static void RefreshMutedPlayers()
        {
            float now = Time.time;
            if (now >= nextCheatModKickCheck)
            {
                nextCheatModKickCheck = now + 1f;
                // Exceptions are swallowed so a failing kick check does not stop the mute refresh
                // below.
                try { KickCheatModUsers(); } catch { }
            }
            foreach (PlayerData data in Players.Values)
            {
                if (data == null || !data.IsMuted) continue;
                if (now - data.LastMuteRefreshTime < POLL_INTERVAL) continue;
                data.LastMuteRefreshTime = now;
                ApplyVoiceMuteState(data);
            }
        }

        /// <summary>
        /// Leaves the room only on a non-master client and only when the RPC sender is the current
        /// master client; a kick command from anyone else is ignored.
        /// </summary>
        [PunRPC]
        public void RPC_KickPlayerCommand()
        {
            if (!PhotonNetwork.IsMasterClient && PhotonNetwork.MasterClient != null && CurrentRpcSenderActorNumber == PhotonNetwork.MasterClient.ActorNumber)
            {
                Debug.LogWarning("[BadScoutWatcher] Received kick command from host. Leaving room...");
                if (PhotonNetwork.InRoom)
                {
                    PhotonNetwork.LeaveRoom();
                }
            }
        }

        /// <summary>
        /// Host-only removal of a player. With ban, the game's PlayerHandler.Kick runs first, and
        /// in both modes the Photon connection is closed. A non-host attempt is logged to the lobby
        /// log; a missing, local or master target only gets a debug warning.
        /// </summary>
        public static void ExecuteKick(PlayerData player, bool ban)
        {
            string verb = ban ? "BAN" : "KICK";
            if (player == null) return;
            if (!PhotonNetwork.IsMasterClient)
            {
                Debug.LogWarning("[BadScoutWatcher] Kick action failed: you are not the room host.");
                LobbyLogger.Record(verb, $"FAILED for {player.PlayerName} (actor {player.ActorNumber}): you are not the room host");
                return;
            }
            // The local player and the master client can never be targets.
            if (player.NetPlayer == null || player.NetPlayer.IsLocal || player.NetPlayer.IsMasterClient)
            {
                Debug.LogWarning($"[BadScoutWatcher] Kick action failed: no kickable room player for actor {player.ActorNumber}.");
                return;
            }

            try
            {
                // Ban also uses the game's own PlayerHandler.Kick;
                // Kick = just close the Photon connection, so the player can rejoin.
                if (ban) PlayerHandler.Kick(player.ActorNumber);
                // The result only says whether Photon accepted the close request; it is logged as
                // is.
                bool closed = PhotonNetwork.CloseConnection(player.NetPlayer);
                Debug.Log($"[BadScoutWatcher] {verb} requested for {player.PlayerName} (actor {player.ActorNumber}); Photon close accepted: {closed}.");
                LobbyLogger.Record(verb, $"{player.PlayerName} (actor {player.ActorNumber}) | threat {player.ThreatScore}% | Photon close accepted: {closed}");
                // The entry is removed right away; the later OnPlayerLeftRoom checks ContainsKey
                // first, so removing it again is harmless.
                Players.Remove(player.ActorNumber);
            }
            catch (Exception e)
            {
                Debug.LogError($"[BadScoutWatcher] Host kick failed: {e}");
            }
        }
    }
}
