/*
 * Draws the overlay's lobby page with Unity IMGUI: a config bubble with the host toggles and a
 * Refresh button, a connection and sync summary, then one scrolling card per tracked player. Cards
 * are sorted so players at cheating level come first, then the host, then by score and name. Each
 * card shows a platform badge, name, role tags, threat label and bar, moderation buttons and the
 * latest detections. Row widths come from lobbyContentWidth, which is measured inside the scroll
 * view during the Layout event and reused on later events. The row text styles are static
 * GUIStyles cached and rebuilt only when MenuLabel changes.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using BepInEx;
using BepInEx.Configuration;
using ExitGames.Client.Photon;
using HarmonyLib;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.Networking;
using Zorro.Core;
using Random = UnityEngine.Random;

namespace BadScoutWatcher
{
    public partial class BadScoutWatcherPlugin : BaseUnityPlugin, IInRoomCallbacks
    {
        /// <summary>
        /// Every Begin group opened here is closed on every path, including both branches of the
        /// detection row, because an unbalanced IMGUI layout group corrupts the rest of the
        /// window's layout.
        /// </summary>
        private void DrawLobbyPage()
        {
            // split the top config row if its buttons wouldn't all fit
            string tAutoKick = Tr("Auto-Kick (Host)");
            string tAntiFlood = Tr("Anti-Item Flooding (Host)");
            string tRefresh = Tr("Refresh");
            GUIStyle toggleStyle = toggleLabelStyle ?? GUI.skin.label;
            GUIStyle actionStyle = flatButtonStyle ?? GUI.skin.button;
            // Sums both toggle label widths, two Sz(16) gaps, a fixed 30, the Refresh button width
            // (at least Sz(84)) and a fixed 40; for example, if these add up to 520
            // in a 480-wide window, the anti-flood toggle moves to its own line below.
            float configSingleRowwidth =
                toggleStyle.CalcSize(new GUIContent(tAutoKick)).x +
                toggleStyle.CalcSize(new GUIContent(tAntiFlood)).x +
                Sz(16f) * 2f + 30f +
                Mathf.Max(Sz(84f), actionStyle.CalcSize(new GUIContent(tRefresh)).x + 8f) +
                40f;
            bool configRowWrapped = configSingleRowwidth > windowRect.width;

            GUILayout.BeginVertical(bubbleStyle ?? GUI.skin.box);

            GUILayout.BeginHorizontal();
            // DrawCustomToggle returns the new state, which is written back only when the config
            // entry exists, so a missing entry shows as off and ignores clicks.
            bool autoKickOn = DrawCustomToggle(ConfigAutoKick != null && ConfigAutoKick.Value, tAutoKick);
            if (ConfigAutoKick != null) ConfigAutoKick.Value = autoKickOn;

            // The anti-flood toggle is drawn in exactly one of the two places, chosen by
            // configRowWrapped, so it never appears twice.
            if (!configRowWrapped)
            {
                bool itemFloodingOn = DrawCustomToggle(ConfigItemDeletion != null && ConfigItemDeletion.Value, tAntiFlood);
                if (ConfigItemDeletion != null) ConfigItemDeletion.Value = itemFloodingOn;
            }

            GUILayout.FlexibleSpace();
            if (GUILayout.Button(tRefresh, actionStyle, GUILayout.MinWidth(Sz(84f)), GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(20f))))
            {
                // A manual refresh re-polls the Photon lobby and then prunes players who have
                // left, in that order.
                PollPhotonLobbyPlayers();
                CleanupDisconnectedPlayers();
            }
            GUILayout.EndHorizontal();

            if (configRowWrapped)
            {
                bool itemFloodingOn = DrawCustomToggle(ConfigItemDeletion != null && ConfigItemDeletion.Value, tAntiFlood);
                if (ConfigItemDeletion != null)
                    ConfigItemDeletion.Value = itemFloodingOn;
            }

            GUILayout.EndVertical();

            GUILayout.Space(4f);

            // Header summary
            int flaggedPlayers = Players.Values.Count(p => p != null && p.Offenses.Count > 0);
            int totalEvents = Players.Values.Where(p => p != null).Sum(p => p.Offenses.Count);
            int remotePlayerCount = Players.Values.Count(p => p != null && p.NetPlayer != null && !p.NetPlayer.IsLocal);
            // A negative LastSyncSampleTime means no movement sample has arrived yet, so only
            // remote players with a sample count as actively syncing.
            int activeRemoteSyncs = Players.Values.Count(p =>
                p != null && p.NetPlayer != null && !p.NetPlayer.IsLocal && p.LastSyncSampleTime >= 0f);
            GUILayout.BeginHorizontal(bubbleStyle ?? GUI.skin.box);
            Color statusColor = PhotonNetwork.IsConnected
                ? new Color(0.35f, 1f, 0.55f)
                : new Color(1f, 0.55f, 0.45f);
            // GUI.color is global IMGUI state, so it is reset to white after each tinted label to
            // keep later controls untinted.
            GUI.color = statusColor;
            GUILayout.Label(PhotonNetwork.IsConnected ? Tr("● LIVE") : Tr("● OFFLINE"), MenuLabel, GUILayout.Width(Sz(96f)));
            GUI.color = Color.white;
            GUILayout.Label(Tr("Players {0}   Flags {1}   Events {2}", Players.Count, flaggedPlayers, totalEvents), MenuLabel);
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal(bubbleStyle ?? GUI.skin.box);
            GUILayout.Label(Tr("Remote sync: {0}/{1}", activeRemoteSyncs, remotePlayerCount), MenuLabel);
            GUILayout.EndHorizontal();
            // This hint appears only when players are tracked but none of them is remote.
            if (remotePlayerCount == 0 && Players.Count > 0)
            {
                GUI.color = new Color(1f, 0.78f, 0.35f);
                GUILayout.Label(Tr("No remote players connected; local movement and landing checks are active."), MenuLabel);
                GUI.color = Color.white;
            }


            scrollPos = GUILayout.BeginScrollView(scrollPos, false, false, GUIStyle.none, GUI.skin.verticalScrollbar,
                GUILayout.ExpandHeight(true));

            // Zero-height rect only measures the list, so row name clamps
            // track real width instead of the fixed window width
            Rect measured = GUILayoutUtility.GetRect(1f, 0f, GUILayout.ExpandWidth(true));
            // The stored width changes only after the Layout event (whose rect is a 1 px placeholder)
            // and with a rect wider than 1; otherwise the previous measurement stays in use.
            if (Event.current.type != EventType.Layout && measured.width > 1f)
            {
                lobbyContentWidth = measured.width;
            }

            // With no tracked players, only this message is drawn and the loop below runs zero
            // times.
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

            // For example, players A (score 120), host B (10), C (60) and D (60) are ordered A, B,
            // then C and D by name, because the cheating flag outranks the host flag, which
            // outranks the raw score.
            var sortedPlayers = Players
                .Where(entry => entry.Value != null)
                .OrderByDescending(entry => entry.Value.ThreatScore >= 100)
                .ThenByDescending(entry => IsPlayerHost(entry.Value))
                .ThenByDescending(entry => entry.Value.ThreatScore)
                .ThenBy(entry => entry.Value.PlayerName);

            // Streamer mode shows the masked numeric id everywhere a name uses to render
            foreach (var pair in sortedPlayers)
            {
                PlayerData data = pair.Value;
                // Null entries are skipped before any group is opened, so layout nesting stays
                // balanced.
                if (data == null) continue;

                GUILayout.BeginVertical(bubbleStyle ?? GUI.skin.box);
                GUILayout.BeginHorizontal();
                string rowDisplayName = StreamerOn ? StreamerLabel(data)
                    : string.IsNullOrEmpty(data.PlayerName) ? Tr("Unknown Scout")
                    : RichClip(data.RawName, 40);
                string platformKey, platformRaw;
                PlatformOf(data, out platformKey, out platformRaw);
                // Reserves the icon size plus 6 and a Sz(5) gap only when PlatformOf found a
                // platform key or raw string.
                float badgeUsedWidth = !(platformKey.Length <= 0 && platformRaw.Length <= 0)
                    ? Sz(24f) + 6f + Sz(5f) : 0f;
                // Clamp name width so tags stay visible in the window
                float rowNameWidth = Sz(230f);
                bool rowTagWrapped = false;

                const float actionButtonsWidth = 90f;
                // Until a content width has been measured, the name keeps the fixed Sz(230) width.
                if (lobbyContentWidth > 1f)
                {
                    bool rowIsHost = IsPlayerHost(data);
                    bool rowIsLocal = data.NetPlayer != null && data.NetPlayer.IsLocal;
                    bool rowIsRemote = data.NetPlayer != null && !data.NetPlayer.IsLocal && !rowIsHost;
                    // The inner width is the measured content width minus the bubble's horizontal
                    // padding (16 if no bubble style) and a Sz(8) margin.
                    float rowInner = lobbyContentWidth
                        - (bubbleStyle != null ? bubbleStyle.padding.horizontal : 16f) - Sz(8f);
                    // Fixed parts of the row are the Mod column, plus the Sz(96) blacklist button
                    // that appears only on remote non-host rows, plus Sz(12).
                    float staticRowWidth = Sz(actionButtonsWidth) +
                        (rowIsRemote ? Sz(96f) : 0f) + Sz(12f);
                    float nameMinWidth = badgeUsedWidth + Sz(56f);
                    // Each shown tag is budgeted at the uniform widest-tag width plus 4.
                    float tagBudget = ((rowIsHost ? 1 : 0) + (rowIsLocal ? 1 : 0) + (data.IsTrusted ? 1 : 0))
                        * (RowTagWidth() + 4f);
                    rowNameWidth = rowInner - staticRowWidth - tagBudget;
                    // For example, inner 400, static 210 and two tags at 94 each leave -2 for the
                    // name, below its minimum, so the row switches to tag widths fitted to each
                    // tag's own text.
                    if (rowNameWidth < nameMinWidth)
                    {
                        rowTagWrapped = true;
                        float compactTagBudget =
                            (rowIsHost ? RowTagWidth(Tr("[HOST]"), true) + 4f : 0f) +
                            (rowIsLocal ? RowTagWidth(Tr("[LOCAL]"), true) + 4f : 0f) +
                            (data.IsTrusted ? RowTagWidth(Tr("[TRUSTED]"), true) + 4f : 0f);
                        rowNameWidth = rowInner - staticRowWidth - compactTagBudget;
                    }
                    // The final name width stays between the badge-plus-Sz(56) minimum and
                    // Sz(230).
                    rowNameWidth = Mathf.Clamp(rowNameWidth, nameMinWidth, Sz(230f));
                }
                // The name cell is the text width plus 4, no narrower than Sz(40) and no
                // wider than the name width left after the badge, unless that is below the lower
                // bound.
                float rowNameCap = Mathf.Clamp(MenuLabel.CalcSize(new GUIContent(rowDisplayName)).x + 4f,
                    Sz(40f), Mathf.Max(Sz(40f), rowNameWidth - badgeUsedWidth));
                GUILayout.BeginHorizontal(GUILayout.Width(rowNameWidth));
                DrawPlatformBadge(data);
                if (badgeUsedWidth > 0f) GUILayout.Space(Sz(5f));
                Rect rowNameRect = GUILayoutUtility.GetRect(rowNameCap, Sz(24f),
                    GUILayout.Width(rowNameCap), GUILayout.Height(Sz(24f)));
                // The group bounds the label's drawing area, so a long name is cut off at the cell
                // edge instead of overlapping the tags.
                GUI.BeginGroup(rowNameRect);
                GUI.Label(new Rect(0f, 0f, rowNameRect.width, rowNameRect.height), rowDisplayName,
                    RowTextStyle(false));
                GUI.EndGroup();
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();

                // Fixed-height action column so tall rows don't stretch the Mod button
                GUILayout.BeginVertical(GUILayout.Height(Sz(24f)));
                GUILayout.FlexibleSpace();
                // The click is stored and ToggleModPage runs only after the column's vertical
                // group has been closed.
                bool modPageClicked = DrawModButton(data);
                GUILayout.Space(Sz(6f));
                GUILayout.FlexibleSpace();
                GUILayout.EndVertical();
                if (modPageClicked) ToggleModPage(data);

                // Remote non-host rows push the blacklist button and tags to the right with
                // flexible space; the host and local rows use a fixed Sz(9) gap and trailing
                // flexible space instead.
                bool compactNameOn = data.NetPlayer != null && !data.NetPlayer.IsLocal && !IsPlayerHost(data);
                if (compactNameOn) GUILayout.FlexibleSpace(); else GUILayout.Space(Sz(9f));
                // Because && short-circuits, the blacklist button is not created at all for local
                // or host rows.
                if (data.NetPlayer != null && !data.NetPlayer.IsLocal && !IsPlayerHost(data) &&
                    GUILayout.Button(IsBlacklisted(data) ? Tr("Unblacklist") : Tr("Blacklist"), flatButtonStyle ?? GUI.skin.button,
                        GUILayout.MinWidth(Sz(80f)), GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(20f))))
                {
                    ToggleBlacklist(data);
                }
                if (IsPlayerHost(data))
                {
                    GUI.color = new Color32(0, 255, 255, 255);
                    // Wrapped rows and non-remote rows size each tag to its own text; remote rows
                    // that fit use the shared widest-tag width.
                    DrawRowTag(Tr("[HOST]"), rowTagWrapped || !compactNameOn);
                    if (!compactNameOn) GUILayout.Space(Sz(8f));
                    GUI.color = Color.white;
                }
                if (data.NetPlayer != null && data.NetPlayer.IsLocal)
                {
                    GUI.color = new Color32(190, 190, 200, 255);
                    DrawRowTag(Tr("[LOCAL]"), rowTagWrapped || !compactNameOn);
                    if (!compactNameOn) GUILayout.Space(Sz(8f));
                    GUI.color = Color.white;
                }
                if (data.IsTrusted)
                {
                    GUI.color = new Color32(0, 255, 0, 255);
                    DrawRowTag(Tr("[TRUSTED]"), rowTagWrapped || !compactNameOn);
                    if (!compactNameOn) GUILayout.Space(Sz(8f));
                    GUI.color = Color.white;
                }
                if (!compactNameOn) GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal(); // row header - name and action buttons lift together

                string threatLabel;
                Color threatColor;
                // Tiers are checked from the top down, so a score of 80 stops at "High risk" in
                // red; the medium tier starts at 50 and anything below 25 is
                // "Clean".
                if (data.ThreatScore >= 100) { threatLabel = Tr("Cheating"); threatColor = new Color32(255, 0, 255, 255); }
                else if (data.ThreatScore >= 75) { threatLabel = Tr("High risk"); threatColor = new Color32(255, 0, 0, 255); }
                else if (data.ThreatScore >= 50) { threatLabel = Tr("Medium risk"); threatColor = new Color32(255, 165, 0, 255); }
                else if (data.ThreatScore >= 25) { threatLabel = Tr("Low risk"); threatColor = new Color32(0, 255, 0, 255); }
                else { threatLabel = Tr("Clean"); threatColor = new Color32(217, 217, 230, 255); }
                // Renders as, for example, "80% (High risk)".
                string scoreTag = $"{data.ThreatScore}% ({threatLabel})";
                // Trusted players and the host get no score, threat bar, mute, kick or ban
                // controls.
                bool showThreatBar = !data.IsTrusted && !IsPlayerHost(data);
                bool isMasterClient = PhotonNetwork.IsMasterClient;
                // Trust controls appear only when the local client is master client, and never on
                // the host's own row.
                bool showHostModActions = isMasterClient && !IsPlayerHost(data);
                bool trustRowOn = showThreatBar || showHostModActions;
                // The horizontal group is opened only when something will go in it, and it is
                // closed under the same condition after the buttons.
                if (trustRowOn) GUILayout.BeginHorizontal();
                if (showThreatBar)
                {
                    GUI.color = threatColor;
                    GUILayout.Label(scoreTag, MenuLabel, GUILayout.MinWidth(Sz(100f)), GUILayout.ExpandWidth(false));
                    GUI.color = Color.white;
                }
                if (trustRowOn) GUILayout.FlexibleSpace();
                if (showHostModActions && GUILayout.Button(data.IsTrusted ? Tr("Untrust") : Tr("Trust"), flatButtonStyle ?? GUI.skin.button,
                    GUILayout.MinWidth(Sz(80f)), GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(20f))))
                {
                    // Trust flips immediately and is logged with the name and actor number.
                    data.IsTrusted = !data.IsTrusted;
                    LobbyLogger.Record("TRUST", $"{data.PlayerName} (actor {data.ActorNumber}) {(data.IsTrusted ? "trusted" : "untrusted")}");
                }
                if (showThreatBar && GUILayout.Button(data.IsMuted ? Tr("Unmute") : Tr("Mute"), flatButtonStyle ?? GUI.skin.button,
                    GUILayout.MinWidth(Sz(76f)), GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(20f))))
                {
                    data.IsMuted = !data.IsMuted;
                    // The new mute state is pushed to voice playback before logging, so it applies
                    // in the same frame as the click.
                    ApplyVoiceMuteState(data);
                    LobbyLogger.Record("MUTE", $"{data.PlayerName} (actor {data.ActorNumber}) {(data.IsMuted ? "muted" : "unmuted")}");
                }
                // Kick and Ban need both a non-trusted, non-host row and a local master client;
                // Ban calls the same kick routine with the ban flag set.
                if (showThreatBar && isMasterClient && GUILayout.Button(Tr("Kick"), flatButtonStyle ?? GUI.skin.button, GUILayout.MinWidth(Sz(56f)), GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(20f))))
                {
                    ExecuteKick(data, ban: false);
                }
                if (showThreatBar && isMasterClient && GUILayout.Button(Tr("Ban"), flatButtonStyle ?? GUI.skin.button, GUILayout.MinWidth(Sz(56f)), GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(20f))))
                {
                    ExecuteKick(data, ban: true);
                }
                if (trustRowOn) GUILayout.EndHorizontal();

                if (showThreatBar) DrawThreatBar(data.ThreatScore, threatColor);

                // Latest detection on a full-width row below the controls,
                // so long detector and description text has room to wrap
                GUILayout.BeginHorizontal();
                if (data.Offenses.Count > 0)
                {
                    // Offenses[0] is shown as the latest, and the history list also reads from
                    // index 0, so the list is treated as newest-first.
                    var latest = data.Offenses[0];
                    GUI.color = threatColor;
                    GUILayout.Label(Tr("Latest: {0}  +{1}  ·  {2}", latest.Detector, latest.Points, latest.Timestamp),
                        MenuLabel, GUILayout.ExpandWidth(true));
                    GUI.color = Color.white;
                    // The toggle state is stored on the player data, so each card's expanded
                    // history persists across frames.
                    data.ShowEvidenceHistory = GUILayout.Toggle(data.ShowEvidenceHistory,
                        Tr("History ({0})", data.Offenses.Count),
                        flatButtonStyle ?? GUI.skin.button, GUILayout.MinWidth(Sz(120f)), GUILayout.ExpandWidth(false), GUILayout.MinHeight(Sz(20f)));
                    GUILayout.EndHorizontal();
                    GUILayout.Label(StreamerText(latest.Description), MenuLabel);
                }
                else
                {
                    GUI.color = new Color(0.78f, 0.78f, 0.82f);
                    string statusText;
                    // Status checks run in priority order: trusted, local, no sample yet, stale
                    // sample, then active.
                    if (data.IsTrusted)
                        statusText = Tr("Trusted · suspicion scoring is suppressed.");
                    else if (data.NetPlayer != null && data.NetPlayer.IsLocal)
                        statusText = Tr("Local player · movement and landing checks are monitored.");
                    else if (data.LastSyncSampleTime < 0f)
                        statusText = Tr("Waiting for remote movement data.");
                    else if (Time.time - data.LastSyncSampleTime > 2f)
                        statusText = Tr("No recent movement sync received.");
                    else
                        statusText = Tr("Movement sync active · no detections recorded.");
                    GUILayout.Label(statusText, MenuLabel);
                    GUI.color = Color.white;
                    GUILayout.EndHorizontal();
                }

                if (data.ShowEvidenceHistory && data.Offenses.Count > 0)
                {
                    // Shows at most five entries; with 8 offenses, five are listed followed by
                    // "…and 3 older event(s)".
                    int historyCount = Mathf.Min(5, data.Offenses.Count);
                    for (int e = 0; e < historyCount; e++)
                    {
                        var off = data.Offenses[e];
                        GUILayout.Label($"{off.Timestamp}  ·  {off.Detector} ({off.Severity}, +{off.Points})  ·  {StreamerText(off.Description)}", MenuLabel);
                    }
                    if (data.Offenses.Count > historyCount)
                        GUILayout.Label(Tr("…and {0} older event(s)", data.Offenses.Count - historyCount), MenuLabel);
                }
                GUILayout.EndVertical();

                // GetLastRect returns the card's vertical group just closed, so the accent stripe
                // is drawn along that card's left edge.
                Rect cardRect = GUILayoutUtility.GetLastRect();
                Color accentColor = IsPlayerHost(data) ? new Color32(0, 255, 255, 255)
                    : data.IsTrusted ? new Color32(0, 255, 0, 255) : (Color32)threatColor;
                Color previousColor = GUI.color;
                GUI.color = accentColor;
                // The stripe is 4 wide, inset 2 from the left and 5 from the top and bottom, and
                // its height is clamped at zero for very short cards.
                GUI.DrawTexture(new Rect(cardRect.x + 2f, cardRect.y + 5f, 4f, Mathf.Max(0f, cardRect.height - 10f)),
                    Texture2D.whiteTexture);
                GUI.color = previousColor;

                GUILayout.Space(3f);
            }

            GUILayout.EndScrollView();
        }

        /// <summary>
        /// Reserves a full-width rect 10 high, draws a dark background, then fills a fraction equal
        /// to score/100 clamped to 0–1; a score of 40 on a 300-wide bar fills 120, and scores of
        /// 100 or more fill the whole bar.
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
            // Each threshold is multiplied by the bar width, so the values are fractions, and a
            // faint tick is drawn at each one.
            foreach (float boundary in ThreatBarThresholds)
            {
                float tickX = barRect.x + barRect.width * boundary;
                GUI.DrawTexture(new Rect(tickX, barRect.y, 1f, barRect.height), Texture2D.whiteTexture);
            }

            GUI.color = Color.white;
        }

        // All in-row text shares the menu label style, kept on one line and padded like it.
        private static GUIStyle RowTextStyle(bool centered)
        {
            GUIStyle baseStyle = MenuLabel; // bubbleStyle is only assigned at menu draw time
            // Both cached styles are rebuilt together whenever either is missing or MenuLabel has
            // been replaced by a different style instance.
            if (rowNameStyle == null || rowTagStyleCache == null || rowTextSource != baseStyle)
            {
                rowTextSource = baseStyle;
                rowNameStyle = new GUIStyle(baseStyle)
                {
                    alignment = TextAnchor.MiddleLeft, wordWrap = false,
                    clipping = TextClipping.Overflow,
                    padding = new RectOffset(baseStyle.padding.left, baseStyle.padding.right,
                        0, Mathf.RoundToInt(Sz(2f)))
                };
                rowTagStyleCache = new GUIStyle(baseStyle)
                {
                    alignment = TextAnchor.MiddleCenter, wordWrap = false,
                    clipping = TextClipping.Overflow,
                    padding = new RectOffset(0, 0, 0, Mathf.RoundToInt(Sz(12f)))
                };
            }
            // Centered returns the tag style; otherwise the left-aligned name style is returned.
            return centered ? rowTagStyleCache : rowNameStyle;
        }

        // Width fits the widest localized tag, capped so no language blows out the row.
        private static float RowTagWidth()
        {
            // Recomputed on every call from the translated tags, so all uniform tags share one
            // width and line up across rows.
            GUIStyle tagStyle = RowTextStyle(true);
            string[] tags = { Tr("[HOST]"), Tr("[LOCAL]"), Tr("[TRUSTED]") };
            float width = 0f;
            foreach (string tag in tags)
                width = Mathf.Max(width, tagStyle.CalcSize(new GUIContent(tag)).x);
            return Mathf.Min(width + Sz(8f), Sz(120f));
        }

        private static float RowTagWidth(string text, bool compact)
        {
            // Compact mode fits the given text plus Sz(4), capped at Sz(120); otherwise the shared
            // widest-tag width is returned.
            return compact ? Mathf.Min(RowTextStyle(true).CalcSize(new GUIContent(text)).x + Sz(4f), Sz(120f)) : RowTagWidth();
        }

        // Fixed width instead of stretching the row: the label itself is the one-line cap.
        private static void DrawRowTag(string text, bool compact = false)
        {
            // The tag's height matches the name cell, so tags and names stay vertically aligned in
            // the row.
            GUILayout.Label(text, RowTextStyle(true),
                GUILayout.Width(RowTagWidth(text, compact)),
                GUILayout.Height(Sz(24f)));
        }

        // Resolve a player's platform from the PlatformFamily custom property.
        // Output: canonical key (pc/ps/xbox/switch/mac/linux) when recognized,
        // and the raw property string.
        // Both empty when the property is missing.
        private static void PlatformOf(PlayerData p, out string key, out string raw)
        {
            // Both outputs are set to empty before the lookup, so they are always assigned even if
            // reading the properties throws.
            key = string.Empty;
            raw = string.Empty;
            try
            {
                object platformValue;
                if (p.NetPlayer?.CustomProperties != null &&
                    p.NetPlayer.CustomProperties.TryGetValue("PlatformFamily", out platformValue) && platformValue != null)
                {
                    raw = platformValue.ToString() ?? string.Empty;
                    string lower = raw.ToLowerInvariant();
                    // Matching is on the lowercased string and the first match wins, so "Windows
                    // 11" maps to pc; "pc" and "ps" must match exactly, and an unrecognized value
                    // leaves the key empty while the raw string is kept.
                    if (lower.Contains("windows") || lower == "pc") key = "pc";
                    else if (lower.Contains("playstation") || lower == "ps") key = "ps";
                    else if (lower.Contains("xbox")) key = "xbox";
                    else if (lower.Contains("switch") || lower.Contains("nintendo")) key = "switch";
                    else if (lower.Contains("mac") || lower.Contains("osx")) key = "mac";
                    else if (lower.Contains("linux")) key = "linux";
                }
            }
            catch { }
        }

        private static void DrawPlatformBadge(PlayerData p)
        {
            string key, raw;
            PlatformOf(p, out key, out raw);
            if (key.Length == 0 && raw.Length == 0) return;

            // An icon is looked up only for a recognized key; a null result falls back to the text
            // tag.
            Texture2D icon = key.Length > 0 ? PlatformIcon(key) : null;
            if (icon == null)
            {
                // No glyph for this platform: bracketed text tag.
                if (raw.Length == 0 || raw.Length > 12) return;
                GUI.color = new Color32(150, 155, 170, 255);
                GUILayout.Label("[" + raw + "]", MenuLabel, GUILayout.ExpandWidth(false));
                GUI.color = Color.white;
                return;
            }

            float iconSize = Sz(24f);
            // The rect is reserved on every event so Layout and Repaint see the same layout, but
            // drawing happens only on Repaint.
            Rect iconRect = GUILayoutUtility.GetRect(iconSize, iconSize,
                GUILayout.Width(iconSize), GUILayout.Height(iconSize), GUILayout.ExpandWidth(false));
            if (Event.current.type != EventType.Repaint) return;

            // Neutral tinted plate behind the white glyph keeps it readable on
            // light menu backgrounds
            Color previousColor = GUI.color;
            // The plate is drawn at 10% alpha over the full icon rect, under the glyph.
            GUI.color = new Color(1f, 1f, 1f, 0.1f);
            GUI.DrawTexture(iconRect, PlatformPlate(), ScaleMode.StretchToFill, true);
            GUI.color = Color.white;
            // Insets the glyph by 14% of the icon size on each side; a 20-unit icon gets a 2.8
            // inset and a 14.4-unit glyph box.
            float iconPad = iconSize * 0.14f;
            GUI.DrawTexture(new Rect(iconRect.x + iconPad, iconRect.y + iconPad, iconRect.width - iconPad * 2f, iconRect.height - iconPad * 2f), icon, ScaleMode.ScaleToFit, true);
            GUI.color = previousColor;
        }
    }
}
