/*
 * Draws the lobby page of the plugin's overlay using Unity's immediate-mode GUILayout. The page
 * has a header with two host toggles and a refresh button, a status strip, and a scrolling list of
 * player cards. Each card shows a platform badge, the name, role tags, a threat score with a bar,
 * moderation buttons, and the latest or recent offenses. Row widths come from measured text and
 * from lobbyContentWidth, which is captured during Repaint and reused on later passes. The row
 * text styles are cached in static fields and rebuilt only when MenuLabel's instance changes.
 */
using BepInEx;
using BepInEx.Logging;
using BepInEx.Configuration;
using HarmonyLib;
using System;
using System.Linq;
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using ExitGames.Client.Photon;
using Zorro.Core;

namespace BadScoutWatcher
{
    public partial class BadScoutWatcherPlugin : BaseUnityPlugin, IInRoomCallbacks
    {
        /// <summary>
        /// Runs inside the GUI callback once per GUI event. Every Begin call below is paired with
        /// an End call on every path, because GUILayout needs the same control sequence in its
        /// Layout and Repaint passes.
        /// </summary>
        private void DrawLobbyPage()
        {
            string autoKickText = Tr("Auto-Kick (Host)");
            string itemDeletionText = Tr("Anti-Item Flooding (Host)");
            string refreshText = Tr("Refresh");
            GUIStyle headerToggleStyle = toggleLabelStyle ?? GUI.skin.label;
            GUIStyle compactButtonStyle = flatButtonStyle ?? GUI.skin.button;
            // Estimates the width that one header row needs: both toggle labels, Sz(16) twice,
            // OverlayHeaderHeight, the refresh button (at least Sz(84)) and MaxClimbStep. For
            // example, if this sum comes to 520 and the window is 480 wide, compactHeader is true
            // and the second toggle moves to its own line.
            float headerRequiredWidth = headerToggleStyle.CalcSize(new GUIContent(autoKickText)).x
                + headerToggleStyle.CalcSize(new GUIContent(itemDeletionText)).x
                + Sz(16f) * 2f + OverlayHeaderHeight
                + Mathf.Max(Sz(84f), compactButtonStyle.CalcSize(new GUIContent(refreshText)).x + 8f)
                + MaxClimbStep;
            bool compactHeader = headerRequiredWidth > windowRect.width;

            GUILayout.BeginVertical(bubbleStyle ?? GUI.skin.box);
            GUILayout.BeginHorizontal();
            // A null config entry shows as off, and the write-back is skipped, so clicking the
            // toggle then changes nothing.
            bool autoKick = DrawCustomToggle(ConfigAutoKick != null && ConfigAutoKick.Value, autoKickText);
            if (ConfigAutoKick != null) ConfigAutoKick.Value = autoKick;
            // Exactly one of this branch and the one after EndHorizontal runs, so the
            // item-deletion toggle is drawn once, either inline or below the row.
            if (!compactHeader)
            {
                bool itemDeletion = DrawCustomToggle(ConfigItemDeletion != null && ConfigItemDeletion.Value, itemDeletionText);
                if (ConfigItemDeletion != null) ConfigItemDeletion.Value = itemDeletion;
            }
            GUILayout.FlexibleSpace();
            if (GUILayout.Button(refreshText, compactButtonStyle, GUILayout.MinWidth(Sz(84f)), GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(20f))))
            {
                // Polls the Photon lobby first and removes disconnected entries afterwards, so
                // players who have left are dropped from the refreshed data.
                PollPhotonLobbyPlayers();
                CleanupDisconnectedPlayers();
            }
            GUILayout.EndHorizontal();
            if (compactHeader)
            {
                bool itemDeletion = DrawCustomToggle(ConfigItemDeletion != null && ConfigItemDeletion.Value, itemDeletionText);
                if (ConfigItemDeletion != null) ConfigItemDeletion.Value = itemDeletion;
            }
            GUILayout.EndVertical();

            GUILayout.Space(4f);

            // Null entries are skipped. With three players holding 0, 2 and 1 offenses, Flags
            // shows 2 and Events shows 3.
            int entriesWithOffenses = Players.Values.Count(p => p != null && p.Offenses.Count > 0);
            int totalOffenses = Players.Values.Where(p => p != null).Sum(p => p.Offenses.Count);

            int remotePlayerCount = Players.Values.Count(p => p != null && p.NetPlayer != null && !p.NetPlayer.IsLocal);
            // A LastSyncSampleTime of 0 or more counts as "synced". A negative value means no
            // movement sample has arrived yet, which matches the "Waiting" text used further down.
            int syncedRemoteCount = Players.Values.Count(p => p != null && p.NetPlayer != null && !p.NetPlayer.IsLocal && p.LastSyncSampleTime >= 0f);

            GUILayout.BeginHorizontal(bubbleStyle ?? GUI.skin.box);
            Color statusColor = PhotonNetwork.IsConnected ? new Color(0.35f, 1f, 0.55f) : new Color(1f, 0.55f, 0.45f);
            GUI.color = statusColor;
            GUILayout.Label(PhotonNetwork.IsConnected ? Tr("● LIVE") : Tr("● OFFLINE"), MenuLabel, GUILayout.Width(Sz(96f)));
            GUI.color = Color.white;
            GUILayout.Label(Tr("Players {0}   Flags {1}   Events {2}", Players.Count, entriesWithOffenses, totalOffenses), MenuLabel);
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal(bubbleStyle ?? GUI.skin.box);
            GUILayout.Label(Tr("Remote sync: {0}/{1}", syncedRemoteCount, remotePlayerCount), MenuLabel);
            GUILayout.EndHorizontal();
            // Shown only when players are tracked but none of them is remote, for example when the
            // local player is alone.
            if (remotePlayerCount == 0 && Players.Count > 0)
            {
                GUI.color = new Color(1f, 0.78f, 0.35f);
                GUILayout.Label(Tr("No remote players connected; local movement and landing checks are active."), MenuLabel);
                GUI.color = Color.white;
            }

            // Uses no background style and no horizontal bar. The vertical bar appears only when
            // the content overflows.
            scrollPos = GUILayout.BeginScrollView(
                scrollPos,
                false,
                false,
                GUIStyle.none,
                GUI.skin.verticalScrollbar,
                GUILayout.ExpandHeight(true));
            // Reserves a zero-height rect only to measure the usable width. The width is stored
            // only on Repaint, because the Layout pass returns a placeholder rect. Until the first
            // Repaint, rows fall back to a name width of Sz(230).
            Rect contentRect = GUILayoutUtility.GetRect(1f, 0f, GUILayout.ExpandWidth(true));
            if (Event.current.type == EventType.Repaint && contentRect.width > 1f)
                lobbyContentWidth = contentRect.width;

            if (Players.Count == 0)
            {
                GUILayout.BeginVertical(bubbleStyle ?? GUI.skin.box);
                GUILayout.Label(PhotonNetwork.IsConnected
                    ? Tr("No players are being tracked yet.")
                    : Tr("Not connected to Photon. Join a lobby to track players."), MenuLabel);
                if (PhotonNetwork.IsConnected)
                    GUILayout.Label(Tr("If other players are present, wait for their character sync packets."), MenuLabel);
                GUILayout.EndVertical();
            }

            // Orders rows as follows: scores of 100 or more first, then the host, then higher
            // scores, then names A to Z. For example, A at 120, host B at 10, and Ann and Zed both
            // at 60 give A, B, Ann, Zed.
            var sortedPlayers = Players.Where(entry => entry.Value != null).OrderByDescending(entry => entry.Value.ThreatScore >= 100)
                .ThenByDescending(entry => IsPlayerHost(entry.Value))
                .ThenByDescending(entry => entry.Value.ThreatScore)
                .ThenBy(entry => entry.Value.PlayerName);

            foreach (var entry in sortedPlayers)
            {
                PlayerData player = entry.Value;
                if (player == null) continue;

                GUILayout.BeginVertical(bubbleStyle ?? GUI.skin.box);

                GUILayout.BeginHorizontal();
                // An empty PlayerName yields the placeholder. Otherwise the shown text is RawName,
                // clipped by RichClip to 40.
                string displayName = string.IsNullOrEmpty(player.PlayerName) ? Tr("Unknown Scout") : RichClip(player.RawName, 40);

                string platformKey, platformRaw;
                PlatformOf(player, out platformKey, out platformRaw);
                // Reserves the same space that DrawPlatformBadge uses for an icon (Sz(24) plus 6),
                // plus the Sz(5) gap added after the badge.
                float platformBadgeWidth = (platformKey.Length > 0 || platformRaw.Length > 0)
                    ? Sz(24f) + 6f + Sz(5f)
                    : 0f;
                float nameLabelWidth = Sz(230f);
                bool compactTags = false;
                // Fits the name column into the measured row. Row chrome is Sz(90), plus Sz(96)
                // when the blacklist button shows, plus Sz(LauncherMargin). Each tag takes a
                // uniform width plus 4. For example, with 376 usable, 200 of chrome and one
                // 70-wide tag, the name gets 376 - 200 - 74 = 102.
                if (lobbyContentWidth > 1f)
                {
                    bool rowHost = IsPlayerHost(player);
                    bool rowLocal = player.NetPlayer != null && player.NetPlayer.IsLocal;
                    // Uses the same test as rowHasKickButton below, so the width estimate matches
                    // whether the button is actually drawn.
                    bool rowKickable = player.NetPlayer != null && !player.NetPlayer.IsLocal && !rowHost;

                    float rowUsable = lobbyContentWidth - (bubbleStyle != null ? bubbleStyle.padding.horizontal : 16f) - Sz(8f);
                    float rowChrome = Sz(90f) + (rowKickable ? Sz(96f) : 0f) + Sz(LauncherMargin);
                    float nameMinWidth = platformBadgeWidth + Sz(56f);
                    float tagsNeeded = ((rowHost ? 1 : 0) + (rowLocal ? 1 : 0) + (player.IsTrusted ? 1 : 0)) * (RowTagWidth() + 4f);
                    nameLabelWidth = rowUsable - rowChrome - tagsNeeded;
                    // When uniform tags leave too little room, tags shrink to their own text
                    // widths. The result is then clamped between the minimum and Sz(230).
                    if (nameLabelWidth < nameMinWidth)
                    {
                        compactTags = true;
                        float compactTagsNeeded = (rowHost ? RowTagWidth(Tr("[HOST]"), true) + 4f : 0f)
                            + (rowLocal ? RowTagWidth(Tr("[LOCAL]"), true) + 4f : 0f)
                            + (player.IsTrusted ? RowTagWidth(Tr("[TRUSTED]"), true) + 4f : 0f);
                        nameLabelWidth = rowUsable - rowChrome - compactTagsNeeded;
                    }
                    nameLabelWidth = Mathf.Clamp(nameLabelWidth, nameMinWidth, Sz(230f));
                }

                // The measured name width plus 4 is clamped between Sz(40) and the column width
                // minus the badge. Longer names are cut off by the group below.
                float nameWidth = Mathf.Clamp(
                    MenuLabel.CalcSize(new GUIContent(displayName)).x + 4f,
                    Sz(40f),
                    Mathf.Max(Sz(40f), nameLabelWidth - platformBadgeWidth));

                GUILayout.BeginHorizontal(GUILayout.Width(nameLabelWidth));
                DrawPlatformBadge(player);
                if (platformBadgeWidth > 0f) GUILayout.Space(Sz(5f));
                Rect nameRect = GUILayoutUtility.GetRect(nameWidth, Sz(OverlayRowHeight), GUILayout.Width(nameWidth), GUILayout.Height(Sz(OverlayRowHeight)));
                // The group clips the label to nameRect. This is needed because the row style uses
                // Overflow clipping and would otherwise spill past the column.
                GUI.BeginGroup(nameRect);
                GUI.Label(new Rect(0f, 0f, nameRect.width, nameRect.height), displayName, RowTextStyle(false));
                GUI.EndGroup();
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
                // The flexible spaces centre the mod button vertically in the row height, and the
                // Sz(6) space below it lifts it slightly.
                GUILayout.BeginVertical(GUILayout.Height(Sz(OverlayRowHeight)));
                GUILayout.FlexibleSpace();
                bool showModPage = DrawModButton(player);
                GUILayout.Space(Sz(6f));
                GUILayout.FlexibleSpace();
                GUILayout.EndVertical();
                // Toggles the mod page only after the button's layout group has closed, using the
                // click result captured above.
                if (showModPage)
                {
                    ToggleModPage(player);
                }

                bool rowHasKickButton = player.NetPlayer != null && !player.NetPlayer.IsLocal && !IsPlayerHost(player);
                // With a blacklist button, the flexible space pushes the button and tags to the
                // right edge. Without one, a fixed gap puts the tags right after the name, and the
                // flexible space at the end of the row fills what is left.
                if (rowHasKickButton) GUILayout.FlexibleSpace(); else GUILayout.Space(Sz(9f));
                // This is the blacklist button, despite the "kick" naming. It is offered only for
                // remote non-host rows, and its label follows IsBlacklisted.
                if (player.NetPlayer != null && !player.NetPlayer.IsLocal && !IsPlayerHost(player) &&
                    GUILayout.Button(IsBlacklisted(player) ? Tr("Unblacklist") : Tr("Blacklist"), flatButtonStyle ?? GUI.skin.button,
                        GUILayout.MinWidth(Sz(80f)), GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(20f))))
                    ToggleBlacklist(player);

                if (IsPlayerHost(player))
                {
                    GUI.color = new Color32(0, 255, 255, 255);
                    // Tags use their own text width when widths are tight or when no button shares
                    // the row. Otherwise they take the uniform width so they line up across rows.
                    DrawRowTag(Tr("[HOST]"), compactTags || !rowHasKickButton);
                    if (!rowHasKickButton) GUILayout.Space(Sz(8f));
                    GUI.color = Color.white;
                }

                if (player.NetPlayer != null && player.NetPlayer.IsLocal)
                {
                    GUI.color = new Color32(190, 190, 200, 255);
                    DrawRowTag(Tr("[LOCAL]"), compactTags || !rowHasKickButton);
                    if (!rowHasKickButton) GUILayout.Space(Sz(8f));
                    GUI.color = Color.white;
                }

                if (player.IsTrusted)
                {
                    GUI.color = new Color32(0, 255, 0, 255);
                    DrawRowTag(Tr("[TRUSTED]"), compactTags || !rowHasKickButton);
                    if (!rowHasKickButton) GUILayout.Space(Sz(8f));
                    GUI.color = Color.white;
                }

                if (!rowHasKickButton) GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();

                Color threatColor;
                string threatLabel;
                // Score bands: 100 and up is Cheating, 75–99 High, 50–74 Medium, 25–49 Low, and
                // below 25 Clean. For example, a score of 60 gives "Medium risk" in orange.
                if (player.ThreatScore >= 100)
                {
                    threatLabel = Tr("Cheating");
                    threatColor = new Color32(255, 0, 255, 255);
                }
                else if (player.ThreatScore >= 75)
                {
                    threatLabel = Tr("High risk");
                    threatColor = new Color32(255, 0, 0, 255);
                }
                else if (player.ThreatScore >= 50)
                {
                    threatLabel = Tr("Medium risk");
                    threatColor = new Color32(255, 165, 0, 255);
                }
                else if (player.ThreatScore >= 25)
                {
                    threatLabel = Tr("Low risk");
                    threatColor = new Color32(0, 255, 0, 255);
                }
                else
                {
                    threatLabel = Tr("Clean");
                    threatColor = new Color32(217, 217, 230, 255);
                }

                // The label is already translated, so this uses a plain Format rather than Tr.
                string threatText = string.Format("{0}% ({1})", player.ThreatScore, threatLabel);

                // Trusted and host rows hide the score, bar, mute, kick and ban controls. Trust,
                // kick and ban also need this client to be the master client. The Trust button
                // stays visible for trusted players so they can be untrusted.
                bool showThreatScoreText = !player.IsTrusted && !IsPlayerHost(player);
                bool canModerate = PhotonNetwork.IsMasterClient;
                bool showHostButtons = canModerate && !IsPlayerHost(player);
                bool showActionRow = showThreatScoreText || showHostButtons;
                // Begin and End are both keyed on showActionRow, which keeps the horizontal group
                // balanced.
                if (showActionRow) GUILayout.BeginHorizontal();
                if (showThreatScoreText)
                {
                    GUI.color = threatColor;
                    GUILayout.Label(threatText, MenuLabel, GUILayout.MinWidth(Sz(100f)), GUILayout.ExpandWidth(false));
                    GUI.color = Color.white;
                }
                if (showActionRow) GUILayout.FlexibleSpace();
                if (showHostButtons && GUILayout.Button(player.IsTrusted ? Tr("Untrust") : Tr("Trust"), flatButtonStyle ?? GUI.skin.button, GUILayout.MinWidth(Sz(80f)), GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(20f))))
                {
                    // The flag is flipped before logging, so the log records the new state.
                    player.IsTrusted = !player.IsTrusted;
                    LobbyLogger.Record("TRUST", $"{player.PlayerName} (actor {player.ActorNumber}) {(player.IsTrusted ? "trusted" : "untrusted")}");
                }
                if (showThreatScoreText && GUILayout.Button(player.IsMuted ? Tr("Unmute") : Tr("Mute"), flatButtonStyle ?? GUI.skin.button, GUILayout.MinWidth(Sz(76f)), GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(20f))))
                {
                    player.IsMuted = !player.IsMuted;
                    // Pushes the flipped mute flag to voice right away, so the audio state follows
                    // the button.
                    ApplyVoiceMuteState(player);
                    LobbyLogger.Record("MUTE", $"{player.PlayerName} (actor {player.ActorNumber}) {(player.IsMuted ? "muted" : "unmuted")}");
                }
                // ExecuteKick's second argument chooses a kick (false) or a ban (true).
                if (showThreatScoreText && canModerate && GUILayout.Button(Tr("Kick"), flatButtonStyle ?? GUI.skin.button, GUILayout.MinWidth(Sz(56f)), GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(20f))))
                    ExecuteKick(player, false);
                if (showThreatScoreText && canModerate && GUILayout.Button(Tr("Ban"), flatButtonStyle ?? GUI.skin.button, GUILayout.MinWidth(Sz(56f)), GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(20f))))
                    ExecuteKick(player, true);
                if (showActionRow) GUILayout.EndHorizontal();

                if (showThreatScoreText) DrawThreatBar(player.ThreatScore, threatColor);

                GUILayout.BeginHorizontal();
                // Index 0 is treated as the newest offense, which matches the history list below
                // that also starts at 0. Each branch closes the horizontal row opened above, so
                // the description label sits on its own line.
                if (player.Offenses.Count > 0)
                {
                    BadScoutWatcherPlugin.Offense latest = player.Offenses[0];
                    GUI.color = threatColor;
                    GUILayout.Label(
                        Tr("Latest: {0}  +{1}  ·  {2}", latest.Detector, latest.Points, latest.Timestamp),
                        MenuLabel,
                        GUILayout.ExpandWidth(true));
                    GUI.color = Color.white;
                    // Drawn as a button-styled toggle. Its state lives on the player, so it
                    // persists across frames and across scrolling.
                    player.ShowEvidenceHistory = GUILayout.Toggle(
                        player.ShowEvidenceHistory,
                        Tr("History ({0})", player.Offenses.Count),
                        flatButtonStyle ?? GUI.skin.button,
                        GUILayout.MinWidth(Sz(120f)),
                        GUILayout.ExpandWidth(false),
                        GUILayout.MinHeight(Sz(20f)));
                    GUILayout.EndHorizontal();
                    GUILayout.Label(latest.Description, MenuLabel);
                }
                else
                {
                    GUI.color = new Color(0.78f, 0.78f, 0.82f);
                    string activityText;
                    // Picks the first matching case: trusted, local, never synced, stale, active.
                    // For example, with the last sample at time 10 and the current time 12.5, the
                    // 2.5 seconds exceed 2 and the row reads "No recent movement sync received."
                    if (player.IsTrusted)
                        activityText = Tr("Trusted · suspicion scoring is suppressed.");
                    else if (player.NetPlayer != null && player.NetPlayer.IsLocal)
                        activityText = Tr("Local player · movement and landing checks are monitored.");
                    else if (player.LastSyncSampleTime < 0f)
                        activityText = Tr("Waiting for remote movement data.");
                    else if (Time.time - player.LastSyncSampleTime > 2f)
                        activityText = Tr("No recent movement sync received.");
                    else
                        activityText = Tr("Movement sync active · no detections recorded.");
                    GUILayout.Label(activityText, MenuLabel);
                    GUI.color = Color.white;
                    GUILayout.EndHorizontal();
                }

                if (player.ShowEvidenceHistory && player.Offenses.Count > 0)
                {
                    // Shows at most the five newest entries. With 8 offenses, five lines are drawn
                    // followed by "…and 3 older event(s)".
                    int historyLimit = Mathf.Min(5, player.Offenses.Count);
                    for (int historyIndex = 0; historyIndex < historyLimit; historyIndex++)
                    {
                        BadScoutWatcherPlugin.Offense historyEntry = player.Offenses[historyIndex];
                        GUILayout.Label($"{historyEntry.Timestamp}  ·  {historyEntry.Detector} ({historyEntry.Severity}, +{historyEntry.Points})  ·  {historyEntry.Description}", MenuLabel);
                    }
                    if (player.Offenses.Count > historyLimit)
                        GUILayout.Label(Tr("…and {0} older event(s)", player.Offenses.Count - historyLimit), MenuLabel);
                }

                GUILayout.EndVertical();

                // Taken right after EndVertical, this is the whole card's rect. A 4-wide stripe is
                // drawn 2 in from the left and 5 in from the top and bottom. Max keeps the height
                // from going negative on very short cards.
                Rect cardRect = GUILayoutUtility.GetLastRect();
                // The stripe is cyan for the host, green for trusted players, and otherwise the
                // threat colour.
                Color accentColor = IsPlayerHost(player)
                    ? (Color)(Color32)new Color32(0, 255, 255, 255)
                    : player.IsTrusted ? (Color)(Color32)new Color32(0, 255, 0, 255) : (Color)(Color32)threatColor;
                Color previousColor = GUI.color;
                GUI.color = accentColor;
                GUI.DrawTexture(
                    new Rect(cardRect.x + 2f, cardRect.y + 5f, 4f, Mathf.Max(0f, cardRect.height - 10f)),
                    Texture2D.whiteTexture);
                // Restores the tint that was in place before the stripe.
                GUI.color = previousColor;

                GUILayout.Space(3f);
            }

            GUILayout.EndScrollView();
        }

        /// <summary>
        /// Draws a dark track, then a fill proportional to the score clamped to 0..1, so 60 fills
        /// 60% and 150 fills the whole bar. ThreatBarThresholds values are drawn as 1-wide ticks at
        /// those fractions of the width, and GUI.color is left white.
        /// </summary>
        private static void DrawThreatBar(int score, Color fillColor)
        {
            Rect barRect = GUILayoutUtility.GetRect(1f, 10f, GUILayout.ExpandWidth(true));
            GUI.color = new Color(0.08f, 0.08f, 0.1f, 1f);
            GUI.DrawTexture(barRect, Texture2D.whiteTexture);

            float fillWidth = barRect.width * Mathf.Clamp01(score / 100f);
            if (fillWidth > 0f)
            {
                GUI.color = fillColor;
                GUI.DrawTexture(new Rect(barRect.x, barRect.y, fillWidth, barRect.height), Texture2D.whiteTexture);
            }

            GUI.color = new Color(1f, 1f, 1f, 0.45f);
            foreach (float threshold in ThreatBarThresholds)
            {
                float x = barRect.x + (barRect.width * threshold);
                GUI.DrawTexture(new Rect(x, barRect.y, 1f, barRect.height), Texture2D.whiteTexture);
            }

            GUI.color = Color.white;
        }

        /// <summary>
        /// Both cached styles are rebuilt together whenever either is missing or MenuLabel returns
        /// a different instance. The name style is left-aligned with Sz(2) bottom padding. The tag
        /// style is centred with Sz(LauncherMargin) bottom padding.
        /// </summary>
        private static GUIStyle RowTextStyle(bool centered)
        {
            GUIStyle source = MenuLabel;
            if (rowNameStyle == null || rowTagStyleCache == null || rowTextSource != source)
            {
                rowTextSource = source;
                rowNameStyle = new GUIStyle(source)
                {
                    alignment = TextAnchor.MiddleLeft,
                    wordWrap = false,
                    clipping = TextClipping.Overflow,
                    padding = new RectOffset(source.padding.left, source.padding.right, 0, Mathf.RoundToInt(Sz(2f)))
                };
                rowTagStyleCache = new GUIStyle(source)
                {
                    alignment = TextAnchor.MiddleCenter,
                    wordWrap = false,
                    clipping = TextClipping.Overflow,
                    padding = new RectOffset(0, 0, 0, Mathf.RoundToInt(Sz(LauncherMargin)))
                };
            }
            return centered ? rowTagStyleCache : rowNameStyle;
        }

        /// <summary>
        /// Returns the widest of the three translated tags plus Sz(8), capped at Sz(120), so every
        /// tag in the uniform layout has the same width.
        /// </summary>
        private static float RowTagWidth()
        {
            GUIStyle tagStyle = RowTextStyle(true);
            float width = 0f;
            foreach (string label in new[] { Tr("[HOST]"), Tr("[LOCAL]"), Tr("[TRUSTED]") })
                width = Mathf.Max(width, tagStyle.CalcSize(new GUIContent(label)).x);
            return Mathf.Min(width + Sz(8f), Sz(120f));
        }

        /// <summary>
        /// Compact tags fit their own text plus Sz(4), capped at Sz(120). Non-compact tags fall
        /// back to the shared uniform width.
        /// </summary>
        private static float RowTagWidth(string text, bool compact)
        {
            return compact
                ? Mathf.Min(RowTextStyle(true).CalcSize(new GUIContent(text)).x + Sz(4f), Sz(120f))
                : RowTagWidth();
        }

        private static void DrawRowTag(string text, bool compact = false)
        {
            GUILayout.Label(text, RowTextStyle(true), GUILayout.Width(RowTagWidth(text, compact)), GUILayout.Height(Sz(OverlayRowHeight)));
        }

        /// <summary>
        /// Both outputs start empty and stay empty when the player, its properties or the
        /// "PlatformFamily" value is missing. raw keeps the original text, and key is set from the
        /// first substring match in order. For example, "Windows 11" gives pc and "PS" gives ps. An
        /// unmatched value leaves key empty but raw filled. Exceptions are swallowed, leaving
        /// whatever was already set.
        /// </summary>
        private static void PlatformOf(PlayerData p, out string key, out string raw)
        {
            key = string.Empty;
            raw = string.Empty;
            try
            {
                if (p.NetPlayer?.CustomProperties == null || !p.NetPlayer.CustomProperties.TryGetValue("PlatformFamily", out var value) || value == null) return;
                raw = value.ToString() ?? string.Empty;
                string s = raw.ToLowerInvariant();
                if (s.Contains("windows") || s == "pc") key = "pc";
                else if (s.Contains("playstation") || s == "ps") key = "ps";
                else if (s.Contains("xbox")) key = "xbox";
                else if (s.Contains("switch") || s.Contains("nintendo")) key = "switch";
                else if (s.Contains("mac") || s.Contains("osx")) key = "mac";
                else if (s.Contains("linux")) key = "linux";
            }
            catch { }
        }

        /// <summary>
        /// Draws nothing when no platform is known. Without an icon, it shows raw in brackets only
        /// when raw is 1–12 characters. With an icon, the square is reserved in every event, which
        /// keeps layout consistent, but painted only on Repaint. A faint plate at 10% alpha is
        /// drawn first, then the icon inset by 14% per side. For example, a side of 24 gives an
        /// inset of 3.36 and a 17.28-wide icon.
        /// </summary>
        private static void DrawPlatformBadge(PlayerData p)
        {
            string key, raw;
            PlatformOf(p, out key, out raw);
            if (key.Length == 0 && raw.Length == 0) return;

            Texture2D icon = key.Length > 0 ? PlatformIcon(key) : null;
            if (icon == null)
            {
                if (raw.Length == 0 || raw.Length > 12) return;
                GUI.color = new Color32(150, 155, 170, 255);
                GUILayout.Label("[" + raw + "]", MenuLabel, GUILayout.ExpandWidth(false));
                GUI.color = Color.white;
                return;
            }

            float side = Sz(24f);
            Rect plate = GUILayoutUtility.GetRect(side, side, GUILayout.Width(side), GUILayout.Height(side), GUILayout.ExpandWidth(false));
            if (Event.current.type != EventType.Repaint) return;
            Color previousColor = GUI.color;
            GUI.color = new Color(1f, 1f, 1f, 0.10f);
            GUI.DrawTexture(plate, PlatformPlate());
            GUI.color = Color.white;
            float inset = side * 0.14f;
            GUI.DrawTexture(new Rect(plate.x + inset, plate.y + inset, plate.width - inset * 2f, plate.height - inset * 2f), icon, ScaleMode.ScaleToFit, true);
            GUI.color = previousColor;
        }
    }
}
