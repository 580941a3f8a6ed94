/*
 * Adds optional detail to the lobby log and handles the menu's language, text size and fonts. The
 * log helpers all pass through LobbyNote, which drops everything when detail mode is off and can
 * throttle repeats per key. LobbyDetailTick, while in a room, writes a line whenever a remote
 * player's property signature changes; once its timer runs out it also flushes the lag counters
 * kept by LagStateChanged, the host spawn counts kept by CountHostSpawn, and a state line per
 * remote player built by FlagContext. Menu text goes through Tr, which validates the language,
 * loads its table lazily, falls back to English and shapes Arabic. OnGUI swaps in a language font
 * and scaled skin sizes, rescales cached styles against their recorded base sizes, draws the menu
 * and then restores the skin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using Photon.Pun;
using Photon.Realtime;
using ExitGames.Client.Photon;
using UnityEngine;

namespace BadScoutWatcher
{
    public partial class BadScoutWatcherPlugin : BaseUnityPlugin, IInRoomCallbacks
    {
        /// <summary>
        /// Binds the two logging switches; both default to on, and the item-events switch only adds
        /// to what detail mode writes.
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

        /// <summary>
        /// Before BindLogDetailConfig has run, the entry is null and detail mode counts as on, so
        /// early notes are still recorded.
        /// </summary>
        internal static bool DetailOn
        {
            get { return ConfigLogDetail == null || ConfigLogDetail.Value; }
        }

        // Lobby-log note with at most one copy per short interval per key.
        internal static void LobbyNote(string category, string message, string key = null, float seconds = 0f)
        {
            if (!DetailOn)
                return;
            // With a key, a repeat inside the window is dropped and does not refresh the
            // timestamp, so the window runs from the last note actually written. Example with
            // seconds 10: notes at 5.0 s and 16.0 s are written, and one at 12.0 s is dropped.
            // With seconds 0 every keyed note passes, because now - last is never negative.
            if (key != null)
            {
                float now = Time.realtimeSinceStartup;
                float last;
                if (LobbyNoteAt.TryGetValue(key, out last) && now - last < seconds)
                    return;
                LobbyNoteAt[key] = now;
            }
            LobbyLogger.Record(category, message);
        }

        /// <summary>
        /// Counts stay in HostSpawnCounts until LobbyDetailTick writes them as one summary and
        /// clears them. With detail mode off, nothing is counted.
        /// </summary>
        internal static void CountHostSpawn(string itemName)
        {
            if (!DetailOn)
                return;
            int count;
            HostSpawnCounts[itemName] = HostSpawnCounts.TryGetValue(itemName, out count) ? count + 1 : 1;
        }

        /// <summary>
        /// Reaches the character's afflictions by reflection through refs, then afflictions, then
        /// afflictionList. Returns "none" for an empty list and "?" when any link is missing or
        /// anything throws, so a caller can always append the result.
        /// </summary>
        internal static string EffectsText(int actorNum)
        {
            try
            {
                PlayerData data;
                object character;
                object refs;
                if (Players.TryGetValue(actorNum, out data) && data != null &&
                    data.PlayerComponent != null &&
                    TryGetCharacterData(data.PlayerComponent, out character, out refs) && character != null)
                {
                    object afflictions = Member(Member(character, "refs"), "afflictions");
                    IEnumerable list = Member(afflictions, "afflictionList") as IEnumerable;
                    if (list != null)
                    {
                        List<string> names = new List<string>();
                        foreach (object affliction in list)
                        {
                            if (affliction == null) continue;
                            // The parameterless GetAfflictionType is looked up on each entry's
                            // runtime type, public or not. When it is absent or returns null, the
                            // entry's type name is used instead.
                            MethodInfo getType = affliction.GetType().GetMethod(
                                "GetAfflictionType",
                                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                                null, Type.EmptyTypes, null);
                            object kind = getType != null ? getType.Invoke(affliction, null) : null;
                            names.Add(kind != null ? kind.ToString() : affliction.GetType().Name);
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

        // Where a player was and what they carried when a flag is raised (detail mode only).
        internal static string FlagContext(int actorNum)
        {
            if (!DetailOn)
                return string.Empty;
            try
            {
                PlayerData data;
                if (!Players.TryGetValue(actorNum, out data) || data == null)
                    return string.Empty;
                // Each part starts with " | " so the result can be appended directly after a flag
                // line. Example: " | at (1.0, 2.5, -3.2) | grounded | your ping 80 ms | items:
                // none seen | effects: none".
                StringBuilder text = new StringBuilder();
                if (data.PlayerComponent != null)
                {
                    Vector3 pos = data.PlayerComponent.transform.position;
                    text.Append(string.Format(" | at ({0:F1}, {1:F1}, {2:F1})", pos.x, pos.y, pos.z));
                    bool grounded;
                    if (TryGetPeakGrounded(data.PlayerComponent, out grounded))
                        text.Append(grounded ? " | grounded" : " | not grounded");
                }
                // Only a non-negative floor height is written.
                if (data.FloorHeightNow >= 0f)
                    text.Append(string.Format(" | floor {0:F1} m below", data.FloorHeightNow));
                // Airborne time is only shown once it exceeds half a second.
                if (data.AirborneTimer > 0.5f)
                    text.Append(string.Format(" | off ground {0:F1} s", data.AirborneTimer));
                int ping = 0;
                // If reading the ping throws, the line reports 0 ms.
                try { ping = PhotonNetwork.GetPing(); } catch { }
                text.Append(string.Format(" | your ping {0} ms", ping));
                // An empty loadout shows as "none seen" rather than leaving the field blank.
                string loadout = string.Join(", ", LoadoutNames(actorNum));
                text.Append(" | items: " + (loadout.Length == 0 ? "none seen" : loadout));
                text.Append(" | effects: " + EffectsText(actorNum));
                return text.ToString();
            }
            catch
            {
                // Any failure yields an empty string, so the caller's line is still written, just
                // without context.
                return string.Empty;
            }
        }

        // A skip is useful in the lobby log: it explains exactly why nothing was flagged.
        internal static void LogSkip(int actorNum, string detector, string reason)
        {
            if (!DetailOn)
                return;
            string name;
            PlayerData data;
            // Falls back to "actor N" when the player is not tracked or its entry is null.
            name = Players.TryGetValue(actorNum, out data) && data != null ? data.PlayerName : "actor " + actorNum;
            // The key joins actor, detector and reason, so the same skip repeats at most once per
            // 10 s, while a different reason for the same actor is written at once. The context is
            // built before LobbyNote checks the key, so a dropped note still costs that work.
            LobbyNote(
                "SKIP",
                string.Format("{0} (actor {1}) | {2} not flagged | {3}{4}", name, actorNum, detector, reason, FlagContext(actorNum)),
                "skip" + actorNum + detector + reason,
                10f);
        }

        /// <summary>
        /// Counts only transitions into lagging; repeated calls with the same state are ignored.
        /// Example: true, true, false, true gives 2 episodes. A cause beginning with "ping" also
        /// counts toward lagByPing.
        /// </summary>
        internal static void LagStateChanged(bool lagging, string cause)
        {
            if (lagging == lastLagState)
                return;
            lastLagState = lagging;
            if (!lagging)
                return;
            lagEpisodes++;
            if (cause.StartsWith("ping"))
                lagByPing++;
        }

        internal static void LobbyDetailTick()
        {
            if (!DetailOn || !PhotonNetwork.InRoom)
                return;
            try
            {
                // One line whenever another player's own properties change.
                foreach (Player player in PhotonNetwork.PlayerList)
                {
                    // The local player and players without properties are skipped.
                    if (player == null || player.IsLocal || player.CustomProperties == null)
                        continue;
                    List<string> parts = new List<string>();
                    // The signature lists key names only, plus the value of PlatformFamily; the
                    // two ID keys are left out entirely. A change of value under any other key
                    // therefore writes nothing. Example: {PlatformFamily: x, Ready: true} gives
                    // "PlatformFamily=x, Ready".
                    foreach (DictionaryEntry entry in player.CustomProperties)
                    {
                        string key = entry.Key != null ? entry.Key.ToString() : "?";
                        if (key == "UserID" || key == "ProductUserID")
                            continue;
                        string mark = key == "PlatformFamily" ? "=" + entry.Value : string.Empty;
                        parts.Add(key + mark);
                    }
                    // Sorting removes the hashtable's enumeration order from the signature, so an
                    // unchanged set of keys never looks like a change.
                    parts.Sort(StringComparer.OrdinalIgnoreCase);
                    string signature = string.Join(", ", parts.ToArray());
                    string previous;
                    // A player seen for the first time has no stored signature, so one line is
                    // always written for them.
                    if (LastPropertyKeys.TryGetValue(player.ActorNumber, out previous) && previous == signature)
                        continue;
                    LastPropertyKeys[player.ActorNumber] = signature;
                    string name;
                    PlayerData data;
                    name = Players.TryGetValue(player.ActorNumber, out data) && data != null ? data.PlayerName : "actor " + player.ActorNumber;
                    LobbyNote("PROPS", string.Format("{0} (actor {1}) | player properties: {2}", name, player.ActorNumber, signature));
                }

                // Periodically: the lag summary, host activity and a snapshot of every player.
                if (Time.realtimeSinceStartup < nextSnapshotAt)
                    return;
                // The next run is scheduled before anything is written, so an exception later in
                // this pass is swallowed and the next pass still waits a full interval.
                nextSnapshotAt = Time.realtimeSinceStartup + AfterEndGraceSeconds;
                // The lag counters are only reset when they are reported, so episodes add up
                // across passes until one is logged.
                if (lagEpisodes > 0)
                {
                    int ping = 0;
                    try { ping = PhotonNetwork.GetPing(); } catch { }
                    LobbyNote("LAG", string.Format("{0} lag episode(s) in the last minute ({1} from high ping, the rest game hitches over 0.25 s), ping {2} ms | movement flags are held back during each one", lagEpisodes, lagByPing, ping));
                    lagEpisodes = 0;
                    lagByPing = 0;
                }
                // Spawns are counted per item name and listed in sorted order. Example: {Rope: 2,
                // Apple: 1} gives "3 item(s) ... Apple x1, Rope x2".
                if (HostSpawnCounts.Count > 0)
                {
                    int total = 0;
                    List<string> parts = new List<string>();
                    foreach (KeyValuePair<string, int> pair in HostSpawnCounts)
                    {
                        total += pair.Value;
                        parts.Add(pair.Key + " x" + pair.Value);
                    }
                    parts.Sort(StringComparer.OrdinalIgnoreCase);
                    LobbyNote("ITEM", string.Format("the host spawned {0} item(s) in the last minute (not listed one by one): {1}", total, string.Join(", ", parts.ToArray())));
                    HostSpawnCounts.Clear();
                }
                // -1 never matches a tracked actor, so with no local player every tracked player
                // gets a state line.
                int localActor = PhotonNetwork.LocalPlayer != null ? PhotonNetwork.LocalPlayer.ActorNumber : -1;
                foreach (KeyValuePair<int, PlayerData> pair in Players)
                {
                    PlayerData data = pair.Value;
                    if (data == null || pair.Key == localActor || data.PlayerComponent == null)
                        continue;
                    // No throttle key is passed; the snapshot interval alone limits how often
                    // these lines appear.
                    LobbyNote("STATE", string.Format("{0} (actor {1}) | threat {2}%{3}", data.PlayerName, pair.Key, data.ThreatScore, FlagContext(pair.Key)));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Binds language, menu size and text size. The ranges declared here are applied again by
        /// the MenuSize and TextScale getters.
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
                1.0f,
                new ConfigDescription(
                    "Size of the menu windows. 1 is the default.",
                    new AcceptableValueRange<float>(0.8f, 1.6f)));
            ConfigTextScale = Config.Bind(
                "Customize",
                "TextScale",
                1.0f,
                new ConfigDescription(
                    "Menu text size. 1 is the default; the menu windows grow with it.",
                    new AcceptableValueRange<float>(1.0f, 2.0f)));
        }

        /// <summary>
        /// Caches the validated code in languageCode, so the table lookup only runs when the config
        /// value differs from it. An unknown value such as "xx" resolves to "en". Because "xx"
        /// never equals the cached code, it is checked again on every read.
        /// </summary>
        internal static string CurrentLanguage
        {
            get
            {
                string value = ConfigLanguage != null ? ConfigLanguage.Value : "en";
                if (value != languageCode)
                {
                    languageCode = Array.IndexOf(LanguageCodes, value) >= 0 ? value : "en";
                }
                return languageCode;
            }
        }

        /// <summary>
        /// Unknown codes, and calls made before the config is bound, leave the setting unchanged.
        /// </summary>
        internal static void SetLanguage(string code)
        {
            if (ConfigLanguage != null && Array.IndexOf(LanguageCodes, code) >= 0)
                ConfigLanguage.Value = code;
        }

        /// <summary>
        /// English returns the input untouched. For any other language, its table is loaded once
        /// into Translations and kept there; loadedLanguage only avoids repeating the ContainsKey
        /// check. A string with no entry in the table comes back in English.
        /// </summary>
        private static string Translate(string english)
        {
            string language = CurrentLanguage;
            if (language == "en")
                return english;
            if (loadedLanguage != language)
            {
                loadedLanguage = language;
                if (!Translations.ContainsKey(language))
                    Translations[language] = LoadLanguageTable(language);
            }
            Dictionary<string, string> table;
            string translated;
            return Translations.TryGetValue(language, out table) && table.TryGetValue(english, out translated)
                ? translated
                : english;
        }

        /// <summary>
        /// Arabic text is shaped after translation. TrPlain returns the same translation without
        /// shaping.
        /// </summary>
        internal static string Tr(string english)
        {
            string text = Translate(english);
            return CurrentLanguage == "ar" ? ShapeArabic(text) : text;
        }

        internal static string TrPlain(string english)
        {
            return Translate(english);
        }

        /// <summary>
        /// If the English format string is itself malformed, the second Format call throws to the
        /// caller.
        /// </summary>
        internal static string Tr(string english, params object[] args)
        {
            string text;
            try
            {
                text = string.Format(Translate(english), args);
            }
            catch (FormatException)
            {
                // A translated string with its placeholders lost or broken must not cost
                // the English line as well.
                text = string.Format(english, args);
            }
            return CurrentLanguage == "ar" ? ShapeArabic(text) : text;
        }

        /// <summary>
        /// Returns 1 while the entry is unbound. Otherwise the value is clamped to the same range
        /// as the config declares.
        /// </summary>
        internal static float MenuSize
        {
            get { return ConfigMenuSize != null ? Mathf.Clamp(ConfigMenuSize.Value, 0.8f, 1.6f) : 1f; }
        }

        internal static float TextScale
        {
            get { return ConfigTextScale != null ? Mathf.Clamp(ConfigTextScale.Value, 1f, 2f) : 1f; }
        }

        internal static float EffectiveScale
        {
            get { return TextScale; }
        }

        /// <summary>
        /// The small margin above 1 keeps float noise at 100% from being treated as enlarged text.
        /// </summary>
        private static bool TextScaled
        {
            get { return EffectiveScale > 1.001f; }
        }

        // Logical (100%) pixels to screen pixels, rounded to whole numbers.
        internal static float Sz(float pixels)
        {
            return Mathf.Round(pixels * EffectiveScale);
        }

        private static float FontScale(string code)
        {
            return TextScale;
        }

        /// <summary>
        /// Scales the skin's base font size and never returns less than 1. Example: 14 at 1.5 gives
        /// 21.
        /// </summary>
        private static int DefaultMenuSize(float scale)
        {
            return Mathf.Max(1, Mathf.RoundToInt(menuBaseSize * scale));
        }

        private void OnGUI()
        {
            Font font = CurrentLanguage == "en" ? null : FontFor(CurrentLanguage);
            float scale = EffectiveScale;

            // Resize the menu windows when the menu size setting changes, keeping their
            // top-left corner.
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

            int savedLabelSize = 0;
            int savedButtonSize = 0;
            int savedToggleSize = 0;
            int savedFieldSize = 0;
            int savedBoxSize = 0;
            bool savedSkinFont = false;
            bool skinScaled = false;
            // Everything changed on the shared skin here is recorded first and restored in the
            // finally block, so the skin is returned as it was even if DrawAllGUI throws.
            if (GUI.skin != null)
            {
                if (font != null)
                {
                    skinFontBackup = GUI.skin.font;
                    GUI.skin.font = font;
                    savedSkinFont = true;
                }
                Font skinFont = GUI.skin.font;
                // The base size comes from the skin font after any language font has been swapped
                // in. It falls back to 14 when the font reports no size.
                menuBaseSize = skinFont != null && skinFont.fontSize > 0 ? skinFont.fontSize : 14;
                // At 100% the skin's own sizes are left alone, and the restore step skips them as
                // well.
                if (TextScaled)
                {
                    int size = DefaultMenuSize(scale);
                    savedLabelSize = GUI.skin.label.fontSize;
                    savedButtonSize = GUI.skin.button.fontSize;
                    savedToggleSize = GUI.skin.toggle.fontSize;
                    savedFieldSize = GUI.skin.textField.fontSize;
                    savedBoxSize = GUI.skin.box.fontSize;
                    GUI.skin.label.fontSize = size;
                    GUI.skin.button.fontSize = size;
                    GUI.skin.toggle.fontSize = size;
                    GUI.skin.textField.fontSize = size;
                    GUI.skin.box.fontSize = size;
                    skinScaled = true;
                }
            }
            // Styles are rescaled each frame before drawing, so a text size change shows on the
            // very next frame.
            ScaleMenuStyles();
            try
            {
                DrawAllGUI();
            }
            finally
            {
                if (GUI.skin != null)
                {
                    if (savedSkinFont)
                    {
                        GUI.skin.font = skinFontBackup;
                    }
                    if (skinScaled)
                    {
                        GUI.skin.label.fontSize = savedLabelSize;
                        GUI.skin.button.fontSize = savedButtonSize;
                        GUI.skin.toggle.fontSize = savedToggleSize;
                        GUI.skin.textField.fontSize = savedFieldSize;
                        GUI.skin.box.fontSize = savedBoxSize;
                    }
                }
            }
        }

        // Lazily built label and text field styles; they are scaled like the rest.
        internal static GUIStyle MenuLabel
        {
            // The first read copies the current GUI.skin, so it must happen while GUI drawing is
            // under way.
            get { return menuLabelStyle ?? (menuLabelStyle = new GUIStyle(GUI.skin.label)); }
        }

        internal static GUIStyle MenuField
        {
            get { return menuFieldStyle ?? (menuFieldStyle = new GUIStyle(GUI.skin.textField)); }
        }

        /// <summary>
        /// Returns the size recorded when the style was first scaled, or its present size if it was
        /// never recorded.
        /// </summary>
        private static int BaseSizeOf(GUIStyle style)
        {
            int size;
            return styleBaseSizes.TryGetValue(style, out size) ? size : style.fontSize;
        }

        // Scales one style to the current level. At 100% each style gets back exactly
        // what it was built with, so the default look is untouched.
        private static void ScaleStyle(GUIStyle style, float scale)
        {
            if (style == null)
                return;
            bool enlarged = scale > 1.001f;
            if (!styleBaseSizes.ContainsKey(style))
            {
                int size = style.fontSize;
                // A style already at the scaled default size follows the default size,
                // so the factor is applied once no matter how often this runs.
                styleBaseSizes[style] = enlarged && size == DefaultMenuSize(scale) ? 0 : size;
            }
            // Heights, font styles and clipping are each recorded on first sight, so every later
            // frame scales from those recorded values rather than from a previous frame's result.
            if (!styleBaseHeights.ContainsKey(style))
                styleBaseHeights[style] = style.fixedHeight;
            int baseSize = styleBaseSizes[style];
            // A recorded base above 0 is scaled directly; example: 12 at 1.5 gives 18. A base of 0
            // follows the skin default: 0 at 100%, or DefaultMenuSize when enlarged.
            if (baseSize > 0)
                style.fontSize = Mathf.Max(1, Mathf.RoundToInt(baseSize * scale));
            else
                style.fontSize = enlarged ? DefaultMenuSize(scale) : 0;
            float baseHeight = styleBaseHeights[style];
            // A fixed height of 0 means the style sizes itself, so it is left unscaled.
            if (baseHeight > 0f)
                style.fixedHeight = Mathf.Round(baseHeight * scale);
            // Outside English, regular-weight styles are drawn bold.
            if (!styleBaseFontStyles.ContainsKey(style))
                styleBaseFontStyles[style] = style.fontStyle;
            FontStyle baseFont = styleBaseFontStyles[style];
            style.fontStyle = CurrentLanguage != "en" && baseFont == FontStyle.Normal
                ? FontStyle.Bold
                : baseFont;
            // Outside English, text may overflow its style instead of being clipped.
            if (!styleBaseClipping.ContainsKey(style))
                styleBaseClipping[style] = style.clipping;
            // Returning to English restores the clipping recorded on first sight.
            style.clipping = CurrentLanguage != "en" ? TextClipping.Overflow : styleBaseClipping[style];
        }

        /// <summary>
        /// Null styles pass through ScaleStyle untouched, so styles not yet built are simply
        /// skipped. Word wrap is forced on the flat button style each frame before it is scaled.
        /// </summary>
        private static void ScaleMenuStyles()
        {
            float scale = EffectiveScale;
            ScaleStyle(menuLabelStyle, scale);
            ScaleStyle(menuFieldStyle, scale);
            if (flatButtonStyle != null)
                flatButtonStyle.wordWrap = true;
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
            foreach (GUIStyle languageStyle in languageStyles.Values)
                ScaleStyle(languageStyle, scale);
        }

        private static GUIStyle LanguageButtonStyle(string code, bool active)
        {
            // The page's buttons show each language in its own face, so the face is
            // applied after the shared (scaled) chip style has been resolved.
            GUIStyle baseStyle = active ? chipActiveStyle : chipStyle;
            if (baseStyle == null)
                baseStyle = GUI.skin.button;
            // The cache key combines the code and the active state. Example: "ja+" for the
            // selected Japanese button, "ja-" otherwise.
            string key = code + (active ? "+" : "-");
            // A different chip style object, such as one made by a style rebuild, clears every
            // cached language style so they are copied again from the new base.
            if (!ReferenceEquals(languageBase, baseStyle))
            {
                languageStyles.Clear();
                languageBase = baseStyle;
            }
            GUIStyle style;
            if (!languageStyles.TryGetValue(key, out style))
            {
                style = new GUIStyle(baseStyle);
                // The copy takes its base size from the source style's recorded base, not from its
                // already scaled size, so the scale factor is applied only once.
                styleBaseSizes[style] = BaseSizeOf(baseStyle);
                Font face = code == "en" ? null : FontFor(code);
                if (face != null)
                    style.font = face;
                languageStyles[key] = style;
            }
            return style;
        }

        // The language button sits on the panel's title row, right of the plugin name.
        private float DrawLanguageButton(Rect titleRow)
        {
            // The pill styles are rebuilt whenever chipStyle is a different object from the one
            // they were copied from. Their recorded base sizes are taken from the chips, so they
            // scale the same way the chips do.
            if (chipStyle != null && chipActiveStyle != null &&
                (languagePillStyle == null || !ReferenceEquals(languageChipSource, chipStyle)))
            {
                languageChipSource = chipStyle;
                languagePillStyle = new GUIStyle(chipStyle)
                {
                    fixedHeight = SafeLandingMinFallHeightMeters,
                    wordWrap = false,
                    clipping = TextClipping.Overflow,
                    padding = new RectOffset(14, 14, 0, 0)
                };
                languagePillOpenStyle = new GUIStyle(chipActiveStyle)
                {
                    fixedHeight = SafeLandingMinFallHeightMeters,
                    wordWrap = false,
                    clipping = TextClipping.Overflow,
                    padding = new RectOffset(14, 14, 0, 0)
                };
                styleBaseSizes[languagePillStyle] = BaseSizeOf(chipStyle);
                styleBaseSizes[languagePillOpenStyle] = BaseSizeOf(chipActiveStyle);
            }
            // Before the chip styles exist, both pill states draw with the skin's button.
            if (languagePillStyle == null)
            {
                languagePillStyle = GUI.skin.button;
                languagePillOpenStyle = GUI.skin.button;
            }
            GUIStyle titleStyle = menuTitleStyle ?? GUI.skin.label;
            float nameWidth = titleStyle.CalcSize(new GUIContent(PluginName)).x;
            string world = Tr("Language");
            GUIStyle face = languagePageOpen ? languagePillOpenStyle : languagePillStyle;
            // The button is at least 80 wide and otherwise fits the translated label plus 4. It
            // sits after the measured plugin name and a gap, centred vertically in the title row.
            float buttonWidth = Mathf.Max(80f, face.CalcSize(new GUIContent(world)).x + 4f);
            float height = Sz(SafeLandingMinFallHeightMeters);
            Rect button = new Rect(titleRow.x + nameWidth + OverlayBannerGap,
                titleRow.y + 2f + (titleRow.height - height) * 0.5f, buttonWidth, height);
            if (GUI.Button(button, world, face))
            {
                // Each click flips the page and returns its scroll to the top.
                languagePageOpen = !languagePageOpen;
                languagePageScroll = Vector2.zero;
            }
            // Returns the button's right edge.
            return button.xMax;
        }

        private void DrawLanguagePage()
        {
            if (!languagePageOpen)
                return;
            // Opens beside the panel it belongs to; resized with the rest of the menu.
            if (!languagePagePlaced)
            {
                languagePagePlaced = true;
                languagePageRect.x = windowRect.xMax + 8f;
                languagePageRect.y = windowRect.y + 10f;
            }
            // Each frame shrinks the page to fit the screen, then clamps its corner so the whole
            // page stays visible.
            languagePageRect.width = Mathf.Min(languagePageRect.width, Mathf.Max(200f, Screen.width - OverlayDefaultX));
            languagePageRect.height = Mathf.Min(languagePageRect.height, Mathf.Max(160f, Screen.height - OverlayDefaultX));
            languagePageRect.x = Mathf.Clamp(languagePageRect.x, 0f, Mathf.Max(0f, Screen.width - languagePageRect.width));
            languagePageRect.y = Mathf.Clamp(languagePageRect.y, 0f, Mathf.Max(0f, Screen.height - languagePageRect.height));
            // Window id 8892 is fixed, and the page is brought to the front each frame so it stays
            // above the main panel.
            languagePageRect = GUI.Window(8892, languagePageRect, DrawLanguagePageContent, GUIContent.none, windowStyle ?? GUI.skin.window);
            GUI.BringWindowToFront(8892);
        }

        private void DrawLanguagePageContent(int windowId)
        {
            Color previous = GUI.color;
            GUI.color = MenuAccent;
            // Draws a thin accent stripe along the top edge, inset 8 on each side.
            GUI.DrawTexture(new Rect(8f, 0f, Mathf.Max(1f, languagePageRect.width - 16f), 3f), Texture2D.whiteTexture);
            GUI.color = previous;
            if (languageTitleStyle == null)
            {
                languageTitleStyle = new GUIStyle(GUI.skin.label) { fontSize = 16, fontStyle = FontStyle.Bold };
                languageTitleStyle.normal.textColor = Color.white;
            }
            GUILayout.BeginHorizontal();
            GUILayout.Label(Tr("Language"), languageTitleStyle);
            GUILayout.FlexibleSpace();
            if (GUILayout.Button("X", flatButtonStyle ?? GUI.skin.button, GUILayout.Width(Sz(26f)), GUILayout.MinHeight(Sz(SafeLandingMinFallHeightMeters))))
                languagePageOpen = false;
            GUILayout.EndHorizontal();
            GUILayout.Space(2f);
            GUILayout.Label(Tr("Text size: {0}%", Mathf.RoundToInt(TextScale * 100f)), MenuLabel);
            GUILayout.BeginHorizontal();
            float currentTextScale = TextScale;
            float chosenTextScale = GUILayout.HorizontalSlider(currentTextScale, 1f, 2f, GUILayout.ExpandWidth(true));
            // Small slider jitter is ignored so the config is not rewritten on every frame. A real
            // move stores a rounded value.
            if (ConfigTextScale != null && Mathf.Abs(chosenTextScale - ConfigTextScale.Value) > 0.004f)
                ConfigTextScale.Value = Mathf.Round(chosenTextScale * OverlayDefaultX) / OverlayDefaultX;
            if (GUILayout.Button(Tr("Reset"), flatButtonStyle ?? GUI.skin.button, GUILayout.Width(Sz(56f)), GUILayout.MinHeight(Sz(SafeLandingMinFallHeightMeters))) && ConfigTextScale != null)
                ConfigTextScale.Value = 1f;
            GUILayout.EndHorizontal();
            GUILayout.Space(4f);
            string current = CurrentLanguage;
            languagePageScroll = GUILayout.BeginScrollView(languagePageScroll, GUILayout.ExpandHeight(true));
            for (int i = 0; i < LanguageCodes.Length; i++)
            {
                string code = LanguageCodes[i];
                string label = code == "ar" ? ShapeArabic(LanguageNames[i]) : LanguageNames[i];
                if (GUILayout.Button(label, LanguageButtonStyle(code, code == current), GUILayout.MinHeight(Sz(26f))))
                {
                    // Clicking the language already selected does nothing.
                    if (code != current)
                    {
                        SetLanguage(code);
                        // The next OnGUI rebuilds every cached style with the new text and face.
                        languageStyles.Clear();
                        RebuildUIStyles();
                    }
                }
            }
            if (current != "en")
            {
                GUILayout.Space(4f);
                GUILayout.Label(Tr("Translations are machine-written; flag text and logs stay English."), modLineStyle ?? GUI.skin.label);
            }
            GUILayout.EndScrollView();
            // Only the top header strip drags the window, so clicks on the buttons and slider are
            // not taken as drags.
            GUI.DragWindow(new Rect(0f, 0f, 10000f, OverlayHeaderHeight));
        }

        /// <summary>
        /// Lists the OS font names to try for a language, in order of preference. English and
        /// unknown codes get null, so the skin's font is kept.
        /// </summary>
        private static string[] FontNamesFor(string code)
        {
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

        /// <summary>
        /// Results are cached per code, including null, so a language whose fonts are missing or
        /// whose font creation threw is not looked up again.
        /// </summary>
        internal static Font FontFor(string code)
        {
            Font cached;
            if (LanguageFonts.TryGetValue(code, out cached))
                return cached;
            Font font = null;
            try
            {
                string[] names = FontNamesFor(code);
                if (names != null)
                    font = Font.CreateDynamicFontFromOSFont(names, 16);
            }
            catch
            {
                font = null;
            }
            LanguageFonts[code] = font;
            return font;
        }

        // ---------------------------------------------------------------
        // Arabic shaping: presentation forms of each letter by its position.
        // ---------------------------------------------------------------

        private static Dictionary<char, char[]> BuildArabicForms()
        {
            // Maps each base letter to its four positional forms. The joining checks below read
            // the initial slot and the final slot of each entry.
            Dictionary<char, char[]> forms = new Dictionary<char, char[]>();
            // isolated, final, initial, medial. 0 marks a form that does not exist.
            forms['ء'] = new[] { '\uFE80', '\0', '\0', '\0' };
            forms['آ'] = new[] { '\uFE81', '\uFE82', '\0', '\0' };
            forms['أ'] = new[] { '\uFE83', '\uFE84', '\0', '\0' };
            forms['ؤ'] = new[] { '\uFE85', '\uFE86', '\0', '\0' };
            forms['إ'] = new[] { '\uFE87', '\uFE88', '\0', '\0' };
            forms['ئ'] = new[] { '\uFE89', '\uFE8A', '\uFE8B', '\uFE8C' };
            forms['ا'] = new[] { '\uFE8D', '\uFE8E', '\0', '\0' };
            forms['ب'] = new[] { '\uFE8F', '\uFE90', '\uFE91', '\uFE92' };
            forms['ة'] = new[] { '\uFE93', '\uFE94', '\0', '\0' };
            forms['ت'] = new[] { '\uFE95', '\uFE96', '\uFE97', '\uFE98' };
            forms['ث'] = new[] { '\uFE99', '\uFE9A', '\uFE9B', '\uFE9C' };
            forms['ج'] = new[] { '\uFE9D', '\uFE9E', '\uFE9F', '\uFEA0' };
            forms['ح'] = new[] { '\uFEA1', '\uFEA2', '\uFEA3', '\uFEA4' };
            forms['خ'] = new[] { '\uFEA5', '\uFEA6', '\uFEA7', '\uFEA8' };
            forms['د'] = new[] { '\uFEA9', '\uFEAA', '\0', '\0' };
            forms['ذ'] = new[] { '\uFEAB', '\uFEAC', '\0', '\0' };
            forms['ر'] = new[] { '\uFEAD', '\uFEAE', '\0', '\0' };
            forms['ز'] = new[] { '\uFEAF', '\uFEB0', '\0', '\0' };
            forms['س'] = new[] { '\uFEB1', '\uFEB2', '\uFEB3', '\uFEB4' };
            forms['ش'] = new[] { '\uFEB5', '\uFEB6', '\uFEB7', '\uFEB8' };
            forms['ص'] = new[] { '\uFEB9', '\uFEBA', '\uFEBB', '\uFEBC' };
            forms['ض'] = new[] { '\uFEBD', '\uFEBE', '\uFEBF', '\uFEC0' };
            forms['ط'] = new[] { '\uFEC1', '\uFEC2', '\uFEC3', '\uFEC4' };
            forms['ظ'] = new[] { '\uFEC5', '\uFEC6', '\uFEC7', '\uFEC8' };
            forms['ع'] = new[] { '\uFEC9', '\uFECA', '\uFECB', '\uFECC' };
            forms['غ'] = new[] { '\uFECD', '\uFECE', '\uFECF', '\uFED0' };
            forms['ف'] = new[] { '\uFED1', '\uFED2', '\uFED3', '\uFED4' };
            forms['ق'] = new[] { '\uFED5', '\uFED6', '\uFED7', '\uFED8' };
            forms['ك'] = new[] { '\uFED9', '\uFEDA', '\uFEDB', '\uFEDC' };
            forms['ل'] = new[] { '\uFEDD', '\uFEDE', '\uFEDF', '\uFEE0' };
            forms['م'] = new[] { '\uFEE1', '\uFEE2', '\uFEE3', '\uFEE4' };
            forms['ن'] = new[] { '\uFEE5', '\uFEE6', '\uFEE7', '\uFEE8' };
            forms['ه'] = new[] { '\uFEE9', '\uFEEA', '\uFEEB', '\uFEEC' };
            forms['و'] = new[] { '\uFEED', '\uFEEE', '\0', '\0' };
            forms['ى'] = new[] { '\uFEEF', '\uFEF0', '\0', '\0' };
            forms['ي'] = new[] { '\uFEF1', '\uFEF2', '\uFEF3', '\uFEF4' };
            return forms;
        }

        /// <summary>
        /// Only letters with an entry in the form table count as letters.
        /// </summary>
        private static bool IsArabicLetter(char c)
        {
            return ArabicForms.ContainsKey(c);
        }

        /// <summary>
        /// Treats the contiguous range U+064B to U+0652 as marks.
        /// </summary>
        private static bool IsArabicMark(char c)
        {
            return c >= '\u064B' && c <= '\u0652';
        }

        /// <summary>
        /// A letter joins to the next one only if it has an initial form. Example: ب has one and
        /// returns true; د has none and returns false.
        /// </summary>
        private static bool JoinsToNext(char c)
        {
            char[] entry;
            return ArabicForms.TryGetValue(c, out entry) && entry[2] != '\0';
        }

        /// <summary>
        /// A letter joins to the previous one when it has a final form, and hamza is excluded by
        /// name. Example: ا returns true; ء returns false.
        /// </summary>
        private static bool JoinsToPrevious(char c)
        {
            char[] entry;
            return ArabicForms.TryGetValue(c, out entry) && entry[1] != '\0' && c != 'ء';
        }
    }
}
