/*
 * Adds the lobby-log detail layer and the menu's language and scaling code to the plugin class.
 * Detectors call LogSkip and FlagContext, and LobbyDetailTick, called repeatedly, writes player
 * property changes at once and a snapshot of lag episodes, host spawns and every player once per
 * interval. All of these go through LobbyNote, which honours the Detailed setting and per-key
 * throttles before handing lines to LobbyLogger. Menu text goes through Tr, which uses a lazily
 * loaded table for the configured language and shapes Arabic with the presentation-form table
 * built here. OnGUI swaps in a per-language OS font and enlarged skin sizes, rescales the menu's
 * own styles from remembered base values, draws everything, and restores the skin in a finally
 * block.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BadScoutWatcher
{
    public partial class BadScoutWatcherPlugin : BaseUnityPlugin, IInRoomCallbacks
    {
        /// <summary>
        /// Binds the two Logging settings; until this has run ConfigLogDetail is null and DetailOn
        /// counts detail logging as on.
        /// </summary>
        private void BindLogDetailConfig()
        {
            ConfigLogDetail = Config.Bind(
                "Logging",
                "Detailed",
                true,
                "Write extra detail to the lobby log file: why flags were skipped, where the player was and what they carried when flagged, lag, RPC traces and a snapshot of every player each minute.");
            ConfigLogItemEvents = Config.Bind(
                "Logging",
                "ItemEvents",
                true,
                "Also write every item spawn, drop and inventory change by other players to the lobby log file (can make it long).");
        }

        // Every extra log line checks this first.
        internal static bool DetailOn =>
            ConfigLogDetail == null || ConfigLogDetail.Value;

        // Writes one lobby log line, at most once per 'seconds' for a given key.
        internal static void LobbyNote(string category, string message, string key = null, float seconds = 0f)
        {
            if (!DetailOn)
            {
                return;
            }

            // Only keyed notes are throttled: a null key writes every time. The time comes from
            // realtimeSinceStartup, so pauses and timeScale don't stretch the window.
            if (key != null)
            {
                float now = Time.realtimeSinceStartup;
                // A note under the same key within 'seconds' of the last written one is dropped;
                // e.g. with seconds 10, notes at 0 s and 4 s write once and one at 12 s writes
                // again. With the default 0 nothing is dropped, though the time is still stored.
                if (LobbyNoteAt.TryGetValue(key, out var previous) && now - previous < seconds)
                {
                    return;
                }

                // Stored only when a note is written, so the window runs from the last written
                // note, not the last attempt.
                LobbyNoteAt[key] = now;
            }

            LobbyLogger.Record(category, message);
        }

        // Counts a spawn by the host; the counts are written together with the minute snapshot.
        internal static void CountHostSpawn(string itemName)
        {
            if (!DetailOn)
            {
                return;
            }

            // Counts per item name; e.g. three spawns of one item give 3, which LobbyDetailTick
            // writes as 'name x3' and then clears. Nothing is counted while detail logging is off.
            HostSpawnCounts[itemName] = HostSpawnCounts.TryGetValue(itemName, out int n) ? n + 1 : 1;
        }

        // A player's current statuses in readable words, where the game can provide them.
        internal static string EffectsText(int actorNum)
        {
            // Any exception while reading these members is swallowed and reported as '?', so a
            // member that is missing or has another shape doesn't break a flag line.
            try
            {
                if (Players.TryGetValue(actorNum, out PlayerData data) && data != null &&
                    data.PlayerComponent != null && TryGetCharacterData(data.PlayerComponent, out object character, out _) &&
                    character != null)
                {
                    // Walks refs, then afflictions, then afflictionList on the character object by
                    // name, through Member.
                    object affliction = Member(Member(character, "refs"), "afflictions");
                    // Anything that isn't enumerable here falls through to '?'; an empty list
                    // gives 'none'.
                    if (Member(affliction, "afflictionList") is System.Collections.IEnumerable list)
                    {
                        var names = new List<string>();
                        foreach (object value in list)
                        {
                            if (value == null)
                            {
                                continue;
                            }

                            // Looks for a parameterless GetAfflictionType on each entry, public or
                            // not; when it is absent or returns null, the entry's runtime type
                            // name is used.
                            MethodInfo getAfflictionType = value.GetType().GetMethod(
                                "GetAfflictionType",
                                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                                null,
                                Type.EmptyTypes,
                                null);
                            names.Add(getAfflictionType?.Invoke(value, null)?.ToString() ?? value.GetType().Name);
                        }

                        return names.Count == 0 ? "none" : string.Join(", ", names.ToArray());
                    }
                }
            }
            catch
            {
            }

            return "?";
        }

        // Extra detail beside a flag, so a lobby log can show what the player had, where
        // they were and how the connection was at the time.
        internal static string FlagContext(int actorNum)
        {
            // Returns an empty string when detail is off or the player is unknown, so callers can
            // always append the result directly.
            if (!DetailOn)
            {
                return string.Empty;
            }

            try
            {
                if (!Players.TryGetValue(actorNum, out PlayerData data) || data == null)
                {
                    return string.Empty;
                }

                // Every piece starts with ' | ' so the result joins onto a message as it is, e.g.
                // ' | at (12.0, 3.5, -8.2) | grounded | your ping 80 ms | items: none seen |
                // effects: none'.
                var result = new System.Text.StringBuilder();
                if (data.PlayerComponent != null)
                {
                    Vector3 at = data.PlayerComponent.transform.position;
                    result.Append(string.Format(" | at ({0:F1}, {1:F1}, {2:F1})", at.x, at.y, at.z));
                    // The grounded word is added only when TryGetPeakGrounded succeeds; otherwise
                    // neither word appears.
                    if (TryGetPeakGrounded(data.PlayerComponent, out bool grounded))
                    {
                        result.Append(grounded ? " | grounded" : " | not grounded");
                    }
                }

                // Negative floor heights are left out of the line.
                if (data.FloorHeightNow >= 0f)
                {
                    result.Append(string.Format(" | floor {0:F1} m below", data.FloorHeightNow));
                }

                // Times of 0.5 s or less off the ground are left out.
                if (data.AirborneTimer > 0.5f)
                {
                    result.Append(string.Format(" | off ground {0:F1} s", data.AirborneTimer));
                }

                int ping = 0;
                // This is the local client's ping, not the flagged player's; if GetPing throws, 0
                // is shown.
                try { ping = PhotonNetwork.GetPing(); } catch { }
                result.Append($" | your ping {ping} ms");

                string items = string.Join(", ", LoadoutNames(actorNum));
                // An empty loadout shows as 'none seen' rather than an empty field.
                result.Append(" | items: " + (items.Length == 0 ? "none seen" : items));
                result.Append(" | effects: " + EffectsText(actorNum));
                return result.ToString();
            }
            catch
            {
                return string.Empty;
            }
        }

        // Records why a detector declined to flag someone, so unexplained misses show up.
        internal static void LogSkip(int actorNum, string detector, string reason)
        {
            if (!DetailOn)
            {
                return;
            }

            // Falls back to 'actor N' for an untracked player, so the note still says who was
            // skipped.
            string name = Players.TryGetValue(actorNum, out PlayerData skipped) && skipped != null
                ? skipped.PlayerName : "actor " + actorNum;
            // The key joins actor, detector and reason, so the same miss repeats at most every 10
            // s, while a different reason for the same player is written at once.
            LobbyNote(
                "SKIP",
                $"{name} (actor {actorNum}) | {detector} not flagged | {reason}{FlagContext(actorNum)}",
                "skip" + actorNum + detector + reason,
                10f);
        }

        // Counts transitions INTO lag (and whether ping was the cause). Recorded once per minute by
        // the snapshot, not once per split second of a hitch.
        internal static void LagStateChanged(bool lagging, string cause)
        {
            // Only changes of state count; repeated calls with the same value do nothing, so a
            // hitch reported every frame is one episode.
            if (lagging == lastLagState)
            {
                return;
            }

            lastLagState = lagging;
            // Leaving lag only updates the state and counts nothing.
            if (!lagging)
            {
                return;
            }

            lagEpisodes++;
            // Causes beginning with 'ping' are tallied apart; the snapshot reports the rest as
            // game hitches.
            if (cause.StartsWith("ping"))
            {
                lagByPing++;
            }
        }

        // Periodic notes for a lobby log file: changes in other players' properties, and a snapshot
        // of the lag, the host's spawns and every player.
        internal static void LobbyDetailTick()
        {
            // Nothing is gathered outside a room or with detail off, and the snapshot timer does
            // not move then either.
            if (!DetailOn || !PhotonNetwork.InRoom)
            {
                return;
            }

            try
            {
                foreach (Photon.Realtime.Player now in PhotonNetwork.PlayerList)
                {
                    // The local player and players with no property table are skipped.
                    if (now == null || now.IsLocal || now.CustomProperties == null)
                    {
                        continue;
                    }

                    var keysNow = new List<string>();
                    foreach (System.Collections.DictionaryEntry entry in now.CustomProperties)
                    {
                        string which = entry.Key?.ToString() ?? "?";
                        // Identity keys are left out of the line; only PlatformFamily also shows
                        // its value, as 'PlatformFamily=value'.
                        if (which == "UserID" || which == "ProductUserID")
                        {
                            continue;
                        }

                        string detail = which == "PlatformFamily" ? "=" + entry.Value?.ToString() : string.Empty;
                        keysNow.Add(which + detail);
                    }

                    // Sorting makes the joined string independent of the table's enumeration
                    // order, so the comparison below fires only on a real change of keys.
                    keysNow.Sort(StringComparer.OrdinalIgnoreCase);
                    string keys = string.Join(", ", keysNow.ToArray());
                    // A player is written the first time they are seen and afterwards only when
                    // their key list changes.
                    if (LastPropertyKeys.TryGetValue(now.ActorNumber, out string before) && before == keys)
                    {
                        continue;
                    }

                    LastPropertyKeys[now.ActorNumber] = keys;
                    string name = Players.TryGetValue(now.ActorNumber, out PlayerData current) && current != null
                        ? current.PlayerName : "actor " + now.ActorNumber;
                    LobbyNote(
                        "PROPS",
                        $"{name} (actor {now.ActorNumber}) | player properties: {keys}",
                        null, 0f);
                }

                // The periodic snapshot is once a minute, not once a second.
                if (Time.realtimeSinceStartup < nextSnapshotAt)
                {
                    return;
                }

                // The next snapshot time is set before anything is written, so an exception below
                // still waits a full interval instead of retrying every tick.
                nextSnapshotAt = Time.realtimeSinceStartup + 60f;
                // The lag line appears only if at least one episode began since the last snapshot;
                // both counters are reset after it is written.
                if (lagEpisodes > 0)
                {
                    int ping = 0;
                    try { ping = PhotonNetwork.GetPing(); } catch { }

                    LobbyNote(
                        "LAG",
                        $"{lagEpisodes} lag episode(s) in the last minute ({lagByPing} from high ping," +
                        $" the rest game hitches over 0.25 s), ping {ping} ms | movement flags are held" +
                        " back during each one",
                        null, 0f);
                    lagEpisodes = 0;
                    lagByPing = 0;
                }

                // Spawns are summed and listed sorted by name, e.g. counts {B: 2, A: 1} give 'the
                // host spawned 3 item(s) ... A x1, B x2'; the table is then cleared for the next
                // interval.
                if (HostSpawnCounts.Count > 0)
                {
                    int total = 0;
                    var parts = new List<string>();
                    foreach (KeyValuePair<string, int> kv in HostSpawnCounts)
                    {
                        total += kv.Value;
                        parts.Add(kv.Key + " x" + kv.Value);
                    }

                    parts.Sort(StringComparer.OrdinalIgnoreCase);
                    LobbyNote(
                        "ITEM",
                        $"the host spawned {total} item(s) in the last minute (not listed one by one): {string.Join(", ", parts.ToArray())}",
                        null, 0f);
                    HostSpawnCounts.Clear();
                }

                // With no local player the own actor is -1, and only the other checks decide which
                // entries are skipped.
                int ownActor = PhotonNetwork.LocalPlayer != null ? PhotonNetwork.LocalPlayer.ActorNumber : -1;
                foreach (KeyValuePair<int, PlayerData> entry in Players)
                {
                    PlayerData data = entry.Value;
                    if (data == null || entry.Key == ownActor || data.PlayerComponent == null)
                    {
                        continue;
                    }

                    // STATE lines carry no key, so every tracked remote player with a live
                    // component gets one line per snapshot.
                    LobbyNote("STATE", $"{data.PlayerName} (actor {entry.Key}) | threat {data.ThreatScore}%{FlagContext(entry.Key)}");
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The four window sizes accept 0.8 to 1.6 and the text scale 1 to 2; the getters below
        /// clamp to the same ranges.
        /// </summary>
        private void BindLanguageConfig()
        {
            ConfigLanguage = Config.Bind(
                "Customize",
                "Language",
                "en",
                "Menu language: en, es, pt, fr, de, ru, tr, ar, zh, ja or ko. Logs and flag descriptions stay in English.");
            ConfigMenuSize = Config.Bind(
                "Customize",
                "MenuSize",
                1f,
                new ConfigDescription("Size of the menu windows (UI size: Main UI). 1 is the default.", new AcceptableValueRange<float>(0.8f, 1.6f)));
            ConfigBannerSize = Config.Bind(
                "Customize",
                "BannerSize",
                1f,
                new ConfigDescription("Size of the warning banner. 1 is the default.", new AcceptableValueRange<float>(0.8f, 1.6f)));
            ConfigOverlaySize = Config.Bind(
                "Customize",
                "OverlaySize",
                1f,
                new ConfigDescription("Size of the player overlay. 1 is the default.", new AcceptableValueRange<float>(0.8f, 1.6f)));
            ConfigLauncherSize = Config.Bind(
                "Customize",
                "LauncherSize",
                1f,
                new ConfigDescription("Size of the small launcher box. 1 is the default.", new AcceptableValueRange<float>(0.8f, 1.6f)));
            ConfigTextScale = Config.Bind(
                "Customize",
                "TextScale",
                1f,
                new ConfigDescription(
                    "Menu text size. 1 is the default; the menu windows grow with it.",
                    new AcceptableValueRange<float>(1f, 2f)));
            ConfigSettingsTabsAsList = Config.Bind(
                "Customize",
                "SettingsCategoriesAsList",
                true,
                "How the category buttons of Color & Settings are shown: true (default) = a list from top to bottom, false = one row that slides sideways. The button at the right end of the row switches it.");
            ConfigPickerSimple = Config.Bind(
                "Customize",
                "ColorPickerSimpleLayout",
                true,
                "How the Color Picker lets you choose what to color: true (default) = a simple layout with one list for the category, one for the color inside it, and two reset buttons at the right, false = one row per category (Menu, Banner, Overlay, Launcher) with its own list and reset buttons. The button next to \"Color Picker\" switches it.");
            ConfigColorSwatches = Config.Bind(
                "Customize",
                "ColorSwatches",
                false,
                "What the Color Picker shows for choosing a color: false (default) = the hue wheel, true = a grid of ready-made color swatches. The button at the right of the \"Editing\" line switches it.");
            ConfigColorPickerTriangle = Config.Bind(
                "Customize",
                "ColorPickerTriangle",
                false,
                "The shape inside the Color Picker's hue ring: false (default) = a square, true = a triangle. The button next to the \"Editing\" line switches it.");
            ConfigConfigTabsAsList = Config.Bind(
                "Customize",
                "ConfigPageCategoriesAsList",
                false,
                "How the category buttons of the Config page are shown: false (default) = one row that slides sideways, true = a list from top to bottom. Independent of Color & Settings.");
        }

        internal static string CurrentLanguage
        {
            get
            {
                // Until the config is bound the language is English.
                string code = ConfigLanguage != null ? ConfigLanguage.Value : "en";
                // The checked code is cached in languageCode and rechecked only when the config
                // value differs from it; an unknown value such as 'xx' becomes 'en', and since
                // 'xx' still differs from the cache it is rechecked on each read.
                if (code != languageCode)
                {
                    languageCode = Array.IndexOf(LanguageCodes, code) >= 0 ? code : "en";
                }

                return languageCode;
            }
        }

        internal static void SetLanguage(string code)
        {
            // Unknown codes and calls before binding are ignored; a valid code goes to the config,
            // which CurrentLanguage picks up on its next read.
            if (ConfigLanguage != null && Array.IndexOf(LanguageCodes, code) >= 0)
            {
                ConfigLanguage.Value = code;
            }
        }

        private static string Translate(string english)
        {
            // English strings are the keys of every table, so English needs no lookup.
            string code = CurrentLanguage;
            if (code == "en")
            {
                return english;
            }

            // Each language's table is loaded once by LoadLanguageTable and kept in Translations;
            // returning to a language already loaded reuses its table.
            if (loadedLanguage != code)
            {
                loadedLanguage = code;
                if (!Translations.ContainsKey(code))
                {
                    Translations[code] = LoadLanguageTable(code);
                }
            }

            // A string missing from the table is shown in English.
            return Translations.TryGetValue(code, out var table) && table.TryGetValue(english, out string text)
                ? text
                : english;
        }

        // Menu text in the current language, with Arabic shaped for display.
        internal static string Tr(string english)
        {
            // Shaping is applied to the looked-up text on every call, after translation.
            string text = Translate(english);
            return CurrentLanguage == "ar" ? ShapeArabic(text) : text;
        }

        internal static string TrPlain(string english) => Translate(english);

        // A translated format string; a translation with broken placeholders falls back to English.
        internal static string Tr(string english, params object[] args)
        {
            string text;
            try
            {
                // If the translated pattern's placeholders don't fit the arguments, e.g. '{1}'
                // with one argument, string.Format throws FormatException and the English pattern
                // is used instead; a broken English pattern still throws.
                text = string.Format(Translate(english), args);
            }
            catch (FormatException)
            {
                text = string.Format(english, args);
            }

            // Shaping comes after formatting, so inserted arguments are shaped too.
            return CurrentLanguage == "ar" ? ShapeArabic(text) : text;
        }

        /// <summary>
        /// Each size is clamped to the range bound in the config and is 1 before binding.
        /// </summary>
        internal static float BannerSize =>
            ConfigBannerSize != null ? Mathf.Clamp(ConfigBannerSize.Value, 0.8f, 1.6f) : 1f;

        internal static float OverlaySize =>
            ConfigOverlaySize != null ? Mathf.Clamp(ConfigOverlaySize.Value, 0.8f, 1.6f) : 1f;

        internal static float LauncherSize =>
            ConfigLauncherSize != null ? Mathf.Clamp(ConfigLauncherSize.Value, 0.8f, 1.6f) : 1f;

        internal static float MenuSize =>
            ConfigMenuSize != null ? Mathf.Clamp(ConfigMenuSize.Value, 0.8f, 1.6f) : 1f;

        internal static float TextScale =>
            ConfigTextScale != null ? Mathf.Clamp(ConfigTextScale.Value, 1f, 2f) : 1f;

        // Rows, window titles and dropdown lists grow with the text size.
        internal static float EffectiveScale => TextScale;

        /// <summary>
        /// Scales within 0.001 of 1 count as unscaled.
        /// </summary>
        private static bool TextScaled => EffectiveScale > 1.001f;

        // Pixel sizes used while building the menu follow the effective UI scale.
        internal static float Sz(float pixels) => Mathf.Round(pixels * EffectiveScale);

        private static float FontScale(string code)
        {
            return TextScale;
        }

        /// <summary>
        /// menuBaseSize is the skin font size read in OnGUI; e.g. 14 at scale 1.5 gives 21, and the
        /// result is at least 1.
        /// </summary>
        private static int DefaultMenuSize(float scale)
        {
            return Mathf.Max(1, Mathf.RoundToInt(menuBaseSize * scale));
        }

        private void OnGUI()
        {
            // English keeps the skin's font; other languages use an OS font from FontFor, and if
            // none was found the skin font stays.
            Font font = CurrentLanguage == "en" ? null : FontFor(CurrentLanguage);

            // The skin's font and sizes are swapped while the windows draw, then restored.
            // A changed Main UI size resizes the windows.
            float scale = EffectiveScale;
            // Windows are scaled by the ratio of the new Main UI size to the last applied one, so
            // manual resizing is kept: going from 1.0 to 1.2 turns a 500-wide window into 600, and
            // back to 1.0 multiplies by 0.8333 to give 500 again.
            if (!Mathf.Approximately(MenuSize, appliedMenuSize))
            {
                float factor = MenuSize / appliedMenuSize;
                windowRect.width *= factor;
                windowRect.height *= factor;
                modPageRect.width *= factor;
                modPageRect.height *= factor;
                languagePageRect.width *= factor;
                languagePageRect.height *= factor;
                appliedMenuSize = MenuSize;
            }

            // Old values are kept only when they are replaced, and restored only then.
            int previousLabelSize = 0;
            int previousButtonSize = 0;
            int previousToggleSize = 0;
            int previousTextFieldSize = 0;
            int previousBoxSize = 0;
            bool swappedFont = false;
            bool swappedSizes = false;
            if (GUI.skin != null)
            {
                if (font != null)
                {
                    skinFontBackup = GUI.skin.font;
                    GUI.skin.font = font;
                    swappedFont = true;
                }

                Font skinFont = GUI.skin.font;
                // The base size is read after any font swap; a missing font or a size of 0 falls
                // back to 14.
                menuBaseSize = skinFont != null && skinFont.fontSize > 0 ? skinFont.fontSize : 14;
                // The five base skin styles get the enlarged size only when the text is scaled; at
                // scale 1 they keep their own sizes.
                if (TextScaled)
                {
                    int enlarged = DefaultMenuSize(scale);
                    previousLabelSize = GUI.skin.label.fontSize;
                    previousButtonSize = GUI.skin.button.fontSize;
                    previousToggleSize = GUI.skin.toggle.fontSize;
                    previousTextFieldSize = GUI.skin.textField.fontSize;
                    previousBoxSize = GUI.skin.box.fontSize;
                    GUI.skin.label.fontSize = enlarged;
                    GUI.skin.button.fontSize = enlarged;
                    GUI.skin.toggle.fontSize = enlarged;
                    GUI.skin.textField.fontSize = enlarged;
                    GUI.skin.box.fontSize = enlarged;
                    swappedSizes = true;
                }
            }

            // The menu's own styles are rescaled every frame from their remembered bases, after
            // the skin sizes are set.
            ScaleMenuStyles();

            try
            {
                DrawAllGUI();
            }
            finally
            {
                // The finally block puts the skin back even if drawing throws, so the font and
                // sizes changed here don't stay on the shared skin.
                if (GUI.skin != null)
                {
                    if (swappedFont)
                    {
                        GUI.skin.font = skinFontBackup;
                    }

                    if (swappedSizes)
                    {
                        GUI.skin.label.fontSize = previousLabelSize;
                        GUI.skin.button.fontSize = previousButtonSize;
                        GUI.skin.toggle.fontSize = previousToggleSize;
                        GUI.skin.textField.fontSize = previousTextFieldSize;
                        GUI.skin.box.fontSize = previousBoxSize;
                    }
                }
            }
        }

        // Styles for menu rows and fields, copied lazily from the current skin.
        internal static GUIStyle MenuLabel => menuLabelStyle ?? (menuLabelStyle = new GUIStyle(GUI.skin.label));

        /// <summary>
        /// Made once like MenuLabel; later changes to the skin don't reach the copy, and
        /// ScaleMenuStyles scales it each frame.
        /// </summary>
        internal static GUIStyle MenuField => menuFieldStyle ?? (menuFieldStyle = new GUIStyle(GUI.skin.textField));

        // A style's size before scaling, remembered the first time it is scaled so a size change
        // keeps working from the same base.
        private static int BaseSizeOf(GUIStyle style)
        {
            return styleBaseSizes.TryGetValue(style, out int size) ? size : style.fontSize;
        }

        private static void ScaleStyle(GUIStyle style, float scale)
        {
            if (style == null)
            {
                return;
            }

            bool enlarged = scale > 1.001f;
            // The base size is recorded only the first time a style is seen. A style whose size
            // already equals the enlarged skin size was copied from the skin after OnGUI enlarged
            // it, so it is recorded as 0: with base 14 at scale 1.5 the skin reads 21, and taking
            // 21 as the base would scale it again to 32.
            if (!styleBaseSizes.ContainsKey(style))
            {
                int reported = style.fontSize;
                styleBaseSizes[style] = enlarged && reported == DefaultMenuSize(scale) ? 0 : reported;
            }

            // The fixed height is recorded once too; 0 means not fixed and is left unscaled.
            if (!styleBaseHeights.ContainsKey(style))
            {
                styleBaseHeights[style] = style.fixedHeight;
            }

            int baseSize = styleBaseSizes[style];
            if (baseSize <= 0)
            {
                // A size of 0 means the font's default, which cannot be scaled: use a real size
                // while the text is enlarged.
                style.fontSize = enlarged ? DefaultMenuSize(scale) : 0;
            }
            else
            {
                // E.g. a base of 12 at scale 1.25 gives 15.
                style.fontSize = Mathf.Max(1, Mathf.RoundToInt(baseSize * scale));
            }

            float baseHeight = styleBaseHeights[style];
            if (baseHeight > 0f)
            {
                style.fixedHeight = Mathf.Round(baseHeight * scale);
            }

            if (!styleBaseFontStyles.ContainsKey(style))
            {
                styleBaseFontStyles[style] = style.fontStyle;
            }

            FontStyle baseFontStyle = styleBaseFontStyles[style];
            // Non-English text is drawn bold when the style's own weight is normal; styles already
            // bold or italic keep theirs, and English goes back to the recorded weight.
            style.fontStyle = CurrentLanguage != "en" && baseFontStyle == FontStyle.Normal
                ? FontStyle.Bold
                : baseFontStyle;

            // Other languages let text overflow; English keeps the style's own clipping.
            if (!styleBaseClipping.ContainsKey(style))
            {
                styleBaseClipping[style] = style.clipping;
            }

            style.clipping = CurrentLanguage != "en" ? TextClipping.Overflow : styleBaseClipping[style];
        }

        // Scales every menu style to the current effective scale.
        private static void ScaleMenuStyles()
        {
            // ScaleStyle skips null styles, so styles not built yet are passed over.
            float scale = EffectiveScale;
            ScaleStyle(menuLabelStyle, scale);
            ScaleStyle(menuFieldStyle, scale);
            if (flatButtonStyle != null)
            {
                // Word wrap is set on flat buttons every frame before they are scaled.
                flatButtonStyle.wordWrap = true;
            }

            ScaleStyle(bubbleStyle, scale);
            ScaleStyle(flatButtonStyle, scale);
            ScaleStyle(tabButtonStyle, scale);
            ScaleStyle(chipStyle, scale);
            ScaleStyle(chipActiveStyle, scale);
            ScaleStyle(navTabStyle, scale);
            ScaleStyle(navTabActiveStyle, scale);
            ScaleStyle(headingStyle, scale);
            ScaleStyle(menuVersionStyle, scale);
            ScaleStyle(toggleLabelStyle, scale);
            ScaleStyle(sliderLabelStyle, scale);
            ScaleStyle(modTitleStyle, scale);
            ScaleStyle(modLineStyle, scale);
            ScaleStyle(modButtonStyle, scale);
            ScaleStyle(modButtonOpenStyle, scale);
            ScaleStyle(languageTitleStyle, scale);
            ScaleStyle(languagePillStyle, scale);
            ScaleStyle(languagePillOpenStyle, scale);
            // Per-language button styles are rescaled too; their base sizes were registered when
            // they were made.
            foreach (GUIStyle style in languageStyles.Values)
            {
                ScaleStyle(style, scale);
            }
        }

        // Each language's button is drawn in that language's font; the current one gets the active look.
        private static GUIStyle LanguageButtonStyle(string code, bool active)
        {
            // Falls back to the skin's button while the chip styles aren't built.
            GUIStyle baseStyle = active ? chipActiveStyle : chipStyle;
            if (baseStyle == null)
            {
                baseStyle = GUI.skin.button;
            }

            // Two cached styles per language: '+' for the active look, '-' for the rest.
            string cacheKey = code + (active ? "+" : "-");
            // When the base style instance changes, e.g. after RebuildUIStyles makes new chips,
            // every cached copy is dropped so none keeps the old look.
            if (languageBase != baseStyle)
            {
                languageStyles.Clear();
                languageBase = baseStyle;
            }

            if (!languageStyles.TryGetValue(cacheKey, out GUIStyle style))
            {
                style = new GUIStyle(baseStyle);
                // The copy's base size is taken from its source, so ScaleStyle doesn't take the
                // size of a copy of an already enlarged style as its base.
                styleBaseSizes[style] = BaseSizeOf(baseStyle);
                // Each button uses its language's font so the name can show in its own script;
                // English and languages with no font found keep the base font.
                Font font = code == "en" ? null : FontFor(code);
                if (font != null)
                {
                    style.font = font;
                }

                languageStyles[cacheKey] = style;
            }

            return style;
        }

        // The title row gets a Language button right beside the plugin's name. Its place on screen
        // is remembered on repaint so the language page opens below it.
        private float DrawLanguageButton(Rect titleRow)
        {
            GUIStyle chip = chipStyle;
            GUIStyle chipActive = chipActiveStyle;
            // The pill styles are rebuilt only when the chip style instance they came from
            // changes, and take the chips' base sizes for scaling.
            if (chip != null && chipActive != null && (languagePillStyle == null || languageChipSource != chip))
            {
                languageChipSource = chip;
                languagePillStyle = new GUIStyle(chip)
                {
                    fixedHeight = 22f,
                    wordWrap = false,
                    clipping = TextClipping.Overflow,
                    padding = new RectOffset(14, 14, 0, 0)
                };
                languagePillOpenStyle = new GUIStyle(chipActive)
                {
                    fixedHeight = 22f,
                    wordWrap = false,
                    clipping = TextClipping.Overflow,
                    padding = new RectOffset(14, 14, 0, 0)
                };
                styleBaseSizes[languagePillStyle] = BaseSizeOf(chip);
                styleBaseSizes[languagePillOpenStyle] = BaseSizeOf(chipActive);
            }

            // Without chip styles both pills are the skin's button.
            if (languagePillStyle == null)
            {
                languagePillStyle = GUI.skin.button;
                languagePillOpenStyle = GUI.skin.button;
            }

            GUIStyle titleStyle = menuTitleStyle ?? GUI.skin.label;
            // The button starts after the plugin name, measured in the title style, plus 14 px.
            float titleWidth = titleStyle.CalcSize(new GUIContent(PluginName)).x;
            string label = Tr("Language");
            GUIStyle pill = languagePageOpen ? languagePillOpenStyle : languagePillStyle;
            // At least 80 px wide, and 4 px wider than the measured label.
            float width = Mathf.Max(80f, pill.CalcSize(new GUIContent(label)).x + 4f);
            // Sz(22) scales the pills' fixed height; the button is
            // centred vertically in the title row and moved 2 px down.
            float height = Sz(22f);
            Rect button = new Rect(
                titleRow.x + titleWidth + 14f,
                titleRow.y + 2f + (titleRow.height - height) * 0.5f,
                width,
                height);
            // Each click toggles the page and resets its scroll to the top.
            if (GUI.Button(button, label, pill))
            {
                languagePageOpen = !languagePageOpen;
                languagePageScroll = Vector2.zero;
            }

            // Screen coordinates are taken on Repaint only; the page is a separate window in
            // screen space, so the button's place must be converted out of the title's GUI space.
            if (Event.current.type == EventType.Repaint)
            {
                languageAnchor = GUIUtility.GUIToScreenPoint(new Vector2(button.x, button.yMax));
                languageButtonWidth = button.width;
                languageButtonScreenRect = new Rect(languageAnchor.x, languageAnchor.y - button.height, button.width, button.height);
            }

            // The right edge is returned so the caller can place what follows the button.
            return button.xMax;
        }

        private void DrawLanguagePage()
        {
            // Closing takes effect at the start of a Layout pass so that Layout and Repaint of one
            // frame see the same controls, which IMGUI expects.
            if (languageClosePending && Event.current.type == EventType.Layout)
            {
                // Closed at the next layout pass; see the close handling below.
                languageClosePending = false;
                languagePageOpen = false;
            }

            // Nothing is drawn until the button has been painted once and recorded its width.
            if (!languagePageOpen || languageButtonWidth < 1f)
            {
                return;
            }

            float width = Mathf.Max(languageButtonWidth, Sz(170f));
            float rowHeight = Sz(26f) + 3f;
            // Height fits every language row plus padding, and room for the note shown outside
            // English; e.g. with 11 codes at scale 1, 11 × 29 + 16 = 335, plus 44 = 379 when not
            // English, which the next lines cut to 330.
            float height = LanguageCodes.Length * rowHeight + Sz(16f) +
                           (CurrentLanguage != "en" ? Sz(44f) : 0f);
            Rect rect = new Rect(languageAnchor.x, languageAnchor.y + 2f, width, height);
            // The page stays on screen, between a minimum height and the space below the button.
            rect.height = Mathf.Max(
                Sz(60f),
                Mathf.Min(rect.height, Mathf.Min(Sz(330f), Screen.height - rect.y - 4f)));
            // The page shifts left if it would run off the right edge, and sits at 0 if it is
            // wider than the screen.
            rect.x = Mathf.Clamp(rect.x, 0f, Mathf.Max(0f, Screen.width - rect.width));
            // Escape and outside clicks only mark the page for closing; clicks on the Language
            // button are excluded so they don't clash with its own toggle.
            if (EscapePressed())
            {
                languageClosePending = true;
            }
            else if (MousePressed(out Vector2 mouse) && !rect.Contains(mouse) && !languageButtonScreenRect.Contains(mouse))
            {
                languageClosePending = true;
            }

            // Fixed window id 8892, raised to the front every frame so it stays above the other
            // menu windows.
            languagePageRect = GUI.Window(
                8892,
                rect,
                DrawLanguagePageContent,
                GUIContent.none,
                windowStyle ?? GUI.skin.window);
            GUI.BringWindowToFront(8892);
        }

        private void DrawLanguagePageContent(int windowId)
        {
            string current = CurrentLanguage;
            languagePageScroll = GUILayout.BeginScrollView(
                languagePageScroll,
                false,
                false,
                GUIStyle.none,
                GUI.skin.verticalScrollbar,
                GUILayout.ExpandHeight(true));
            for (int index = 0; index < LanguageCodes.Length; index++)
            {
                string code = LanguageCodes[index];
                // The Arabic name is shaped like other Arabic menu text.
                string display = code == "ar" ? ShapeArabic(LanguageNames[index]) : LanguageNames[index];
                // Clicking the current language does nothing; a change clears the per-language
                // styles, rebuilds the UI styles for the new language and closes the page.
                if (GUILayout.Button(display, LanguageButtonStyle(code, code == current), GUILayout.MinHeight(Sz(26f))) && code != current)
                {
                    SetLanguage(code);
                    languageStyles.Clear();
                    RebuildUIStyles();
                    languagePageOpen = false;
                }
            }

            // Outside English a note follows the list; DrawLanguagePage counts its height.
            if (current != "en")
            {
                GUILayout.Space(4f);
                GUILayout.Label(Tr("Translations are machine-written; flag text and logs stay English."), modLineStyle ?? GUI.skin.label);
            }

            GUILayout.EndScrollView();
        }

        // OS fonts covering each language, tried in order; null keeps the default font.
        private static string[] FontNamesFor(string code)
        {
            // Languages not listed, English included, return null and keep the skin's default
            // font.
            switch (code)
            {
                case "ar":
                    return new[] { "Arial", "Tahoma", "Times New Roman", "Segoe UI" };
                case "zh":
                    return new[] { "Microsoft YaHei UI", "Microsoft YaHei", "SimHei", "Noto Sans CJK SC", "PingFang SC" };
                case "ja":
                    return new[] { "Yu Gothic UI", "Meiryo UI", "Meiryo", "MS Gothic", "Noto Sans CJK JP", "Hiragino Sans" };
                case "ko":
                    return new[] { "Malgun Gothic", "Noto Sans CJK KR", "Apple SD Gothic Neo" };
                case "ru":
                case "tr":
                case "es":
                case "pt":
                case "fr":
                case "de":
                    return new[] { "Segoe UI", "Arial" };
                default:
                    return null;
            }
        }

        // One font per language, built once.
        internal static Font FontFor(string code)
        {
            // A cached null is returned too, so a language whose fonts aren't found is looked up
            // only once.
            if (LanguageFonts.TryGetValue(code, out Font cached))
            {
                return cached;
            }

            Font font = null;
            try
            {
                string[] names = FontNamesFor(code);
                if (names != null)
                {
                    // Unity uses the first listed name found on the system, at size 16; a failure
                    // leaves null.
                    font = Font.CreateDynamicFontFromOSFont(names, 16);
                }
            }
            catch
            {
                font = null;
            }

            LanguageFonts[code] = font;
            return font;
        }

        // Arabic letters take one of four shapes by where they sit in a word; these are Unicode's
        // presentation forms ({isolated, final, initial, medial}), 0 where a letter has no such form.
        private static Dictionary<char, char[]> BuildArabicForms()
        {
            var forms = new Dictionary<char, char[]>();
            // Each entry holds four forms in the order isolated, final, initial, medial; the join
            // checks below read slot 1 for final and slot 2 for initial.
            void add(char c, int isolated, int final, int initial, int medial)
            {
                forms[c] = new[] { (char)isolated, (char)final, (char)initial, (char)medial };
            }

            // A letter with 0 in its initial and medial slots never joins the letter after it.
            add('\u0621', 0xFE80, 0, 0, 0);
            add('\u0622', 0xFE81, 0xFE82, 0, 0);
            add('\u0623', 0xFE83, 0xFE84, 0, 0);
            add('\u0624', 0xFE85, 0xFE86, 0, 0);
            add('\u0625', 0xFE87, 0xFE88, 0, 0);
            add('\u0626', 0xFE89, 0xFE8A, 0xFE8B, 0xFE8C);
            add('\u0627', 0xFE8D, 0xFE8E, 0, 0);
            add('\u0628', 0xFE8F, 0xFE90, 0xFE91, 0xFE92);
            add('\u0629', 0xFE93, 0xFE94, 0, 0);
            add('\u062A', 0xFE95, 0xFE96, 0xFE97, 0xFE98);
            add('\u062B', 0xFE99, 0xFE9A, 0xFE9B, 0xFE9C);
            add('\u062C', 0xFE9D, 0xFE9E, 0xFE9F, 0xFEA0);
            add('\u062D', 0xFEA1, 0xFEA2, 0xFEA3, 0xFEA4);
            add('\u062E', 0xFEA5, 0xFEA6, 0xFEA7, 0xFEA8);
            add('\u062F', 0xFEA9, 0xFEAA, 0, 0);
            add('\u0630', 0xFEAB, 0xFEAC, 0, 0);
            add('\u0631', 0xFEAD, 0xFEAE, 0, 0);
            add('\u0632', 0xFEAF, 0xFEB0, 0, 0);
            add('\u0633', 0xFEB1, 0xFEB2, 0xFEB3, 0xFEB4);
            add('\u0634', 0xFEB5, 0xFEB6, 0xFEB7, 0xFEB8);
            add('\u0635', 0xFEB9, 0xFEBA, 0xFEBB, 0xFEBC);
            add('\u0636', 0xFEBD, 0xFEBE, 0xFEBF, 0xFEC0);
            add('\u0637', 0xFEC1, 0xFEC2, 0xFEC3, 0xFEC4);
            add('\u0638', 0xFEC5, 0xFEC6, 0xFEC7, 0xFEC8);
            add('\u0639', 0xFEC9, 0xFECA, 0xFECB, 0xFECC);
            add('\u063A', 0xFECD, 0xFECE, 0xFECF, 0xFED0);
            add('\u0641', 0xFED1, 0xFED2, 0xFED3, 0xFED4);
            add('\u0642', 0xFED5, 0xFED6, 0xFED7, 0xFED8);
            add('\u0643', 0xFED9, 0xFEDA, 0xFEDB, 0xFEDC);
            add('\u0644', 0xFEDD, 0xFEDE, 0xFEDF, 0xFEE0);
            add('\u0645', 0xFEE1, 0xFEE2, 0xFEE3, 0xFEE4);
            add('\u0646', 0xFEE5, 0xFEE6, 0xFEE7, 0xFEE8);
            add('\u0647', 0xFEE9, 0xFEEA, 0xFEEB, 0xFEEC);
            add('\u0648', 0xFEED, 0xFEEE, 0, 0);
            add('\u0649', 0xFEEF, 0xFEF0, 0, 0);
            add('\u064A', 0xFEF1, 0xFEF2, 0xFEF3, 0xFEF4);
            return forms;
        }

        /// <summary>
        /// Only letters in the form table count as Arabic letters.
        /// </summary>
        private static bool IsArabicLetter(char c) => ArabicForms.ContainsKey(c);

        // Tashkeel (vowel marks), U+064B to U+0652.
        private static bool IsArabicMark(char c) => c >= '\u064B' && c <= '\u0652';

        /// <summary>
        /// A letter joins the next one when it has an initial form.
        /// </summary>
        private static bool JoinsToNext(char c) => ArabicForms.TryGetValue(c, out char[] f) && f[2] != 0;

        /// <summary>
        /// A letter joins the previous one when it has a final form.
        /// </summary>
        private static bool JoinsToPrevious(char c) =>
            ArabicForms.TryGetValue(c, out char[] f) && f[1] != 0 && c != '\u0621'; // The hamza never joins.
    }
}
