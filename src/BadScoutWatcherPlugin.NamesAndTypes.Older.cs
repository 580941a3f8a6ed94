/*
 * Holds the plugin's nested data types, its text helpers for player names and ids, two config
 * bindings, and the static per-session state that the rest of the class shares. Names take two
 * paths to the screen. ShapeArabic reorders Arabic text for left-to-right layout. CleanName,
 * StripMarkup and RichClip deal with rich-text tags; RichClip reads ConfigColoredNames, and
 * PublicId reads ConfigHideIds together with IdSalt. Until BindNameConfig and BindPrivacyConfig
 * have run, those entries are null, so colours are kept and ids are hashed. Most of the state is
 * static dictionaries keyed by actor number, item Guid or string, so it is shared by every
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using Photon.Realtime;
using ExitGames.Client.Photon;
using UnityEngine;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;

namespace BadScoutWatcher
{
    [BepInPlugin("com.custom.peak.badscoutwatcher", "BadScoutWatcher", "2.0.0")]
    public partial class BadScoutWatcherPlugin : BaseUnityPlugin, IInRoomCallbacks
    {
        sealed class AntiFlingCollisionPair
        {
            public Collider Local;
            public Collider Remote;
        }

        /// <summary>
        /// Both collections are readonly references, so a state object's pairs and keys are changed
        /// in place and never swapped for new collections.
        /// </summary>
        sealed class AntiFlingCollisionState
        {
            public readonly List<AntiFlingCollisionPair> Pairs = new List<AntiFlingCollisionPair>();
            public readonly HashSet<long> PairKeys = new HashSet<long>();
        }

        sealed class ModView
        {
            public bool IsLocal;
            public bool Shared;
            public bool FromHost;
            public int SharedTotal;
            /// <summary>
            /// With Shared set, the count is the larger of SharedTotal and Mods: SharedTotal 5 with
            /// 3 mods gives 5. Otherwise it is Mods plus Unidentified, for example 3 + 2 = 5.
            /// NotDeclared never adds to the count.
            /// </summary>
            public int Count {
                get { return Shared ? Math.Max(SharedTotal, Mods.Count) : Mods.Count + Unidentified.Count; }
            }
            public List<string> Mods = new List<string>();
            public List<string> Unidentified = new List<string>();
            public List<string> NotDeclared = new List<string>();
        }

        /// <summary>
        /// Each property starts at 0 or an empty string, so a fresh Offense holds no nulls unless
        /// one is assigned.
        /// </summary>
        public class Offense {
            public int Points { get; set; } = 0;
            public string Detector { get; set; } = string.Empty;
            public string Severity { get; set; } = string.Empty;
            public string Description { get; set; } = string.Empty;
            public string Timestamp { get; set; } = string.Empty;
        }
        public partial class PlayerData {
            public bool ShowEvidenceHistory;
            public Vector3 LastPosition;
            public Offense AirborneOffense;
            public float AirborneFlagSeconds;
            public Vector3 LastGroundedPosition;
            public Vector3 LastObservedPosition;
            public Vector3 AirborneSnapbackPosition;
            public Vector3 LastFramePosition;
            public Component PlayerComponent;
            /// <summary>
            /// The setter keeps the raw text in RawName, with null turned into an empty string, and
            /// stores the cleaned text for the getter. For example, "&lt;b&gt;Ann&lt;/b&gt;" keeps
            /// its tags in RawName and reads back as "Ann".
            /// </summary>
            public string PlayerName {
                get { return playerName; }
                set { RawName = value ?? string.Empty; playerName = CleanName(value); }
            }
            public Player NetPlayer { get; set; } = null;
        }

        // ---------------------------------------------------------------
        // Text preparation.
        //
        //  * Arabic names are reshaped into their contextual letter forms
        //    and reordered, because IMGUI lays text out left to right.
        //  * Nicknames can bring rich-text markup, which is stripped or
        //    clipped before display.
        // ---------------------------------------------------------------
        static readonly Dictionary<char, char[]> ArabicForms = BuildArabicForms();

        /// <summary>
        /// Sixteen random bytes made once per process, so PublicId gives the same tag for an id
        /// only within one run.
        /// </summary>
        static readonly byte[] IdSalt = CreateSalt();
        /// <summary>
        /// Matches '&lt;', an optional '/', then a letter, '#' or '!', then any run without '&lt;'
        /// or '&gt;' up to '&gt;'. So "&lt;b&gt;", "&lt;/size&gt;" and "&lt;#f00&gt;" match, while
        /// "&lt;3" and "&lt; b&gt;" do not.
        /// </summary>
        static readonly Regex MarkupTag = new Regex(@"</?[A-Za-z#!][^<>]*>", RegexOptions.Compiled);

        // An opening colour tag at the start of the text.
        static readonly Regex ColorOpen = new Regex(@"^<color=(#[0-9A-Fa-f]{3,8}|[A-Za-z]{3,12})>", RegexOptions.Compiled);

        /// <summary>
        /// Text with no character in U+0600 to U+06FF is returned unchanged, as the same instance.
        /// Otherwise the marks are dropped, each letter gets its contextual form, and the result is
        /// reordered so that left-to-right layout shows it correctly.
        /// </summary>
        internal static string ShapeArabic(string text) {
            if (string.IsNullOrEmpty(text)) return text;
            bool hasArabic = false;
            foreach (char c in text) {
                if (c >= '\u0600' && c <= '\u06FF') { hasArabic = true; break; }
            }
            if (!hasArabic) return text;

            // Diacritics are dropped before shaping.
            var clean = new List<char>();
            // Marks go first so that the joining checks, which look at the neighbours in clean,
            // see the adjacent letter and not a mark between two letters.
            foreach (char ch in text) {
                if (!IsArabicMark(ch)) clean.Add(ch);
            }

            // 1) Reshape each letter into its contextual presentation form.
            var shaped = new List<char>();
            for (int i = 0; i < clean.Count; i++) {
                char c = clean[i];
                if (!IsArabicLetter(c)) {
                    shaped.Add(c);
                    continue;
                }
                // A letter joins backward only if the character before it is an Arabic letter that
                // links forward and this letter links backward.
                bool joinsPrev = i > 0 && IsArabicLetter(clean[i - 1])
                    && JoinsToNext(clean[i - 1]) && JoinsToPrevious(c);
                // Lam followed by an alef becomes one lam-alef ligature; the
                // joined (final) form is the next code point.
                if (c == 'ل' && i + 1 < clean.Count) {
                    int alef = clean[i + 1] == 'ا' ? 0xFEFB
                        : clean[i + 1] == 'أ' ? 0xFEF7
                        : clean[i + 1] == 'إ' ? 0xFEF9
                        : clean[i + 1] == 'آ' ? 0xFEF5 : 0;
                    if (alef != 0) {
                        shaped.Add((char)(joinsPrev ? alef + 1 : alef));
                        // This skips the alef, which the ligature already covers, so it is not
                        // shaped a second time.
                        i += 1;
                        continue;
                    }
                }
                // Looks ahead the same way as joinsPrev. A letter at the end of the text or before
                // a non-letter never joins forward.
                bool joinsNext = JoinsToNext(c) && i + 1 < clean.Count
                    && IsArabicLetter(clean[i + 1]) && JoinsToPrevious(clean[i + 1]);
                char[] forms = ArabicForms[c];
                char form;
                // If a joined form is missing, the code falls back to the form with one join
                // fewer: the medial form falls back to final, and the initial form falls back to
                // isolated.
                if (joinsPrev) form = joinsNext && forms[3] != 0 ? forms[3] : forms[1];
                else form = joinsNext && forms[2] != 0 ? forms[2] : forms[0];
                // If the chosen entry is also 0, the unshaped letter is kept.
                shaped.Add(form == 0 ? c : form);
            }

            // 2) Mark the characters that read left to right: letters and
            //    digits outside the Arabic ranges.
            int n = shaped.Count;
            // Only characters below U+0600 can be left-to-right. The presentation forms from step
            // 1 sit well above that, so they count as right-to-left.
            var ltr = new bool[n];
            for (int i = 0; i < n; i++)
                ltr[i] = shaped[i] < 0x0600 && char.IsLetterOrDigit(shaped[i]);

            // 3) Neutral characters between two left-to-right characters join
            //    that run; everything else is laid out right to left.
            var keepLtr = new bool[n];
            // Only neutral characters reach the scan, meaning characters below U+0600 that are not
            // letters or digits. It skips over runs of neutrals. In "A-B" the hyphen stays
            // left-to-right, but in "A-" followed by an Arabic letter, or at either edge of the
            // text, it does not.
            for (int i = 0; i < n; i++) {
                if (ltr[i]) { keepLtr[i] = true; continue; }
                if (shaped[i] >= 0x0600 || char.IsLetterOrDigit(shaped[i])) {
                    keepLtr[i] = false;
                    continue;
                }
                int prev = i - 1;
                while (prev >= 0 && !ltr[prev] && shaped[prev] < 0x0600 && !char.IsLetterOrDigit(shaped[prev])) prev--;
                int next = i + 1;
                while (next < n && !ltr[next] && shaped[next] < 0x0600 && !char.IsLetterOrDigit(shaped[next])) next++;
                keepLtr[i] = prev >= 0 && next < n && ltr[prev] && ltr[next];
            }

            // Splits the text into maximal runs with the same direction. A right-to-left run is
            // copied backward with '(' and ')' swapped, so that a bracket still encloses what it
            // enclosed.
            var runs = new List<KeyValuePair<bool, string>>();
            for (int i = 0; i < n; ) {
                int j = i;
                while (j < n && keepLtr[j] == keepLtr[i]) j++;
                var sb = new StringBuilder();
                if (keepLtr[i]) {
                    for (int k = i; k < j; k++) sb.Append(shaped[k]);
                } else {
                    for (int k = j - 1; k >= i; k--) {
                        char ch = shaped[k];
                        sb.Append(ch == '(' ? ')' : ch == ')' ? '(' : ch);
                    }
                }
                runs.Add(new KeyValuePair<bool, string>(keepLtr[i], sb.ToString()));
                i = j;
            }
            var result = new StringBuilder();
            // The runs are emitted last first. For "AB" followed by a space and one Arabic letter,
            // the space joins the right-to-left run, so the output is the letter, the space, then
            // "AB".
            for (int i = runs.Count - 1; i >= 0; i--) result.Append(runs[i].Value);
            return result.ToString();
        }

        /// <summary>
        /// RichClip reads this entry. While it is unbound and null, colours are kept.
        /// </summary>
        private void BindNameConfig() {
            ConfigColoredNames = Config.Bind(
                "Customize", "ColoredNames", true,
                "Show colored nicknames in their colors (banner and player list). Off shows plain names.");
        }

        // Nicknames can bring rich-text tags. Two passes so that tags
        // assembled from the remains of other tags collapse as well.
        internal static string StripMarkup(string text) {
            // Null or empty input gives an empty string. Two passes handle a nested case: "<<b>b>"
            // loses its inner "<b>" on the first pass, and the second pass removes the "<b>" that
            // is left. The loop stops early once no '<' remains.
            if (string.IsNullOrEmpty(text)) return text ?? string.Empty;
            string result = text;
            for (int pass = 0; pass < 2 && result.IndexOf('<') >= 0; pass++)
                result = MarkupTag.Replace(result, string.Empty);
            return result.Trim();
        }

        /// <summary>
        /// A name that strips down to nothing is shown as "Scout". For example,
        /// "&lt;b&gt;&lt;/b&gt;" or all spaces become "Scout", while null or empty input comes back
        /// as an empty string.
        /// </summary>
        internal static string CleanName(string text) {
            string result = StripMarkup(text);
            return result.Length > 0 ? result : (string.IsNullOrEmpty(text) ? text ?? string.Empty : "Scout");
        }

        // Clips a name to maxVisible visible characters, keeping colour tags
        // balanced and dropping every other tag.
        internal static string RichClip(string raw, int maxVisible) {
            // The fast path applies when colours are off, with every tag stripped, or when there
            // is no '<' at all. It cuts by plain length: "Alexander" with a limit of 5 becomes
            // "Alexa...". The "..." is never counted toward the limit.
            if (string.IsNullOrEmpty(raw)) return string.Empty;
            bool keepColor = ConfigColoredNames == null || ConfigColoredNames.Value;
            if (!keepColor || raw.IndexOf('<') < 0)
            {
                string plain = keepColor ? raw : StripMarkup(raw);
                return plain.Length > maxVisible ? plain.Substring(0, maxVisible) + "..." : plain;
            }
            var sb = new StringBuilder();
            int openColors = 0, visible = 0;
            bool cut = false;
            for (int i = 0; i < raw.Length; i++)
            {
                char ch = raw[i];
                if (ch == '<')
                {
                    string rest = raw.Substring(i);
                    var m = ColorOpen.Match(rest);
                    if (m.Success)
                    {
                        sb.Append(m.Value);
                        openColors++;
                        i += m.Length - 1;
                        continue;
                    }
                    // A closing colour tag is copied only while an opening tag is pending. An
                    // unmatched closing tag is still consumed and dropped.
                    if (rest.StartsWith("</color>"))
                    {
                        if (openColors > 0) { sb.Append("</color>"); openColors--; }
                        i += "</color>".Length - 1;
                        continue;
                    }
                    var generic = MarkupTag.Match(rest);
                    // A '<' that starts no tag falls through and counts as a visible character.
                    if (generic.Success && generic.Index == 0)
                    {
                        i += generic.Length - 1;
                        continue;
                    }
                }
                // The limit is checked only when a visible character arrives, so a name of exactly
                // the limit is not cut. Tags after the last allowed character, such as a trailing
                // closing colour tag, are still handled.
                if (visible >= maxVisible) { cut = true; break; }
                sb.Append(ch);
                visible++;
            }
            if (cut) sb.Append("...");
            while (openColors-- > 0) sb.Append("</color>");
            return sb.ToString();
        }

        // A random salt per session for the short player tags, so a log
        // cannot be matched back to a Steam id.
        static byte[] CreateSalt() {
            // Filled from the cryptographic generator, not UnityEngine.Random. It is called only
            // by the IdSalt initializer.
            var bytes = new byte[16];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) {
                rng.GetBytes(bytes);
            }
            return bytes;
        }

        /// <summary>
        /// PublicId reads this entry. While it is unbound and null, ids are still hashed.
        /// </summary>
        private void BindPrivacyConfig() {
            ConfigHideIds = Config.Bind(
                "Privacy", "HideSteamIds", true,
                "Keep Steam ids out of the log files. Players are shown with a short tag that changes every session. Turn off only if you need the real ids for a report.");
        }

        /// <summary>
        /// Null or empty gives "0", and the raw id is returned only when hiding is switched off.
        /// Otherwise the result is SHA-256 over the salt followed by the UTF-8 id, and the first
        /// three bytes are written as "#" plus six lowercase hex digits. That allows 16,777,216
        /// tags, so two ids can share one.
        /// </summary>
        internal static string PublicId(string userId) {
            if (string.IsNullOrEmpty(userId)) return "0";
            if (ConfigHideIds != null && !ConfigHideIds.Value) return userId;
            using (SHA256 sha = SHA256.Create()) {
                var raw = Encoding.UTF8.GetBytes(userId);
                var mixed = new byte[IdSalt.Length + raw.Length];
                System.Buffer.BlockCopy(IdSalt, 0, mixed, 0, IdSalt.Length);
                System.Buffer.BlockCopy(raw, 0, mixed, IdSalt.Length, raw.Length);
                var hash = sha.ComputeHash(mixed);
                return "#" + BitConverter.ToString(hash, 0, 3).Replace("-", string.Empty).ToLowerInvariant();
            }
        }
        float pollTimer = 0f;
        readonly HashSet<string> loggedStepErrors = new HashSet<string>();
        Rect modPageRect = new Rect(0f, 0f, 330f, 270f);
        int currentPage = 0;
        Rect windowRect = new Rect(40f, 40f, 500f, 400f);
        bool isListeningForKey = false;
        bool pickerStateInitialized = false;
        string pickerHex = "";
        float saturationBrightnessTextureHue = -1f;
        Rect languagePageRect = new Rect(0f, 0f, 230f, 300f);

        // Each scan signal that can earn offense points has its own switch
        // and its own weight.
        public static readonly Dictionary<string, ConfigEntry<bool>> ConfigDetectors = new Dictionary<string, ConfigEntry<bool>>();
        /// <summary>
        /// These collections are static and readonly, so every instance shares one set of entries,
        /// and that set is filled in place.
        /// </summary>
        public static readonly Dictionary<string, ConfigEntry<float>> ConfigDetectorWeights = new Dictionary<string, ConfigEntry<float>>();

        // The original checks, each with its own switch and point value.
        public static readonly OriginalCheck[] OriginalChecks = new[] {
            new OriginalCheck { Key = "ItemFlood", Name = "Item Flood", Description = "One player dumping a pile of items.", DefaultPoints = 30 },
            new OriginalCheck { Key = "Airborne", Name = "Airborne", Description = "Stayed in the air for 10 seconds without landing.", DefaultPoints = 15 },
            new OriginalCheck { Key = "Velocity", Name = "Velocity", Description = "Unusually high network speed.", DefaultPoints = 10 },
            new OriginalCheck { Key = "Teleport", Name = "Teleport (original)", Description = "Moved over 50 m between two checks.", DefaultPoints = 10 },
            new OriginalCheck { Key = "Landing", Name = "Landing / Fall", Description = "Landed a long fall without injury.", DefaultPoints = 5 }
        };
        /// <summary>
        /// Both start empty. The check table above lists five checks, with DefaultPoints from 5 to
        /// 30.
        /// </summary>
        public static readonly Dictionary<string, ConfigEntry<bool>> ConfigOriginalEnabled = new Dictionary<string, ConfigEntry<bool>>();
        public static readonly Dictionary<string, ConfigEntry<int>> ConfigOriginalPoints = new Dictionary<string, ConfigEntry<int>>();

        /// <summary>
        /// Keyed by an int. Each value keeps its pair list and key set together.
        /// </summary>
        static readonly Dictionary<int, AntiFlingCollisionState> AntiFlingCollisionStates =
            new Dictionary<int, AntiFlingCollisionState>();

        // Blacklist
        internal static readonly List<BlockedPlayer> BlockedPlayers = new List<BlockedPlayer>();
        internal static readonly List<string> BlockedMods = new List<string>();
        /// <summary>
        /// All three fields default to empty strings rather than null.
        /// </summary>
        internal sealed class BlockedPlayer
        {
            public string Id = string.Empty;
            public string Name = string.Empty;
            public string Added = string.Empty;
        }
        static readonly HashSet<int> blacklistWarned = new HashSet<int>();
        static readonly Dictionary<int, float> blacklistKickedAt = new Dictionary<int, float>();
        static string blacklistModInput = string.Empty;

        /// <summary>
        /// Starts far below zero, so subtracting it from a non-negative clock gives a gap of at
        /// least 1000 seconds. lastLagAt works the same way with -999.
        /// </summary>
        static float lastCinematicAt = -1000f;

        sealed class ItemOriginRecord
        {
            public int ActorNumber;
            public float LastSeenAt;
        }

        /// <summary>
        /// Each value pairs a float with an array of strings, under an int key.
        /// </summary>
        static readonly Dictionary<int, KeyValuePair<float, string[]>> LoadoutCache = new Dictionary<int, KeyValuePair<float, string[]>>();
        static readonly Dictionary<int, float> LoadoutLoggedAt = new Dictionary<int, float>();

        static readonly Dictionary<int, float> HoverEffectUntil = new Dictionary<int, float>();
        static readonly Dictionary<int, float> HoverSampledAt = new Dictionary<int, float>();
        /// <summary>
        /// Two built-in words. The configurable list hoverWords starts as an empty array.
        /// </summary>
        static readonly string[] BuiltInHoverWords = new[] { "glider", "parasol" };
        static readonly Dictionary<int, float> GliderSeenAt = new Dictionary<int, float>();
        static string[] hoverWords = new string[0];
        static string hoverWordsSource = "\u0001";
        static readonly Dictionary<int, string> FirstNames = new Dictionary<int, string>();
        static readonly Dictionary<int, string> LastNames = new Dictionary<int, string>();
        static readonly HashSet<string> IdentityReported = new HashSet<string>();
        static string identityRoom = string.Empty;

        // Item origin tracking
        static readonly Dictionary<Guid, ItemOriginRecord> ItemOrigins = new Dictionary<Guid, ItemOriginRecord>();
        static readonly Dictionary<Guid, float> RecentInventoryGuids = new Dictionary<Guid, float>();
        static readonly Dictionary<Guid, float> BackpackContentIgnoreUntil = new Dictionary<Guid, float>();
        static readonly Dictionary<int, ItemOriginRecord> RecentItemInstanceCreators = new Dictionary<int, ItemOriginRecord>();
        static readonly Dictionary<Guid, string> ItemNames = new Dictionary<Guid, string>();
        /// <summary>
        /// Uses a case-insensitive comparer, so "ghostball" and "GHOSTBALL" match "GhostBall".
        /// </summary>
        static readonly HashSet<string> HostOnlyPrefabNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "GhostBall", "PetrifiedScout", "Peak_Eruption", "Peak_Waterfall",
            "Peak_TornadoSpawner", "Peak_FrameBeacon"
        };

        static float lastLagAt = -999f;
        public sealed class FloodItemRef
        {
            public GameObject Obj;
            public float At;
        }
        static readonly Dictionary<int, float> FloodDeletedItemIds = new Dictionary<int, float>();

        static readonly HashSet<string> VanillaRpcNames = new HashSet<string>();

        static readonly Dictionary<string, string> KnownRpcMods = new Dictionary<string, string>();

        static readonly Dictionary<string, string> KnownPropertyMods = new Dictionary<string, string>();

        static readonly Dictionary<string, string> ModRpcOwners = new Dictionary<string, string>();

        static readonly List<string> LocalMods = new List<string>();
        static readonly Dictionary<string, string> LocalModKeys = new Dictionary<string, string>();

        sealed class ModSignals
        {
            public readonly HashSet<string> Mods = new HashSet<string>();
            public readonly HashSet<string> Unknown = new HashSet<string>();
        }
        /// <summary>
        /// Each actor's signals keep known mod names apart from unknown ones, in two separate sets.
        /// </summary>
        static readonly Dictionary<int, ModSignals> ModSignalsByActor = new Dictionary<int, ModSignals>();

        /// <summary>
        /// Uses the default comparer, so matching is case-sensitive, unlike HostOnlyPrefabNames.
        /// </summary>
        static readonly HashSet<string> VanillaPlayerProperties = new HashSet<string>
        {
            "UserID", "PlatformFamily", "ProductUserID", "BSW"
        };

        sealed class SharedList
        {
            public List<string> Names = new List<string>();
            public int Total;
            public bool FromHost;
        }
        static readonly Dictionary<int, SharedList> SharedByActor = new Dictionary<int, SharedList>();
        static string lastPublished = string.Empty;
        static readonly Dictionary<string, string> PropertyFamilies = new Dictionary<string, string>();

        /// <summary>
        /// Maps a marker string to the label shown for it. The lookup is ordinal and
        /// case-sensitive.
        /// </summary>
        static readonly Dictionary<string, string> CheatModMarkers = new Dictionary<string, string>
        {
            { "CherryUser", "Cherry cheat user" }, { "CherryOwner", "Cherry cheat owner" },
            { "AtlUser", "Atlas cheat user" }, { "AtlOwner", "Atlas cheat owner" },
            { "pmx_ver", "PEAK-MX cheat user" }, { "peak_admin_menu", "Peak Admin Menu user" },
            { "com.modmaker01.cubex.nameColor.v1", "Cube X user" },
            { "AdvancedConsoleUser", "PeakConsole user (admin console)" }
        };
        /// <summary>
        /// Keyed by int, and holds a label string for each key.
        /// </summary>
        internal static readonly Dictionary<int, string> CheatModUsers = new Dictionary<int, string>();
        static readonly HashSet<string> CheatModReported = new HashSet<string>();

        // Mods detail page
        static int modPageActor = -1;
        static float modPageWidth = 400f;

        // Mod-page rows the user expanded, by key.
        static readonly HashSet<string> ExpandedModRows = new HashSet<string>(StringComparer.Ordinal);

        static string latestWarning = string.Empty;
        static float latestWarningUntil = 0f;

        /// <summary>
        /// Static but not readonly, so the whole dictionary can be replaced as well as edited.
        /// </summary>
        public static Dictionary<int, PlayerData> Players = new Dictionary<int, PlayerData>();

        public static bool ShowUI = true;
        /// <summary>
        /// Four ascending cut points split a value into five bands. For example, 0.5 falls between
        /// 0.45 and 0.7.
        /// </summary>
        static readonly float[] ThreatBarThresholds = new[] { 0.2f, 0.45f, 0.7f, 0.95f };

        // The things the colour picker can change.
        internal static readonly string[] PickerTargetNames = new[]
        {
            "Menu background", "Menu boxes / bubbles",
            "Banner background", "Banner title", "Banner detail", "Banner accent bar",
            "Overlay background", "Overlay names", "Overlay accent line"
        };

        static Vector2 launcherPosition = new Vector2(-1f, -1f);

        /// <summary>
        /// Three fixed file names. logFolders starts as an empty array.
        /// </summary>
        static readonly string[] LogFileNames = { "BSWLogs.log", "UnityLogs.log", "BepInExLogs.log" };
        static string[] logFolders = new string[0];

        static string logText = "";

        static readonly Dictionary<string, Texture2D> platformIcons = new Dictionary<string, Texture2D>();
        static readonly HashSet<string> platformIconsFailed = new HashSet<string>();
        static float overlayTextOpacity = 1f;
        static Rect bannerRect = Rect.zero;
        static Rect overlayRect = new Rect(20f, 175f, 250f, 60f);

        static readonly List<PlayerData> overlayRows = new List<PlayerData>();
        /// <summary>
        /// Eight categories, in a fixed order.
        /// </summary>
        static readonly string[] SettingsCategories = new[] {
            "General", "Keybinds", "Protection Rules", "Extra Detectors",
            "Opacity", "Customize", "Blacklist", "Logs"
        };

        // Label widths for the settings rows.
        static float sliderLabelWidth = 130f;
        static float keyLabelWidth = 130f;

        static int sliderValueFontSize = -1;

        static string sliderEditBuffer = string.Empty;

        static readonly Color MenuAccent = new Color(0.2f, 0.85f, 0.95f, 1f);
        static readonly Dictionary<string, int> HostSpawnCounts = new Dictionary<string, int>();

        static readonly Dictionary<string, float> LobbyNoteAt = new Dictionary<string, float>();

        static readonly Dictionary<int, string> LastPropertyKeys = new Dictionary<int, string>();

        /// <summary>
        /// Parallel to LanguageNames: the same index pairs a code with its name, such as "en" with
        /// "English". Both arrays hold 11 entries, so a new language must be added to both at the
        /// same index.
        /// </summary>
        internal static readonly string[] LanguageCodes = new[]
        {
            "en", "es", "pt", "fr", "de", "ru", "tr", "ar", "zh", "ja", "ko"
        };

        internal static readonly string[] LanguageNames = new[]
        {
            "English", "Español", "Português", "Français", "Deutsch",
            "Русский", "Türkçe", "العربية", "中文", "日本語", "한국어"
        };

        static readonly Dictionary<string, Dictionary<string, string>> Translations =
            new Dictionary<string, Dictionary<string, string>>();
        static readonly Dictionary<string, Font> LanguageFonts = new Dictionary<string, Font>();
        /// <summary>
        /// Starts as "en", while loadedLanguage starts empty, so the two differ at first.
        /// </summary>
        static string languageCode = "en";
        static string loadedLanguage = string.Empty;
        static float appliedMenuSize = 1f;
        static int menuBaseSize = 14;
        /// <summary>
        /// Four maps keyed by the same GUIStyle, each holding one value per style: font size,
        /// clipping, font style and height.
        /// </summary>
        static readonly Dictionary<GUIStyle, int> styleBaseSizes = new Dictionary<GUIStyle, int>();
        static readonly Dictionary<GUIStyle, TextClipping> styleBaseClipping = new Dictionary<GUIStyle, TextClipping>();
        static readonly Dictionary<GUIStyle, FontStyle> styleBaseFontStyles = new Dictionary<GUIStyle, FontStyle>();
        static readonly Dictionary<GUIStyle, float> styleBaseHeights = new Dictionary<GUIStyle, float>();

        static readonly Dictionary<string, GUIStyle> languageStyles = new Dictionary<string, GUIStyle>();
    }
}
