/*
 * Shows each lobby player's mods, reads the game's character state to decide when airtime or a
 * hard landing has an innocent reason, binds the settings for network-command blocking and
 * automatic removal, and records players as they join the room. A player's Mods button toggles
 * modPageActor, which DrawModPage checks each frame and turns into a separate window whose content
 * draws one row per mod; modPageActor is -1 whenever no page is open. The page stores its width in
 * modPageWidth before drawing rows, and DrawModRow reads that width to decide how many group
 * members fit. The character checks share TryGetCharacterData, which looks up fields by name
 * through reflection, so a renamed game field makes a check fall back to its default instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using BepInEx;
using BepInEx.Configuration;
using Photon.Pun;
using Photon.Realtime;
using ExitGames.Client.Photon;
using HarmonyLib;
using UnityEngine;

namespace BadScoutWatcher;

public partial class BadScoutWatcherPlugin : BaseUnityPlugin, IInRoomCallbacks

{
    /// <summary>
    /// Returns true on the frame the button is clicked, and always returns false without drawing
    /// anything when the mod scan is off.
    /// </summary>
    internal static bool DrawModButton(PlayerData p)

    {
        if (!ModScanOn)
        {
            return false;
        }
        // Both styles are built together on first use, so a non-null modButtonStyle means
        // modButtonOpenStyle exists as well.
        if (modButtonStyle == null)
        {
            modButtonStyle = BuildModButtonStyle(
                new Color(1f, 1f, 1f, 0.12f), new Color(1f, 1f, 1f, 0.22f), Color.white);
            modButtonOpenStyle = BuildModButtonStyle(
                MenuAccent, new Color(MenuAccent.r, MenuAccent.g, MenuAccent.b, 0.85f), new Color(0.03f, 0.07f, 0.09f, 1f));
        }
        // Each style keeps its GUIStyle object even after its background texture has become null,
        // so the textures are refilled separately with the same colours the style was built with.
        if (modButtonStyle.normal.background == null)
        {
            FillModButtonTextures(modButtonStyle, new Color(1f, 1f, 1f, 0.12f), new Color(1f, 1f, 1f, 0.22f));
        }
        if (modButtonOpenStyle.normal.background == null)
        {
            FillModButtonTextures(modButtonOpenStyle, MenuAccent, new Color(MenuAccent.r, MenuAccent.g, MenuAccent.b, 0.85f));
        }
        var view = GetModView(p.ActorNumber);
        // A remote player always gets a count, even a zero one; the local player's button drops
        // the count until their mod list has entries.
        var text = !view.IsLocal || view.Mods.Count > 0
            ? Tr("Mods") + " " + view.Count
            : Tr("Mods");
        // The accent style marks the one player whose page is open at the moment.
        var style = modPageActor == p.ActorNumber ? modButtonOpenStyle : modButtonStyle;

        // Always a definite width: with GUILayout.ExpandWidth this button would split the row 50/50 with
        // the weighting bar, so the two would end up the same width on every player.
        var width = Mathf.Max(68f, style.CalcSize(new GUIContent(text)).x + 6f);
        // Example: text 50 pixels wide gives max(68, 56) = 68; text 80 pixels wide gives 86, so
        // short labels share one minimum width.
        var rect = GUILayoutUtility.GetRect(width, Sz(22f), style, GUILayout.Width(width), GUILayout.Height(Sz(22f)), GUILayout.ExpandHeight(false));
        rect.y -= Sz(0.5f);
        return GUI.Button(rect, text, style);
    }

    internal static void ToggleModPage(PlayerData p)
    {
        // Clicking the open player's button closes the page, and clicking any other player's
        // button switches the page to them; the scroll position starts over in both cases.
        modPageActor = modPageActor == p.ActorNumber ? -1 : p.ActorNumber;
        modPageScroll = Vector2.zero;
    }

    // The Mods page, in its own window beside the overlay.
    private void DrawModPage()
    {
        // A negative actor means the page is closed.
        if (modPageActor < 0)
        {
            return;
        }
        // The player has left, or the option was switched off. Note that nobody closes this page "because
        // OnPlayerLeftRoom happened" - it is simply no longer there to be shown.
        if (!ModScanOn || !Players.ContainsKey(modPageActor))
        {
            modPageActor = -1;
            return;
        }

        // The first time the page opens it is placed to the right of the overlay, 8 pixels from
        // its edge; after that the position the user dragged it to is kept.
        if (!modPagePlaced)
        {
            modPagePlaced = true;
            modPageRect.x = windowRect.xMax + 8f;
            modPageRect.y = windowRect.y + 60f;
        }
        // The size is capped to the screen less a 20-pixel margin, but never below 240 by 160, and
        // the window is then clamped back on screen. Example: on a 1920-wide screen a 400-wide
        // page at x = 1800 moves to x = 1520.
        modPageRect.width = Mathf.Min(modPageRect.width, Mathf.Max(240f, Screen.width - 20f));
        modPageRect.height = Mathf.Min(modPageRect.height, Mathf.Max(160f, Screen.height - 20f));
        modPageRect.x = Mathf.Clamp(modPageRect.x, 0f, Mathf.Max(0f, Screen.width - modPageRect.width));
        modPageRect.y = Mathf.Clamp(modPageRect.y, 0f, Mathf.Max(0f, Screen.height - modPageRect.height));

        // The same window id is passed to BringWindowToFront, so this page is drawn above the
        // overlay it sits beside.
        modPageRect = GUI.Window(8891, modPageRect, DrawModPageContent, GUIContent.none, windowStyle ?? GUI.skin.window);
        GUI.BringWindowToFront(8891);
    }

    // A group label is GroupPrefix followed by " / "-separated members, possibly ending in " ...".
    // Returns the members, or null when this is not a group label at all.
    internal static List<string> GroupMembers(string mod)
    {
        if (!mod.StartsWith(GroupPrefix, StringComparison.Ordinal))
        {
            return null;
        }
        // Example: the prefix followed by "A / B / C ..." gives ["A", "B", "C"]; the trailing "
        // ..." is removed before splitting so it never becomes a member.
        var body = mod.Substring(GroupPrefix.Length);
        if (body.EndsWith(" ...", StringComparison.Ordinal))
        {
            body = body.Substring(0, body.Length - 4);
        }
        var members = new List<string>();
        foreach (var part in body.Split(new[] { " / " }, StringSplitOptions.RemoveEmptyEntries))
        {
            var member = part.Trim();
            if (member.Length > 0)
            {
                members.Add(member);
            }
        }
        // A prefix with nothing usable after it also counts as not a group, so callers can test
        // for null alone.
        return members.Count > 0 ? members : null;
    }

    // Short form of a mod name, built from its words: a word ends at anything that is not a letter or
    // digit, at a lower-to-upper case change and between digits and letters.
    static string ShortName(string name, int letters)
    {
        var sb = new StringBuilder();
        var word = new StringBuilder();

        // Moves the current word into the result and clears it; the letters budget decides whether
        // a space goes in front of it.
        void Flush()
        {
            if (word.Length == 0)
            {
                return;
            }
            sb.Append(letters > 0 && !string.IsNullOrEmpty(sb.ToString()) ? " " + word : word.ToString());
            letters -= Math.Min(letters, word.Length);
            word.Length = 0;
        }

        for (int i = 0; i < name.Length; i++)
        {
            char c = name[i];
            if (!char.IsLetterOrDigit(c))
            {
                Flush();
                continue;
            }
            // Example: "BetterClimb2" breaks into "Better", "Climb" and "2": at the lower-to-upper
            // change before 'C' and at the letter-to-digit change before '2'.
            var upperBoundary = i > 0 && char.IsUpper(c) && char.IsLower(name[i - 1]);
            var digitBoundary = i > 0 && char.IsDigit(c) != char.IsDigit(name[i - 1]);
            if (upperBoundary || digitBoundary)
            {
                Flush();
            }
            word.Append(c);
        }
        Flush();

        // A name with no letters or digits at all produces no words and comes back unchanged.
        return sb.Length > 0 ? sb.ToString() : name;
    }

    internal static string ShortModLabel(string mod)
    {
        // Anything that is not a group label is shown exactly as given.
        var members = GroupMembers(mod);
        if (members == null)
        {
            return mod;
        }
        // Short, but long enough that the members do not merge: they are still different mods and must
        // read as such.
        return string.Join("/", ShortModParts(members));
    }

    // Short names for a group's members, from two letters up to four, at the first length where no two
    // of them read the same; the full names when even four letters do not keep them apart.
    internal static List<string> ShortModParts(List<string> members)
    {
        for (int letters = 2; letters <= 4; letters++)
        {
            var parts = new List<string>();
            // The comparison ignores case, so two short names that differ only in case still count
            // as a clash.
            var taken = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var merged = false;
            foreach (var member in members)
            {
                var part = ShortName(member, letters);
                if (!taken.Add(part))
                {
                    merged = true;
                }
                parts.Add(part);
            }
            if (!merged)
            {
                return parts;
            }
        }
        // Returns a new list rather than the caller's own, so changes to the result never reach
        // the members list.
        return new List<string>(members);
    }

    // One line of the list. A group shows the short names of as many members as fit on the line, then a
    // button to list every member underneath. What fits depends on the page width, so a wide window shows
    // more. A remote player's line also gets a Blacklist / Unblacklist button.
    private static void DrawModRow(string mod, bool isLocal)
    {
        var members = GroupMembers(mod);
        var hoveredSlot = new Rect();
        string hoveredName = null;
        GUILayout.BeginHorizontal();
        if (members != null && members.Count > 1)
        {
            var parts = ShortModParts(members);
            // The space left for short names is the page width minus the Blacklist button's
            // minimum width and a further fixed allowance. Example: with 300 pixels left and
            // pieces measuring 100 each, the running totals are 112, 224 and 336, so two pieces
            // are shown.
            var availableWidth = modPageWidth
                - Sz(70f)
                - Sz(120f);
            int shown = 0;
            float used = 0f;
            while (shown < parts.Count)
            {
                used += MenuLabel.CalcSize(new GUIContent(parts[shown])).x + 12f;
                // The shown > 0 condition always lets the first piece through, even when it alone
                // is wider than the space.
                if (used > availableWidth && shown > 0)
                {
                    break;
                }
                shown++;
            }
            // An expanded row keeps its button, so it can be hidden again.
            var expanded = ExpandedModRows.Contains(mod);
            GUILayout.BeginHorizontal(GUILayout.ExpandWidth(true));
            GUILayout.Label("•  ", MenuLabel, GUILayout.ExpandWidth(false));
            for (int i = 0; i < shown; i++)
            {
                if (i > 0)
                {
                    GUILayout.Label("/", MenuLabel, GUILayout.ExpandWidth(false));
                }
                // Rect of the piece actually drawn, so a hovered short name can show its full name there.
                var slot = GUILayoutUtility.GetRect(new GUIContent(parts[i]), MenuLabel, GUILayout.ExpandWidth(false));
                var hovered = slot.Contains(Event.current.mousePosition);
                // Outside Repaint nothing is drawn, though the rect is still reserved, so layout
                // and repaint passes see the same slots.
                if (Event.current.type != EventType.Repaint)
                {
                }
                else if (hovered)
                {
                    // A hovered piece is not drawn here; its slot and full name are kept and drawn
                    // once the row has been laid out.
                    hoveredSlot = slot;
                    hoveredName = members[i];
                }
                else MenuLabel.Draw(slot, parts[i], false, false, false, false);
            }
            // The button appears when members are hidden, and stays while the row is expanded so
            // the list can be collapsed again.
            if (shown < members.Count || expanded)
            {
                var caption = expanded ? "Hide" : "+" + (members.Count - shown) + " more";
                if (GUILayout.Button(caption, flatButtonStyle ?? GUI.skin.button, GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(18f))))
                {
                    // HashSet.Add returns false when the row is already expanded, so one click
                    // either adds or removes it.
                    if (!ExpandedModRows.Add(mod))
                    {
                        ExpandedModRows.Remove(mod);
                    }
                }
            }
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
        }
        else
        {
            // A group with exactly one member shows that member's full name rather than the group
            // label.
            GUILayout.Label("•  " + (members != null ? members[0] : mod), MenuLabel,
                GUILayout.ExpandWidth(true));
        }
        // The local player's own rows never get a blacklist button.
        if (!isLocal && GUILayout.Button(Tr(IsModBlacklisted(mod) ? "Unblacklist" : "Blacklist"), flatButtonStyle ?? GUI.skin.button,
                GUILayout.MinWidth(Sz(70f)), GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(18f))))
        {
            ToggleModBlacklist(mod);
        }
        GUILayout.EndHorizontal();
        // The expanded list is drawn after the row's horizontal group ends, so each member gets a
        // full-width line of its own.
        if (members != null && members.Count > 1 && ExpandedModRows.Contains(mod))
        {
            foreach (var member in members)
            {
                GUILayout.Label("        -  " + member, MenuLabel);
            }
        }
        // Full name of a hovered short name, drawn over it on Repaint only, on top of what was laid out that frame.
        if (hoveredName != null && Event.current.type == EventType.Repaint)
        {
            var size = MenuLabel.CalcSize(new GUIContent(hoveredName));
            // The box is at least as wide as the slot and widens to the full name plus 4 pixels,
            // and is filled with an opaque colour so the short name under it does not show
            // through.
            var box = new Rect(hoveredSlot.x, hoveredSlot.y, Mathf.Max(hoveredSlot.width, size.x + 4f), hoveredSlot.height);
            var before = GUI.color;
            GUI.color = new Color(0.10f, 0.12f, 0.17f, 1f);
            GUI.DrawTexture(box, Texture2D.whiteTexture);
            // GUI.color is restored right after the fill so the label and later controls are not
            // tinted.
            GUI.color = before;
            MenuLabel.Draw(box, hoveredName, false, false, false, false);
        }
    }

    // The page itself: a title with the player and a close button, what kind of list this is, then the
    // mods, the senders missing from a shared list and the unidentified signals.
    private void DrawModPageContent(int windowId)
    {
        // The player can vanish between DrawModPage's check and this callback, so the page closes
        // itself here too.
        if (!Players.TryGetValue(modPageActor, out var player) || player == null)
        {
            modPageActor = -1;
            return;
        }
        var view = GetModView(modPageActor);
        // Set before any row is drawn, because DrawModRow is static and reads this value for its
        // fitting.
        modPageWidth = modPageRect.width;

        var savedColor = GUI.color;
        DrawMenuLine(new Rect(8f, 0f, Mathf.Max(1f, modPageRect.width - 16f), 3f));
        GUI.color = savedColor;

        // Title row: who, and a close button.
        GUILayout.BeginHorizontal();
        if (modTitleStyle == null)
        {
            modTitleStyle = new GUIStyle(GUI.skin.label) { fontSize = 16, fontStyle = FontStyle.Bold, richText = true };
            modTitleStyle.normal.textColor = Color.white;
        }
        GUILayout.Label(Tr("Mods") + "  ·  " + (StreamerOn ? StreamerLabel(player) : RichClip(player.RawName, 24)),
            modTitleStyle);
        GUILayout.FlexibleSpace();
        if (GUILayout.Button("X", flatButtonStyle ?? GUI.skin.button,
            GUILayout.Width(Sz(26f)), GUILayout.MinHeight(Sz(22f))))
        {
            modPageActor = -1;
        }
        GUILayout.EndHorizontal();

        string listDesc;
        // The description follows a fixed priority: the local exact list, then a list from the
        // host, then a list the player shared, and otherwise only the signals seen.
        if (view.IsLocal)
        {
            listDesc = Tr("{0} installed (exact list from BepInEx)", view.Mods.Count);
        }
        else if (view.FromHost)
        {
            listDesc = Tr("{0} plugin(s), the host's exact list (sent by PEAKLib.Core)", view.Count);
        }
        else if (view.Shared)
        {
            listDesc = Tr("{0} mod(s), shared by their BadScoutWatcher", view.Count);
        }
        else
        {
            listDesc = Tr("{0} identified, {1} unidentified signal(s)", view.Mods.Count, view.Unidentified.Count);
        }
        GUILayout.Label(listDesc, MenuLabel);

        modPageScroll = GUILayout.BeginScrollView(modPageScroll, GUILayout.ExpandHeight(true));
        // The empty message covers all three lists together, so a player with only unidentified
        // signals does not get it.
        if (view.Mods.Count + view.Unidentified.Count + view.NotDeclared.Count == 0)
        {
            GUILayout.Label(view.IsLocal
                ? Tr("The plugin list has not been read yet.")
                : Tr("No mod signals seen from this player yet."), MenuLabel);
        }
        foreach (var mod in view.Mods)
        {
            DrawModRow(mod, view.IsLocal);
        }
        // Shows how many entries the player declared beyond those that arrived in the shared list.
        if (view.Shared && view.SharedTotal > view.Mods.Count)
        {
            GUILayout.Label(Tr("+ {0} more (their list was too long to share in full)", view.SharedTotal - view.Mods.Count), MenuLabel);
        }
        if (view.NotDeclared.Count > 0)
        {
            GUILayout.Space(4f);
            GUILayout.Label(Tr("Not in their shared list (but seen sending data)"), MenuLabel);
            foreach (var mod in view.NotDeclared)
            {
                // Rows here keep their blacklist buttons, so mods that were seen but not declared
                // can be blacklisted too.
                DrawModRow(mod, view.IsLocal);
            }
        }
        if (view.Unidentified.Count > 0)
        {
            GUILayout.Space(4f);
            GUILayout.Label(Tr("Unidentified signals"), MenuLabel);
            foreach (var mod in view.Unidentified)
            {
                // Unidentified signals are plain labels with no blacklist button.
                GUILayout.Label("•  " + mod, MenuLabel);
            }
        }
        GUILayout.EndScrollView();

        if (!view.IsLocal)
        {
            if (modLineStyle == null)
            {
                modLineStyle = new GUIStyle(GUI.skin.label) { fontSize = 11, wordWrap = true, richText = false };
                modLineStyle.normal.textColor = new Color(0.72f, 0.72f, 0.8f);
            }
            GUILayout.Label(view.Shared
                ? Tr("A shared list is what the player's own mod reports. It can be edited, so treat it as a declaration.")
                : Tr("Only mods that send network data can be seen. Ask the player to run BadScoutWatcher for an exact list."),
                modLineStyle);
        }

        // Drag is called last, so the close button and rows above take their clicks first; the
        // 10000 width covers any page width, while the height limits dragging to the header.
        GUI.DragWindow(new Rect(0, 0, 10000, OverlayHeaderHeight));
    }

    /// <summary>
    /// Follows component.character and then character.data by field name, public or not; any
    /// missing link or exception gives false with both outputs null.
    /// </summary>
    private static bool TryGetCharacterData(Component component, out object character, out object data)
    {
        character = null;
        data = null;
        try
        {
            character = component.GetType()
                .GetField("character", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                ?.GetValue(component);
            if (character == null)
            {
                return false;
            }
            data = character.GetType()
                .GetField("data", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                ?.GetValue(character);
            return data != null;
        }
        catch
        {
            character = null;
            data = null;
            return false;
        }
    }

    public static bool TryGetPeakGrounded(Component component, out bool grounded)
    {
        // Grounded stays true when the value cannot be read, so a caller that ignores the return
        // value never treats an unreadable player as airborne.
        grounded = true;
        try
        {
            if (!TryGetCharacterData(component, out _, out var data))
            {
                return false;
            }
            var field = data.GetType().GetField("isGrounded", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (field?.GetValue(data) is bool value)
            {
                grounded = value;
                return true;
            }
        }
        catch
        {
        }
        return false;
    }

    // True when the player has a reason to be off the ground that is not flying. Anything that cannot be
    // read counts as exempt.
    public static bool IsFlightExempt(Component component)
    {
        // Each check below is an early exit, and any check whose field is missing is skipped, so a
        // renamed field stops that one reason rather than all of them.
        try
        {
            if (!TryGetCharacterData(component, out var character, out var data) || data == null)
            {
                // Without character data there is nothing to judge, so the player counts as exempt
                // instead of flying.
                return true;
            }
            var dataType = data.GetType();
            foreach (var flag in new[] { "isClimbing", "isRopeClimbing", "isVineClimbing", "isCarried", "hasParachute", "_dead", "passedOut", "fullyPassedOut" })
            {
                if (dataType.GetField(flag, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(data) is bool value && value)
                {
                    return true;
                }
            }
            if (dataType.GetField("timeInAntigrav", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(data) is float antigrav
                && antigrav > 0f)
            {
                return true;
            }
            if (dataType.GetField("currentClimbHandle", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(data) != null)
            {
                return true;
            }
            // Balloons and the parachute live on the character's refs, not on its data.
            var refs = character?.GetType().GetField("refs", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(character);
            var balloons = refs?.GetType().GetField("balloons", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(refs);
            if (balloons?.GetType().GetProperty("currentBalloonCount", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(balloons) is int balloonCount
                && balloonCount > 0)
            {
                return true;
            }
            if (balloons?.GetType().GetField("_isParachuteOpen", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(balloons) is bool parachuteOpen
                && parachuteOpen)
            {
                return true;
            }
            var item = dataType.GetProperty("currentItem", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(data);
            // Held items are matched by type name, so any item type whose name contains one of
            // these words counts.
            if (item != null && (item.GetType().Name.Contains("Jetpack") || item.GetType().Name.Contains("Parasol")))
            {
                return true;
            }
            if (dataType.GetField("isInvincible", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(data) is bool invincible
                && invincible)
            {
                return true;
            }
            if (dataType.GetField("lowGravAmount", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(data) is float lowGravity
                && lowGravity > 0.001f)
            {
                return true;
            }
            // The hover sampling runs before the question is asked, so HoverEffectActive answers
            // with the latest reading for this actor.
            if (character is Character scout && scout.photonView != null && scout.photonView.Owner != null)
            {
                var actor = scout.photonView.Owner.ActorNumber;
                SampleHoverEffects(actor, character);
                if (HoverEffectActive(actor))
                {
                    return true;
                }
                // These extra reasons are tested for remote players only; the local player's own
                // character skips them.
                if (!scout.photonView.IsMine && HasOtherAirReason(scout, data))
                {
                    return true;
                }
            }
            return false;
        }
        catch
        {
            // A reflection failure counts as exempt, in line with the rule that anything
            // unreadable is exempt.
            return true;
        }
    }

    // Further reasons a remote player may be in the air: the airport, being passed out, carried or
    // grabbed, holding a glider, or standing on another player.
    private static bool HasOtherAirReason(Character character, object data)
    {
        try
        {
            var dataType = data.GetType();
            if (character.inAirport)
            {
                return true;
            }
            foreach (var flag in new[] { "passedOut", "fullyPassedOut" })
            {
                if (dataType.GetField(flag, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(data) is bool value && value)
                {
                    return true;
                }
            }
            foreach (var link in new[] { "carrier", "carrierCondor", "grabbingPlayer" })
            {
                // UnityEngine.Object is compared with its own != operator, so a link to a
                // destroyed object does not count as being carried or grabbed.
                if (dataType.GetField(link, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(data) is UnityEngine.Object linkedObject && linkedObject != null)
                {
                    return true;
                }
            }
            // currentItem is a property on the game's CharacterData, not a field; look in both places
            // in case a game update moves it the other way.
            var item = dataType.GetProperty("currentItem", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(data)
                ?? dataType.GetField("currentItem", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(data);
            if (item != null
                && item.GetType().GetField("gliderHold", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(item) is bool holding
                && holding)
            {
                return true;
            }
            // Checks for standing on someone: the other player's centre must be 0 to 2.5 below
            // this one and within 1.2 horizontally (1.44 is 1.2 squared). Example: another player
            // 1 below and 0.5 to the side gives 0.25 < 1.44, so exempt.
            var center = character.Center;
            foreach (var other in Character.AllCharacters)
            {
                if (other == null || other == character)
                {
                    continue;
                }
                var delta = center - other.Center;
                if (delta.y > 0f && delta.y < 2.5f && delta.x * delta.x + delta.z * delta.z < 1.44f)
                {
                    return true;
                }
            }
        }
        catch
        {
        }
        return false;
    }

    // The player's injury, read through the afflictions' GetCurrentStatus with the status type's first value.
    internal static bool TryGetPeakInjury(Component component, out float injury)
    {
        injury = 0f;
        try
        {
            if (!TryGetCharacterData(component, out var character, out _) || character == null)
            {
                return false;
            }
            var refs = character.GetType().GetField("refs", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(character);
            var afflictions = refs?.GetType().GetField("afflictions", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(refs);
            var getStatus = afflictions?.GetType().GetMethod("GetCurrentStatus", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            // The method is used only when it takes exactly one parameter, because the argument is
            // built from that parameter's enum type.
            if (getStatus == null || getStatus.GetParameters().Length != 1)
            {
                return false;
            }
            var statusType = getStatus.GetParameters()[0].ParameterType;
            // Enum value 0 is built from the parameter's type itself, so the call still works if
            // the status enum is renamed.
            var status = Enum.ToObject(statusType, 0);
            // A result that is not a float leaves injury at 0 and returns false.
            if (getStatus.Invoke(afflictions, new[] { status }) is float value)
            {
                injury = value;
                return true;
            }
        }
        catch
        {
        }
        return false;
    }

    // A hard landing is not held against a player who was exempt from the flight check, had a
    // parachute, or has just been warped.
    internal static bool IsLandingExempt(Component component)
    {
        try
        {
            // Anything exempt from the flight check is exempt from a landing check too.
            if (IsFlightExempt(component))
            {
                return true;
            }
            if (!TryGetCharacterData(component, out _, out var data) || data == null)
            {
                return true;
            }
            if (data.GetType().GetField("hasParachute", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(data) is bool parachute
                && parachute)
            {
                return true;
            }
            return IsRecentlyWarped(component);
        }
        catch
        {
            // Unlike the flight check, a failure here does not exempt the landing.
            return false;
        }
    }

    private static bool IsRecentlyWarped(Component component)
    {
        try
        {
            var character = component.GetType()
                .GetField("character", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                ?.GetValue(component);
            if (character == null)
            {
                return false;
            }
            if (character.GetType().GetProperty("warping", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(character) is bool warping
                && warping)
            {
                return true;
            }
            // Example: with Time.time at 10.5 and a warp at 9.0, 1.5 < 2 so the landing is exempt;
            // at 11.0 or later it is not.
            return character.GetType().GetProperty("timeLastWarped", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(character) is float lastWarped
                && Time.time - lastWarped < 2f;
        }
        catch
        {
            return false;
        }
    }

    private void BindRpcBlockConfig()
    {
        // The other two security groups are bound from here, so calling this one method binds
        // every setting in this block.
        BindUnidentifiedBlockConfig();
        BindCheatModKickConfig();
        ConfigBlockUnauthorizedRpcs = Config.Bind("Security", "BlockUnauthorizedRpcs", true,
            "Drop network commands the game never lets that player send: kicks while kick mode is off in the run, teleporting another "
            + "scout without a warp item, teleporting yourself in the airport without a warp item, host-only commands from a non-host, "
            + "and spawn-in-hand requests the game would not allow. Every block is written to the lobby log as an RPC line.");
    }

    // Anything but "Kick" bans, including a missing setting.
    internal static bool AutoActionBans(ConfigEntry<string> entry) =>
        entry == null || !string.Equals(entry.Value, "Kick", StringComparison.OrdinalIgnoreCase);

    private void BindCheatModKickConfig()
    {
        // Both actions are limited to the two values "Ban" and "Kick", and AutoActionBans turns
        // any value other than "Kick" into a ban.
        ConfigAutoKickAction = Config.Bind("Host Rules", "AutoKickAction", "Ban",
            new ConfigDescription(
                "What auto-kick does to a player: 'Ban' uses the game's kick, which also stops that player rejoining this lobby; 'Kick' only disconnects them, so they can rejoin.",
                new AcceptableValueList<string>("Ban", "Kick")));
        ConfigBlacklistAction = Config.Bind("Blacklist", "Action", "Ban",
            new ConfigDescription(
                "What the blacklist does to a blacklisted player or a player with a blacklisted mod: 'Ban' (game kick, they cannot rejoin this lobby) or 'Kick' (disconnect only, they can rejoin and will be removed again while they stay blacklisted).",
                new AcceptableValueList<string>("Ban", "Kick")));
        ConfigAutoKickCheatMods = Config.Bind("Host Rules", "AutoKickCheatMods", true,
            "When AutoKick is on and you host: also kick players whose game shows a known cheat mod (Cherry, Atlas, PEAK-MX), even before they do anything. Admin consoles such as PeakConsole are only reported, never kicked.");
    }

    private void BindUnidentifiedBlockConfig()
    {
        ConfigBlockUnidentifiedRpcs = Config.Bind("Security", "BlockUnidentifiedRpcs", false,
            "Drop every network command from other players that is neither the game's own nor from a mod you have installed (the 'unidentified signals' in the Mods panel). Off by default: it protects your game only, and it can hide a mod's messages that you do not have. Each drop is written to the lobby log as an RPC line, once per player and name.");
    }

    // Off unless the setting is bound and switched on.
    internal static bool BlockUnidentifiedOn =>
        ConfigBlockUnidentifiedRpcs != null && ConfigBlockUnidentifiedRpcs.Value;

    // On unless the setting is bound and switched off.
    internal static bool BlockRpcsOn => ConfigBlockUnauthorizedRpcs == null || ConfigBlockUnauthorizedRpcs.Value;

    private void OnEnable()
    {
        // Registering here is what makes Photon call this class's room callbacks such as
        // OnPlayerEnteredRoom; OnDisable removes the registration again.
        PhotonNetwork.AddCallbackTarget(this);
    }

    private void OnDisable()
    {
        PhotonNetwork.RemoveCallbackTarget(this);
        // RestoreAllAntiFlingCollisions is also called while the plugin is disabled, so the
        // collision changes do not outlive it.
        RestoreAllAntiFlingCollisions();
    }

    public void OnPlayerEnteredRoom(Photon.Realtime.Player newPlayer)
    {
        if (newPlayer == null)
        {
            return;
        }
        var now = Time.time;
        var actor = newPlayer.ActorNumber;
        var name = !string.IsNullOrEmpty(newPlayer.NickName) ? newPlayer.NickName : $"Scout #{actor}";
        // An existing record for the same actor number is kept as it is; a new one is created only
        // when none exists or it is null.
        if (!Players.TryGetValue(actor, out var data) || data == null)
        {
            // A missing nickname becomes "Scout #" plus the actor number and a missing user id
            // becomes "0", so later code always has a non-empty name and id. Both timers start at
            // the join time.
            Players[actor] = new PlayerData
            {
                PlayerName = name,
                PlayerId = string.IsNullOrEmpty(newPlayer.UserId) ? "0" : newPlayer.UserId,
                ActorNumber = actor,
                NetPlayer = newPlayer,
                LastDecayTime = now,
                LastCheckTime = now,
            };
        }
        LobbyLogger.PlayerJoined(newPlayer);
        // Runs the blacklist check straight away, so a blacklisted joiner is handled as soon as
        // they enter the room.
        BlacklistTick();
    }
}
