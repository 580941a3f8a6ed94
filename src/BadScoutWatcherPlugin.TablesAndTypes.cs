/*
 * Holds the plugin's shared static state and a few small helpers. Per-player tracking uses
 * dictionaries keyed by int, and per-item tracking uses dictionaries keyed by Guid. Fixed lookup
 * tables cover the built-in checks, cheat-mod identifiers, vanilla property keys, colour targets,
 * settings search terms and languages. UI selections and caches use sentinel starting values such
 * as -1 or far-past times. Static initialisers run in textual order, so fields built from method
 * calls or lambdas depend on that order. The nested classes are plain data holders for collision
 * pairs, blacklist rows, item origins, mod signals and offenses.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using BepInEx;
using BepInEx.Configuration;
using Photon.Realtime;
using UnityEngine;

namespace BadScoutWatcher
{
    public partial class BadScoutWatcherPlugin : BaseUnityPlugin, IInRoomCallbacks
    {
        /// <summary>
        /// Keyed by detector name. The field is readonly, so the same dictionary instance lives for
        /// the whole process and is filled in place rather than replaced.
        /// </summary>
        public static readonly Dictionary<string, ConfigEntry<bool>> ConfigDetectors = new Dictionary<string, ConfigEntry<bool>>();
        public static readonly Dictionary<string, ConfigEntry<float>> ConfigDetectorWeights = new Dictionary<string, ConfigEntry<float>>();

        /// <summary>
        /// Fixed table of five built-in checks, with default points from 30 for item floods down to
        /// 5 for landings. The numbers quoted in the Description texts (10 seconds, 50 m) are plain
        /// wording and are not read by any code here.
        /// </summary>
        public static readonly OriginalCheck[] OriginalChecks =
        {
            new OriginalCheck { Key = "ItemFlood", Name = "Item Flood", Description = "One player dumping a pile of items.", DefaultPoints = 30 },
            new OriginalCheck { Key = "Airborne", Name = "Airborne", Description = "Stayed in the air for 10 seconds without landing.", DefaultPoints = 15 },
            new OriginalCheck { Key = "Velocity", Name = "Velocity", Description = "Unusually high network speed.", DefaultPoints = 10 },
            new OriginalCheck { Key = "Teleport", Name = "Teleport (original)", Description = "Moved over 50 m between two checks.", DefaultPoints = 10 },
            new OriginalCheck { Key = "Landing", Name = "Landing / Fall", Description = "Landed a long fall without injury.", DefaultPoints = 5 },
        };

        /// <summary>
        /// Enabled switch for each original check, keyed by a string; the parallel dictionary below
        /// holds the point values under the same kind of key.
        /// </summary>
        public static readonly Dictionary<string, ConfigEntry<bool>> ConfigOriginalEnabled = new Dictionary<string, ConfigEntry<bool>>();
        public static readonly Dictionary<string, ConfigEntry<int>> ConfigOriginalPoints = new Dictionary<string, ConfigEntry<int>>();
        /// <summary>
        /// Keyed by int. Each state keeps a list of local/remote collider pairs plus a set of long
        /// keys; the set rejects a repeated key, but the list does not.
        /// </summary>
        private static readonly Dictionary<int, AntiFlingCollisionState> AntiFlingCollisionStates = new Dictionary<int, AntiFlingCollisionState>();

        // Blacklists
        internal static readonly List<BlockedPlayer> BlockedPlayers = new List<BlockedPlayer>();
        /// <summary>
        /// A List, so nothing in this declaration stops the same mod name from being stored twice.
        /// </summary>
        internal static readonly List<string> BlockedMods = new List<string>();
        private static readonly List<RecentPlayer> RecentPlayers = new List<RecentPlayer>();
        /// <summary>
        /// Being a HashSet, it holds each int at most once, however often it is added.
        /// </summary>
        private static readonly HashSet<int> blacklistWarned = new HashSet<int>();
        /// <summary>
        /// Maps an int to a float time value, one entry per int key.
        /// </summary>
        private static readonly Dictionary<int, float> blacklistKickedAt = new Dictionary<int, float>();
        /// <summary>
        /// Text buffers for the two blacklist input boxes. They start empty, not null, so string
        /// operations on them need no null check.
        /// </summary>
        private static string blacklistModInput = string.Empty;
        private static string blacklistPlayerInput = string.Empty;

        /// <summary>
        /// Starts at -1000, which reads as long past against a Unity game time that begins at zero.
        /// </summary>
        private static float lastCinematicAt = -1000f;
        /// <summary>
        /// The float is stored as the pair's Key and the string array as its Value, one pair per
        /// int key.
        /// </summary>
        private static readonly Dictionary<int, KeyValuePair<float, string[]>> LoadoutCache = new Dictionary<int, KeyValuePair<float, string[]>>();
        private static readonly Dictionary<int, float> LoadoutLoggedAt = new Dictionary<int, float>();

        // Hover detection
        private static readonly Dictionary<int, float> HoverEffectUntil = new Dictionary<int, float>();
        private static readonly Dictionary<int, float> HoverSampledAt = new Dictionary<int, float>();
        /// <summary>
        /// The two built-in words; configured words are kept separately in hoverWords, which starts
        /// as an empty array.
        /// </summary>
        private static readonly string[] BuiltInHoverWords = { "glider", "parasol" };
        private static readonly Dictionary<int, float> GliderSeenAt = new Dictionary<int, float>();
        private static string[] hoverWords = new string[0];
        /// <summary>
        /// Starts as a single control character rather than empty, so it never equals an empty
        /// source string.
        /// </summary>
        private static string hoverWordsSource = "\u0001";

        // Identity
        private static readonly Dictionary<int, string> FirstNames = new Dictionary<int, string>();
        private static readonly Dictionary<int, string> LastNames = new Dictionary<int, string>();
        private static readonly HashSet<string> IdentityReported = new HashSet<string>();
        private static string identityRoom = string.Empty;

        // Item origins
        private static readonly Dictionary<Guid, ItemOriginRecord> ItemOrigins = new Dictionary<Guid, ItemOriginRecord>();
        private static readonly Dictionary<Guid, float> RecentInventoryGuids = new Dictionary<Guid, float>();
        private static readonly Dictionary<Guid, float> BackpackContentIgnoreUntil = new Dictionary<Guid, float>();
        /// <summary>
        /// Same record type as ItemOrigins, but keyed by int instead of Guid.
        /// </summary>
        private static readonly Dictionary<int, ItemOriginRecord> RecentItemInstanceCreators = new Dictionary<int, ItemOriginRecord>();
        private static readonly Dictionary<Guid, string> ItemNames = new Dictionary<Guid, string>();

        /// <summary>
        /// Uses an ordinal case-insensitive comparer, so "ghostball" matches "GhostBall".
        /// </summary>
        private static readonly HashSet<string> HostOnlyPrefabNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "GhostBall", "PetrifiedScout", "Peak_Eruption", "Peak_Waterfall", "Peak_TornadoSpawner", "Peak_FrameBeacon"
        };

        /// <summary>
        /// Starts at -999 so it reads as far in the past at startup.
        /// </summary>
        private static float lastLagAt = -999f;
        private static readonly Dictionary<int, float> FloodDeletedItemIds = new Dictionary<int, float>();

        // Mod detection
        private static readonly HashSet<string> VanillaRpcNames = new HashSet<string>();
        private static readonly Dictionary<string, string> KnownRpcMods = new Dictionary<string, string>();
        private static readonly Dictionary<string, string> KnownPropertyMods = new Dictionary<string, string>();
        /// <summary>
        /// Case-insensitive lookups, unlike the other two Known* dictionaries, which use the
        /// default case-sensitive comparer.
        /// </summary>
        private static readonly Dictionary<string, string> KnownGuidMods = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Maps a plugin identifier string to a display name. Lookups ignore case, so an identifier
        /// written in a different case still matches.
        /// </summary>
        private static readonly Dictionary<string, string> CheatModGuids = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "com.modder-a.cubex", "Cube X" },
            { "com.modder-b.peakmx", "PEAK-MX" },
            { "pichau.peak.adminmenu", "Peak Admin Menu" },
            { "com.github.modder-d.advancedconsole", "PeakConsole (admin console)" },
            { "com.github.thanks.transform", "Transform" },
            { "com.bananegame.enemycontrol", "EnemyControl" },
            { "dsh.peak.trainer", "Ne Ai PEAK trainer" },
            { "dsh.peak.kill", "Kill" },
            { "com.sponge.peakcheats", "SpongePEAKCheats" },
            { "com.kz.admin_menukz", "Admin_menukz" },
            { "com.modder-c.peakmodmenu.final", "Peak ModMenu (Modder C)" },
        };

        private static readonly Dictionary<string, string> ModRpcOwners = new Dictionary<string, string>();
        private static readonly List<string> LocalMods = new List<string>();
        private static readonly Dictionary<string, string> LocalModKeys = new Dictionary<string, string>();
        private static readonly Dictionary<int, ModSignals> ModSignalsByActor = new Dictionary<int, ModSignals>();
        /// <summary>
        /// Property keys counted as vanilla. A key outside this set is not covered by this list.
        /// </summary>
        private static readonly HashSet<string> VanillaPlayerProperties = new HashSet<string> { "UserID", "PlatformFamily", "ProductUserID", "BSW" };
        private static readonly Dictionary<int, SharedList> SharedByActor = new Dictionary<int, SharedList>();
        /// <summary>
        /// The last published value, starting empty rather than null.
        /// </summary>
        private static string lastPublished = string.Empty;
        private static readonly Dictionary<string, string> PropertyFamilies = new Dictionary<string, string>();

        /// <summary>
        /// Maps a marker key to a label. It uses the default comparer, so matching is
        /// case-sensitive, unlike CheatModGuids.
        /// </summary>
        private static readonly Dictionary<string, string> CheatModMarkers = new Dictionary<string, string>
        {
            { "CherryUser", "Cherry cheat user" },
            { "CherryOwner", "Cherry cheat owner" },
            { "AtlUser", "Atlas cheat user" },
            { "AtlOwner", "Atlas cheat owner" },
            { "pmx_ver", "PEAK-MX cheat user" },
            { "peak_admin_menu", "Peak Admin Menu user" },
            { "com.modder-a.cubex.nameColor.v1", "Cube X user" },
            { "AdvancedConsoleUser", "PeakConsole user (admin console)" },
        };

        internal static readonly Dictionary<int, string> CheatModUsers = new Dictionary<int, string>();
        private static readonly HashSet<string> CheatModReported = new HashSet<string>();
        /// <summary>
        /// The list is paired with a frame stamp. A stamp of -1 is below any Unity frame count, so
        /// it marks the cache as never filled.
        /// </summary>
        private static List<List<string>> knownGroupsCache = new List<List<string>>();
        private static int knownGroupsFrame = -1;
        /// <summary>
        /// -1 is not a Photon actor number, since those start at 1.
        /// </summary>
        private static int modPageActor = -1;
        private static float modPageWidth = 400f;
        /// <summary>
        /// Ordinal comparison, so row keys that differ only in case count as different rows.
        /// </summary>
        private static readonly HashSet<string> ExpandedModRows = new HashSet<string>(StringComparer.Ordinal);

        private static string latestWarning = string.Empty;
        /// <summary>
        /// A time value, starting at zero.
        /// </summary>
        private static float latestWarningUntil = 0f;

        /// <summary>
        /// A public, non-readonly field, so the whole dictionary can be replaced as well as
        /// modified.
        /// </summary>
        public static Dictionary<int, PlayerData> Players = new Dictionary<int, PlayerData>();
        public static bool ShowUI = true;
        /// <summary>
        /// Four ascending fractions that split 0 to 1 into five bands. A value of 0.5 lies above
        /// 0.45 and below 0.7, so it falls in the third band.
        /// </summary>
        private static readonly float[] ThreatBarThresholds = { 0.2f, 0.45f, 0.7f, 0.95f };

        // Colours and effects
        internal static readonly string[] ColorEffectNames = { "None", "Color cycle", "Rainbow wave" };
        /// <summary>
        /// Thirteen slots, one per PickerTargetNames entry, filled by index in BindColorEffect.
        /// </summary>
        private static readonly ColorEffectSlot[] EffectSlots = new ColorEffectSlot[13];
        /// <summary>
        /// Index order matters: PickerGroupFirst splits this list into groups by position.
        /// </summary>
        internal static readonly string[] PickerTargetNames =
        {
            "Menu background", "Menu Page background", "Menu top line", "Menu Lists", "Menu Buttons",
            "Banner background", "Banner title", "Banner detail", "Banner accent bar",
            "Overlay background", "Overlay names", "Overlay accent line", "Launcher button"
        };

        /// <summary>
        /// Text edit buffers held for each config entry, keyed by the entry object itself.
        /// </summary>
        private static readonly Dictionary<ConfigEntryBase, string[]> configBuffers = new Dictionary<ConfigEntryBase, string[]>();
        /// <summary>
        /// The tab list is passed as a lambda, so it is read when the state invokes it, not when
        /// this field is initialised.
        /// </summary>
        private static readonly SlidingTabsState configTabs = new SlidingTabsState(() => ConfigConfigTabsAsList);
        private static readonly string[] RoundnessNames = { "Main UI", "Banner", "Overlay", "Launcher button" };
        /// <summary>
        /// Parallel to RoundnessNames: the first three targets allow up to 20 and the launcher
        /// button up to 12.
        /// </summary>
        private static readonly int[] RoundnessMax = { 20, 20, 20, 12 };
        private static readonly ChoiceListState roundnessList = new ChoiceListState();
        /// <summary>
        /// Vertex positions in a 0 to 1 space. White at 0.067 and black at 0.933 sit mirrored about
        /// 0.5 vertically, with hue at the far right (1, 0.5).
        /// </summary>
        private static readonly Vector2 TriangleHue = new Vector2(1f, 0.5f);
        private static readonly Vector2 TriangleWhite = new Vector2(0.25f, 0.067f);
        private static readonly Vector2 TriangleBlack = new Vector2(0.25f, 0.933f);
        /// <summary>
        /// Starts at (-1, -1), outside any on-screen position.
        /// </summary>
        private static Vector2 launcherPosition = new Vector2(-1f, -1f);

        // Logs
        private static readonly string[] LogFileNames = { "BSWLogs.log", "UnityLogs.log", "BepInExLogs.log" };
        private static string[] logFolders = new string[0];
        private static string logText = "";
        /// <summary>
        /// Choices for how many days lobby logs are kept; the option list includes 0.
        /// </summary>
        private static readonly int[] KeepLogDayChoices = { 0, 1, 3, 7, 30 };
        private static string exportStatus = "";
        /// <summary>
        /// -1 means no log list entry is picked.
        /// </summary>
        private static int logListPicked = -1;

        private static readonly string[] OpacityNames = { "Banner background", "Banner text", "Overlay background", "Overlay text", "Menu background", "Page background" };
        private static readonly ChoiceListState opacityList = new ChoiceListState();
        private static readonly string[] PickerGroups = { "Menu", "Banner", "Overlay", "Launcher" };
        /// <summary>
        /// Group g covers the PickerTargetNames indices from PickerGroupFirst[g] up to
        /// PickerGroupFirst[g+1] minus 1. For example, Banner covers 5 to 8 (background, title,
        /// detail, accent bar) and Launcher covers 12 only. The trailing 13 equals the target
        /// count.
        /// </summary>
        private static readonly int[] PickerGroupFirst = { 0, 5, 9, 12, 13 };
        /// <summary>
        /// Five entries, matching the five values in PickerGroupFirst rather than the four group
        /// names.
        /// </summary>
        private static readonly int[] pickerGroupChoice = new int[5];
        private static readonly ChoiceListState[] pickerLists =
        {
            new ChoiceListState(), new ChoiceListState(), new ChoiceListState(), new ChoiceListState(), new ChoiceListState()
        };
        private static int pickerResetAllGroup = -1;

        private static readonly Dictionary<string, Texture2D> platformIcons = new Dictionary<string, Texture2D>();
        /// <summary>
        /// Keys whose icon failed, kept apart from the loaded icons in platformIcons.
        /// </summary>
        private static readonly HashSet<string> platformIconsFailed = new HashSet<string>();
        private static float overlayTextOpacity = 1f;
        private static List<string> pluginNamesCache = new List<string>();
        /// <summary>
        /// Frame stamp for pluginNamesCache; -1 marks it as never filled.
        /// </summary>
        private static int pluginNamesFrame = -1;

        // Settings search
        private static string searchText = "";
        private static string searchApplied = "";
        /// <summary>
        /// Starts at -10, well before the first frame.
        /// </summary>
        private static int searchFocusFrame = -10;
        private static int listsPage = -1;
        private static string searchPickTerm = "";
        private static string searchPickSection = "";
        private static string searchPickKey = "";
        private static string searchMarkShown = "";
        /// <summary>
        /// -1 means no scroll target is pending.
        /// </summary>
        private static float searchScrollTo = -1f;
        private static readonly List<Rect> textFieldRects = new List<Rect>();
        /// <summary>
        /// The list of rects is paired with a frame stamp, starting at -1.
        /// </summary>
        private static int textFieldRectsFrame = -1;

        /// <summary>
        /// One row per SettingsCategories entry, in the same order. Row 2 holds the terms for
        /// "Privacy and Rules" and row 6 those for "Logs", so adding a category means adding a row
        /// at the matching index.
        /// </summary>
        private static readonly string[][] SettingsSearchTerms =
        {
            new[] { "Open on Startup", "Show Warning Banner", "Show Player Overlay", "Show Launcher Button", "Colored Player Names", "Text size", "Reset overlay position", "Reset launcher position" },
            new[] { "Menu", "Banner", "Overlay", "Launcher" },
            new[] { "Protection Rules", "RPC Shield", "Anti-Fling Guard", "Privacy", "Steam ID scrambler", "Custom name", "Streamer mode" },
            new[] { "Enable Extra Detectors", "Enable all", "Disable all", "Test banner", "Original checks" },
            new[] { "Corner Roundness", "UI size", "Opacity", "Banner background", "Banner text", "Overlay background", "Overlay text", "Menu background", "Page background", "Color Picker", "Effect" },
            new[] { "Player blacklist", "Kick blacklisted players", "Player name or Steam ID:", "Recent players", "Mod blacklist", "Kick players with blacklisted mods", "Mod name:" },
            new[] { "Lobby logs", "Log privacy", "Refresh", "Open folder", "Export copy", "Keep lobby logs for:", "Remove my Windows user name and IP addresses from logs" },
        };

        private static readonly string[] SettingsCategories = { "General", "Keybinds", "Privacy and Rules", "Extra Detectors", "Customize", "Blacklist", "Logs" };
        private static readonly SlidingTabsState settingsTabs = new SlidingTabsState(() => ConfigSettingsTabsAsList);
        private static float sliderLabelWidth = 130f;
        private static float keyLabelWidth = 130f;
        /// <summary>
        /// -1 means no font size has been set yet.
        /// </summary>
        private static int sliderValueFontSize = -1;
        private static string sliderEditBuffer = string.Empty;
        private static readonly string[] UISizeNames = { "Main UI", "Banner", "Overlay", "Launcher button" };
        private static readonly ChoiceListState uiSizeList = new ChoiceListState();
        private static readonly Color MenuAccent = new Color(0.2f, 0.85f, 0.95f, 1f);

        private static readonly Dictionary<string, float> LobbyNoteAt = new Dictionary<string, float>();
        private static readonly Dictionary<int, string> LastPropertyKeys = new Dictionary<int, string>();
        private static readonly Dictionary<string, int> HostSpawnCounts = new Dictionary<string, int>();

        // Languages
        internal static readonly string[] LanguageCodes = { "en", "es", "pt", "fr", "de", "ru", "tr", "ar", "zh", "ja", "ko" };
        internal static readonly string[] LanguageNames = { "English", "Español", "Português", "Français", "Deutsch", "Русский", "Türkçe", "العربية", "中文", "日本語", "한국어" };
        /// <summary>
        /// Maps a language code to a table of text keys and their translations.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, string>> Translations = new Dictionary<string, Dictionary<string, string>>();
        private static readonly Dictionary<string, Font> LanguageFonts = new Dictionary<string, Font>();
        private static string languageCode = "en";
        private static string loadedLanguage = string.Empty;
        private static float appliedMenuSize = 1f;
        private static int menuBaseSize = 14;
        /// <summary>
        /// These dictionaries are keyed by the style object itself. They record each style's base
        /// size, clipping, font style and height.
        /// </summary>
        private static readonly Dictionary<GUIStyle, int> styleBaseSizes = new Dictionary<GUIStyle, int>();
        private static readonly Dictionary<GUIStyle, TextClipping> styleBaseClipping = new Dictionary<GUIStyle, TextClipping>();
        private static readonly Dictionary<GUIStyle, FontStyle> styleBaseFontStyles = new Dictionary<GUIStyle, FontStyle>();
        private static readonly Dictionary<GUIStyle, float> styleBaseHeights = new Dictionary<GUIStyle, float>();
        private static readonly Dictionary<string, GUIStyle> languageStyles = new Dictionary<string, GUIStyle>();
        /// <summary>
        /// Built once by a static initialiser; each letter maps to four chars in the order that
        /// AddArabicForm writes them.
        /// </summary>
        private static readonly Dictionary<char, char[]> ArabicForms = BuildArabicForms();

        /// <summary>
        /// Matches one opening or closing tag whose name starts with a letter, '#' or '!' and
        /// contains no angle brackets inside, such as "&lt;b&gt;", "&lt;/color&gt;" or
        /// "&lt;#ff0000&gt;".
        /// </summary>
        private static readonly Regex MarkupTag = new Regex("</?[A-Za-z#!][^<>]*>", RegexOptions.Compiled);
        /// <summary>
        /// Anchored to the start of the text. Group 1 takes '#' plus 3 to 8 hex digits, or a 3 to
        /// 12 letter name: "&lt;color=#ff0000&gt;" gives "#ff0000" and "&lt;color=red&gt;" gives
        /// "red".
        /// </summary>
        private static readonly Regex ColorOpen = new Regex("^<color=(#[0-9A-Fa-f]{3,8}|[A-Za-z]{3,12})>", RegexOptions.Compiled);

        /// <summary>
        /// Made once when the class is initialised, so it stays fixed for the rest of the process.
        /// </summary>
        private static readonly byte[] IdSalt = CreateSalt();

        // Moves the collected word into the short name: "peak" becomes "Pk",
        // other words are cut to the given number of letters (unless they
        // start with a digit) and capitalised.
        private static void FlushWord(StringBuilder word, StringBuilder sb, int letters)
        {
            // An empty word appends nothing, which also keeps text[0] below from indexing an empty
            // string.
            if (word.Length == 0) return;

            string text = word.ToString();
            // Clearing here lets the caller reuse the same builder for the next word.
            word.Clear();

            if (text.Equals("peak", StringComparison.OrdinalIgnoreCase))
            {
                sb.Append("Pk");
            }
            else
            {
                bool startsWithDigit = char.IsDigit(text[0]);
                // With letters = 3, "climbing" becomes "cli", "2nd" stays whole because it starts
                // with a digit, and "ab" stays whole because it is already short enough.
                string part = startsWithDigit || text.Length <= letters ? text : text.Substring(0, letters);
                // letters must be at least 1. With 0, part would be empty and part[0] would throw.
                // The final result for "climbing" is "Cli".
                sb.Append(char.ToUpperInvariant(part[0])).Append(part.Substring(1).ToLowerInvariant());
            }
        }

        /// <summary>
        /// Binds two config entries for one colour target, the effect choice and its speed, and
        /// stores them in EffectSlots[target]; target must lie in 0 to 12.
        /// </summary>
        private static void BindColorEffect(ConfigFile config, int target, string section, string key, string what, bool allowWave)
        {
            // Without wave support, the accepted values are only "None" and "Color cycle", so
            // "Rainbow wave" is rejected for that target.
            string[] choices = allowWave ? ColorEffectNames : new[] { ColorEffectNames[0], ColorEffectNames[1] };
            string choiceText = allowWave
                ? "None, Color cycle (the color runs through the rainbow) or Rainbow wave (a moving rainbow)"
                : "None or Color cycle (the color runs through the rainbow)";

            ColorEffectSlot slot = new ColorEffectSlot();
            slot.AllowWave = allowWave;
            slot.Effect = config.Bind(section, key, "None",
                new ConfigDescription("Color effect for " + what + ": " + choiceText + ".",
                    new AcceptableValueList<string>(choices)));
            // The speed entry reuses the key with "Speed" appended. It defaults to 1 and is
            // limited to the range 0.1 to 3.
            slot.Speed = config.Bind(section, key + "Speed", 1f,
                new ConfigDescription("Speed of the color effect for " + what + " (1 = one trip through the rainbow in about 8 seconds).",
                    new AcceptableValueRange<float>(0.1f, 3f)));
            EffectSlots[target] = slot;
        }

        /// <summary>
        /// Adds the same amount to each channel and clamps it. Lightening (0.9, 0.5, 0.2) by 0.2
        /// gives (1, 0.7, 0.4). The alpha is replaced, not kept.
        /// </summary>
        private static Color LightenColor(Color c, float lighten, float alpha) =>
            new Color(Mathf.Clamp01(c.r + lighten), Mathf.Clamp01(c.g + lighten), Mathf.Clamp01(c.b + lighten), alpha);

        /// <summary>
        /// Multiplies each channel and clamps it: a factor of 0.5 turns (0.8, 0.4, 0.2) into (0.4,
        /// 0.2, 0.1). A factor above 1 brightens the colour, capped at 1.
        /// </summary>
        private static Color ShadeColor(Color baseColor, float factor, float alpha) =>
            new Color(Mathf.Clamp01(baseColor.r * factor), Mathf.Clamp01(baseColor.g * factor), Mathf.Clamp01(baseColor.b * factor), alpha);

        /// <summary>
        /// Stores the forms as isolated, final, initial, medial. Omitted initial or medial forms
        /// become char 0, and a repeated letter overwrites its earlier entry.
        /// </summary>
        private static void AddArabicForm(Dictionary<char, char[]> forms, char letter, int isolated, int final, int initial = 0, int medial = 0) =>
            forms[letter] = new[] { (char)isolated, (char)final, (char)initial, (char)medial };

        private sealed class AntiFlingCollisionPair
        {
            public Collider Local;
            public Collider Remote;
        }

        private sealed class AntiFlingCollisionState
        {
            public readonly List<AntiFlingCollisionPair> Pairs = new List<AntiFlingCollisionPair>();
            /// <summary>
            /// A set of long keys kept beside the pair list; the set refuses a repeated key.
            /// </summary>
            public readonly HashSet<long> PairKeys = new HashSet<long>();
        }

        internal sealed class BlockedPlayer
        {
            public string Id = string.Empty;
            public string Name = string.Empty;
            /// <summary>
            /// The added value is stored as a string, not as a parsed date.
            /// </summary>
            public string Added = string.Empty;
        }

        internal sealed class RecentPlayer
        {
            /// <summary>
            /// A float time value; the id and name start empty rather than null.
            /// </summary>
            public float LastSeen;
            public string Id = string.Empty;
            public string Name = string.Empty;
        }

        private sealed class ItemOriginRecord
        {
            public int ActorNumber;
            public float LastSeenAt;
        }

        /// <summary>
        /// Pairs a scene object with a float time; the object reference can be null.
        /// </summary>
        public sealed class FloodItemRef
        {
            public GameObject Obj;
            public float At;
        }

        private sealed class ModSignals
        {
            public readonly HashSet<string> Mods = new HashSet<string>();
            /// <summary>
            /// Two separate sets, so a name can appear in both, but only once in each.
            /// </summary>
            public readonly HashSet<string> Unknown = new HashSet<string>();
        }

        private sealed class SharedList
        {
            public int Total;
            /// <summary>
            /// Total is stored apart from Names, so it may differ from Names.Count.
            /// </summary>
            public bool FromHost;
            public List<string> Names = new List<string>();
        }

        private sealed class ModView
        {
            public bool IsLocal;
            public bool Shared;
            public bool FromHost;
            public int SharedTotal;

            /// <summary>
            /// When shared, the count is the larger of the reported total and the listed names: a
            /// total of 12 with 9 names gives 12. Otherwise it is the named plus unidentified mods,
            /// so 4 plus 2 gives 6. NotDeclared never adds to the count.
            /// </summary>
            public int Count => Shared ? Math.Max(SharedTotal, Mods.Count) : Mods.Count + Unidentified.Count;

            public List<string> Mods = new List<string>();
            public List<string> Unidentified = new List<string>();
            public List<string> NotDeclared = new List<string>();
        }

        public class Offense
        {
            public int Points { get; set; }
            public string Detector { get; set; } = string.Empty;
            public string Severity { get; set; } = string.Empty;
            public string Description { get; set; } = string.Empty;
            /// <summary>
            /// The timestamp is kept as a string, not a date type.
            /// </summary>
            public string Timestamp { get; set; } = string.Empty;
        }

        public partial class PlayerData
        {
            public bool ShowEvidenceHistory;
            public Vector3 LastPosition;
            public Offense AirborneOffense;
            /// <summary>
            /// A seconds value stored beside AirborneOffense, which is null until an offense object
            /// is assigned.
            /// </summary>
            public float AirborneFlagSeconds;
            public Vector3 LastGroundedPosition;
            public Vector3 LastObservedPosition;
            public Vector3 AirborneSnapbackPosition;
            public Vector3 LastFramePosition;
            public Component PlayerComponent;

            public string PlayerName
            {
                get => playerName;
                set
                {
                    // RawName keeps the text exactly as given, with null turned into an empty
                    // string, while the getter returns the cleaned form.
                    RawName = value ?? string.Empty;
                    // CleanName receives the original value, which may be null, not the null-safe
                    // RawName copy.
                    playerName = CleanName(value);
                }
            }

            public Photon.Realtime.Player NetPlayer { get; set; }
        }
    }
}
