/*
 * Runs the plugin's whole lifecycle. Awake binds every setting into static ConfigEntry fields,
 * starts lobby log capture, then registers each Harmony patch class in the assembly separately so
 * one failing class doesn't stop the rest. Update runs a fixed set of guarded per-frame steps and
 * then handles hotkeys. Every POLL_INTERVAL seconds it refreshes lobby players, runs the mod,
 * blacklist, identity and logging ticks and tries auto-kicks, and it lowers each player's threat
 * score over time. OnDestroy ends the lobby log session, restores anti-fling collision changes,
 * stops the detector engine and frees textures, while Instance and the other static fields keep
 * state any code can reach.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using Photon.Pun;
using Photon.Realtime;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Zorro.Core;


namespace BadScoutWatcher
{
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    public partial class BadScoutWatcherPlugin : BaseUnityPlugin, IInRoomCallbacks
    {
        /// <summary>
        /// Also names the Harmony instance created in Awake, so every patch this plugin applies is
        /// registered under this id.
        /// </summary>
        public const string PluginGUID = "com.custom.peak.badscoutwatcher";
        public const string PluginName = "BadScoutWatcher";
        public const string PluginVersion = "2.0.2";

        /// <summary>
        /// Public constants, readable from any code that references the plugin; the units are given
        /// by the suffix (seconds, meters or a count).
        /// </summary>
        public const float AirborneFlagThresholdSeconds = 10f;
        public const float AntiFlingAirborneRecoverySeconds = 5f;
        public const float SafeLandingMinFallHeightMeters = 22f;
        public const int ItemFloodTriggerCount = 6;
        public const float ItemFloodRapidWindowSeconds = 0.5f;

        /// <summary>
        /// Private constants below are only visible inside this partial class.
        /// </summary>
        private const float ItemFloodFlagCooldownSeconds = 6f;
        private const int BackpackDataEntryKey = 7;
        /// <summary>
        /// A single static slot for the whole process, so it holds one actor number at a time and
        /// every reader sees the latest value written.
        /// </summary>
        public static int CurrentRpcSenderActorNumber;
        /// <summary>
        /// Set at the start of Awake and cleared in OnDestroy only while it still points at this
        /// object; the static logging helpers read it with a null check, so they log nothing before
        /// Awake runs or after teardown.
        /// </summary>
        public static BadScoutWatcherPlugin Instance;

        /// <summary>
        /// Update adds Time.deltaTime to pollTimer and runs the slower lobby work once the total
        /// reaches this value, so that work runs about five times per second.
        /// </summary>
        private const float POLL_INTERVAL = 0.2f;

        // --- Config ---
        public static ConfigEntry<bool> ConfigExtraDetectors;
        /// <summary>
        /// Each entry is null until Awake or one of the Bind helpers it calls has run, which is why
        /// Awake and Update check ConfigOpenOnStartup and ConfigToggleKey for null before reading
        /// them.
        /// </summary>
        public static ConfigEntry<KeyCode> ConfigToggleKey;
        public static ConfigEntry<Color> ConfigBgColor;
        public static ConfigEntry<Color> ConfigMenuLineColor;
        public static ConfigEntry<Color> ConfigButtonColor;
        public static ConfigEntry<Color> ConfigListColor;
        public static ConfigEntry<Color> ConfigLauncherColor;
        public static ConfigEntry<Color> ConfigBubbleColor;
        public static ConfigEntry<Color> ConfigHeaderColor;
        public static ConfigEntry<int> ConfigCornerRadius;
        public static ConfigEntry<int> ConfigBannerCornerRadius;
        public static ConfigEntry<int> ConfigOverlayCornerRadius;
        public static ConfigEntry<int> ConfigLauncherCornerRadius;
        public static ConfigEntry<bool> ConfigAutoKick;
        public static ConfigEntry<int> ConfigAutoKickThreat;
        public static ConfigEntry<bool> ConfigItemDeletion;
        public static ConfigEntry<bool> ConfigShieldEnabled;
        public static ConfigEntry<bool> ConfigAntiFlingEnabled;
        public static ConfigEntry<bool> ConfigOpenOnStartup;
        public static ConfigEntry<bool> ConfigSaveLobbyLogs;
        public static ConfigEntry<bool> ConfigLogUnityMessages;
        public static ConfigEntry<bool> ConfigLogBepInExMessages;
        /// <summary>
        /// Cached reflection handle, shared by every instance because it is static.
        /// </summary>
        private static MethodInfo warpPlayerRpcMethod;

        internal const float MaxClimbStep = 40f;

        // --- Blacklist ---
        public static ConfigEntry<bool> ConfigBlacklistEnabled;
        public static ConfigEntry<bool> ConfigBlacklistPlayersEnabled;
        public static ConfigEntry<bool> ConfigBlacklistModsEnabled;
        private const int RecentPlayersMax = 50;
        private static bool recentOpen;
        private static bool recentTogglePending;

        // --- Cinematic / run end ---
        private static Type peakHandlerType;
        private static FieldInfo cinematicField;
        private static bool cinematicLookupDone;
        private static UnityEngine.Object peakHandlerObject;
        private static float nextCinematicCheck;
        private static bool cinematicNow;
        private static bool cinematicLogged;
        private const float AfterEndGraceSeconds = 60f;

        // --- Hover items ---
        public static ConfigEntry<string> ConfigHoverItemNames;
        private const float HoverGraceSeconds = 15f;
        private const float GliderGraceSeconds = 10f;

        // --- Identity checks ---
        public static ConfigEntry<bool> ConfigIdentityChecks;
        private static float nextIdentityScan;

        // --- Item trace / lag ---
        public static ConfigEntry<bool> ConfigItemTrace;
        private const float LagHitchSeconds = 0.25f;
        private const int HighPingMs = 350;
        private const float LagGraceSeconds = 2f;
        private static float lastUpdateRealtime;
        private const float SustainedWindowSeconds = 10f;
        private const int SustainedSameItemCount = 12;

        // --- Mod scan ---
        public static ConfigEntry<bool> ConfigModScan;
        /// <summary>
        /// These static flags keep their values for the life of the process, not per lobby.
        /// </summary>
        private static bool knownModsLoaded;
        private const string ShareKey = "BSW";
        private const int MaxSharedChars = 900;
        private static float nextPublishAt;
        public static ConfigEntry<bool> ConfigShareMods;
        public static ConfigEntry<bool> ConfigLearnToKnownMods;
        private static bool modMapsBuilt;
        /// <summary>
        /// Marked volatile, so a value written on one thread is seen by reads on other threads
        /// without a lock.
        /// </summary>
        private static volatile bool learnedReady;
        private static Dictionary<string, SortedSet<string>> learnedProps;
        private static GUIStyle modLineStyle;
        private static GUIStyle modTitleStyle;
        private const int MaxUnknownSignals = 24;
        public static ConfigEntry<bool> ConfigReportCheatMods;
        private static bool hostListShapeLogged;
        private static GUIStyle modButtonStyle;
        private static GUIStyle modButtonOpenStyle;
        private const int ModButtonHeight = 22;
        private static bool modPagePlaced;
        private static Vector2 modPageScroll;
        private const string GroupPrefix = "one of: ";

        // --- RPC blocking ---
        public static ConfigEntry<bool> ConfigBlockUnauthorizedRpcs;
        public static ConfigEntry<bool> ConfigAutoKickCheatMods;
        public static ConfigEntry<string> ConfigAutoKickAction;
        public static ConfigEntry<string> ConfigBlacklistAction;
        public static ConfigEntry<bool> ConfigBlockUnidentifiedRpcs;
        public static ConfigEntry<bool> ConfigFreezeCameraInMenu;
        private static float nextCheatModKickCheck;

        private Vector2 scrollPos;

        private int pickerTarget = 0;
        private float pickerHue = 0f;
        private float pickerSaturation = 1f;
        private float pickerBrightness = 1f;
        /// <summary>
        /// Unity textures are not freed with the component that created them, so OnDestroy calls
        /// Destroy on this one and on saturationBrightnessTexture.
        /// </summary>
        private Texture2D hueWheelTexture;
        private Texture2D saturationBrightnessTexture;

        // ---------- Color effects ----------

        private const float EffectHueSecondsAtSpeedOne = 8f;
        private const float EffectSegmentWidth = 4f;

        // ---------- Color pickers ----------

        private const int SwatchColumns = 11;
        private const int SwatchRows = 10;
        private static Color[] swatchColors;

        private static bool swatchModePending;

        // ---------- Config editor data ----------

        private const int ConfigPageIndex = 2;
        private static int configSection;
        private static List<KeyValuePair<string, List<ConfigEntryBase>>> configSections;
        private static ConfigEntryBase configListening;
        private static bool configResetArmed;
        private static float configResetArmedUntil;
        private const float ConfigResetConfirmSeconds = 2f;
        /// <summary>
        /// IMGUI tells windows apart by integer id; every window id constant here (8890 through
        /// 8901) is a distinct value, so each window has an id of its own.
        /// </summary>
        private const int TabDropdownWindowId = 8894;
        private static SlidingTabsState tabDropdownState;
        private const int RoundnessListWindowId = 8900;
        private static int roundnessChoice;
        private Texture2D hueRingTexture;
        private Texture2D pickerCircleTexture;
        private Texture2D pickerTriangleTexture;
        private int pickerDrag;
        private static bool pickerShapePending;

        // --- Launcher icon ---
        public static ConfigEntry<bool> ConfigLauncherEnabled;
        public static ConfigEntry<KeyCode> ConfigLauncherKey;
        public static ConfigEntry<float> ConfigLauncherX;
        public static ConfigEntry<float> ConfigLauncherY;
        private static bool listeningLauncherKey;

        private const float LauncherMargin = 12f;
        private const float LauncherDragThreshold = 4f;
        private static bool launcherPositionLoaded;
        private static bool launcherPressed;
        private static bool launcherDragging;
        private static Vector2 launcherGrabOffset;
        private static Vector2 launcherPressStart;
        private Texture2D launcherTexture;
        private int launcherTextureWidth;
        private int launcherTextureHeight;
        private static GUIStyle launcherStyle;

        // --- Lobby rows ---
        private static GUIStyle rowNameStyle;
        private static GUIStyle rowTagStyleCache;
        private static GUIStyle rowTextSource;
        private static float lobbyContentWidth;

        // ---------- Log viewer ----------

        private const int LogMaxLines = 150;
        private const int LogMaxChars = 9000;
        /// <summary>
        /// 98304 bytes is 96 × 1024, or 96 KiB.
        /// </summary>
        private const int LogReadBytes = 98304;
        private static int logFolderIndex;
        private static int logFileIndex;
        private static int logShownLines;
        private static float logNextRefresh;
        private static GUIStyle logTextStyle;
        private static GUIStyle logTextSource;

        private static string exportFolder;

        private const int LogListWindowId = 8895;
        private const int LogListMaxEntries = 60;
        private static bool logListClosePending;
        private static bool logListOpen;
        private static Vector2 logListAnchor;
        private static float logListWidth;
        private static Vector2 logListScroll;

        private const int OpacityListWindowId = 8899;
        private static int opacityChoice;

        // ---------- Color picker replacement-target list ----------

        private const int PickerListWindowIdFirst = 8896;
        private static bool pickerResetAllArmed;
        private static float pickerResetAllUntil;
        private static bool pickerModePending;

        private const int PlatformIconPixels = 64;
        private static Texture2D platformPlate;

        // --- Overlay / warning banner / hotkeys ---
        public static ConfigEntry<bool> ConfigOverlayEnabled;
        public static ConfigEntry<float> ConfigOverlayX;
        public static ConfigEntry<float> ConfigOverlayY;
        public static ConfigEntry<float> ConfigBannerBgOpacity;
        public static ConfigEntry<float> ConfigBannerTextOpacity;
        public static ConfigEntry<float> ConfigOverlayBgOpacity;
        public static ConfigEntry<float> ConfigOverlayTextOpacity;
        public static ConfigEntry<Color> ConfigBannerBgColor;
        public static ConfigEntry<Color> ConfigBannerTitleColor;
        public static ConfigEntry<Color> ConfigBannerDetailColor;
        public static ConfigEntry<Color> ConfigBannerAccentColor;
        public static ConfigEntry<Color> ConfigOverlayBgColor;
        public static ConfigEntry<Color> ConfigOverlayTextColor;
        public static ConfigEntry<Color> ConfigOverlayAccentColor;
        public static ConfigEntry<bool> ConfigBannerEnabled;
        public static ConfigEntry<KeyCode> ConfigBannerKey;
        public static ConfigEntry<KeyCode> ConfigOverlayKey;
        private static bool listeningBannerKey;
        private static bool listeningOverlayKey;

        private const int OverlayWindowId = 8890;
        /// <summary>
        /// Overlay sizes are in GUI pixels; with OverlayRowHeight 24 and OverlayMaxRows 10, a full
        /// set of rows takes 240 pixels before header and padding.
        /// </summary>
        private const float OverlayWidth = 250f;
        private const float OverlayRowHeight = 24f;
        private const float OverlayHeaderHeight = 30f;
        private const float OverlayPadding = 8f;
        private const float OverlayBannerGap = 14f;
        private const int OverlayMaxRows = 10;
        private const float OverlayDefaultX = 20f;
        private const float OverlayDefaultY = 175f;
        private static GUIStyle overlayHeaderStyle;
        private static GUIStyle overlayScoreStyle;
        private static GUIStyle overlayNameStyle;

        private static string scrambleExceptionsInput;
        private static string customNameInput;

        // ---------- Cheat search ----------

        private const string SearchControlName = "BSWSearchField";

        private const float SearchMarkSeconds = 8f;
        private const int SearchMaxResults = 40;

        // ---------- Open lists ----------

        private static float listsLastDrawn;
        private static int searchPickKind;
        private static int searchPickCategory;
        private static string searchMarkEnglish;
        private static string searchMarkConfigKey;
        private static float searchMarkUntil;
        private static bool searchMarkScroll;
        private static float searchContentOrigin;
        private static List<string>[] settingsSearchIndex;

        private float listsScrollY;

        // ---------- Settings category ----------

        private static int settingsCategory;
        private static bool sliderStacked;
        private static GUIStyle sliderLabelStyle;
        private static GUIStyle sliderValueStyle;
        private static GUIStyle sliderValueSource;

        private static string sliderEditKey;
        private static int sliderEditStartFrame;
        private const string SliderEditControl = "BswSliderValueEdit";

        // ---------- Menu / window theme ----------

        private const int UISizeListWindowId = 8901;
        private static int uiSizeChoice;
        private static GUIStyle windowStyle;
        private static GUIStyle bubbleStyle;
        private static GUIStyle flatButtonStyle;
        private static GUIStyle tabButtonStyle;
        private static GUIStyle warningStyle;
        private static GUIStyle warningDetailStyle;
        private static Texture2D windowBgTexture;
        private static Texture2D bubbleBgTexture;
        private static Texture2D buttonNormalTexture;
        private static Texture2D buttonHoverTexture;
        private static Texture2D buttonActiveTexture;
        private static Texture2D tabNormalTexture;
        private static Texture2D tabHoverTexture;
        private static Texture2D chipActiveTexture;
        private static Texture2D chipActiveHoverTexture;
        private static Texture2D navHoverTexture;
        private static GUIStyle chipStyle;
        private static GUIStyle chipActiveStyle;
        private static GUIStyle navTabStyle;
        private static GUIStyle navTabActiveStyle;
        private static GUIStyle headingStyle;
        private static GUIStyle menuTitleStyle;
        private static GUIStyle menuVersionStyle;
        /// <summary>
        /// An instance field initialised to true, unlike the static style fields around it, so each
        /// new plugin object starts with it set.
        /// </summary>
        private bool stylesDirty = true;
        private static GUIStyle toggleBoxStyle;
        private static GUIStyle toggleLabelStyle;

        // ---------- Logging detail ----------

        public static ConfigEntry<bool> ConfigLogDetail;
        public static ConfigEntry<bool> ConfigLogItemEvents;
        private static float nextSnapshotAt;
        private static bool lastLagState;
        private static int lagEpisodes;
        private static int lagByPing;

        // ---------- Menu/window language ----------

        public static ConfigEntry<string> ConfigLanguage;
        public static ConfigEntry<bool> ConfigSettingsTabsAsList;
        public static ConfigEntry<bool> ConfigPickerSimple;
        public static ConfigEntry<bool> ConfigColorSwatches;
        public static ConfigEntry<bool> ConfigColorPickerTriangle;
        public static ConfigEntry<bool> ConfigConfigTabsAsList;
        public static ConfigEntry<float> ConfigTextScale;
        public static ConfigEntry<float> ConfigMenuSize;
        public static ConfigEntry<float> ConfigBannerSize;
        public static ConfigEntry<float> ConfigOverlaySize;
        public static ConfigEntry<float> ConfigLauncherSize;

        private static UnityEngine.Font skinFontBackup;

        private static GUIStyle menuLabelStyle;
        private static GUIStyle menuFieldStyle;

        // ---------- Language page ----------

        private static GUIStyle languageBase;
        private static GUIStyle languageChipSource;
        private static GUIStyle languagePillStyle;
        private static GUIStyle languagePillOpenStyle;
        private static GUIStyle languageTitleStyle;
        private static bool languagePageOpen;
        private static bool languagePagePlaced;
        private static Vector2 languagePageScroll;
        private static Vector2 languageAnchor;
        private static float languageButtonWidth;
        private static Rect languageButtonScreenRect;
        private static bool languageClosePending;

        // ---------- Display options ----------

        public static ConfigEntry<bool> ConfigColoredNames;
        public static ConfigEntry<bool> ConfigHideIds;
        public static ConfigEntry<bool> ConfigScrambleIdsForMods;
        public static ConfigEntry<string> ConfigScrambleExceptions;
        public static ConfigEntry<bool> ConfigCustomNameEnabled;
        public static ConfigEntry<string> ConfigCustomName;

        public static ConfigEntry<bool> ConfigStreamerMode;
        public static ConfigEntry<bool> ConfigCleanLogs;
        public static ConfigEntry<int> ConfigKeepLogDays;

        /// <summary>
        /// Instance is assigned before anything else, so the static logging helpers already reach
        /// this logger while settings are being bound.
        /// </summary>
        private void Awake()
        {
            Instance = this;
            SteamCheck.Run(Config);

            // F2 here matches the fallback Update uses when ConfigToggleKey is null, so the toggle
            // key is F2 either way until the user changes it.
            ConfigToggleKey = Config.Bind<KeyCode>("General", "ToggleKey", KeyCode.F2,
                "Keybind to toggle the UI overlay.");
            ConfigOpenOnStartup = Config.Bind<bool>("General", "OpenOnStartup", true,
                "Open the UI automatically when the game starts.");

            // Config.Bind returns the value stored in the config file when the section and key
            // already exist there, and otherwise writes this default; changing a default does not
            // change a value a user has already saved.
            ConfigBgColor = Config.Bind<Color>("UI Theme", "BackgroundColor", new Color(0.1f, 0.1f, 0.12f, 0.95f),
                "Window background color.");
            ConfigBubbleColor = Config.Bind<Color>("UI Theme", "BubbleColor", new Color(0.18f, 0.18f, 0.22f, 0.9f),
                "Item bubble/box background color.");
            ConfigHeaderColor = Config.Bind<Color>("UI Theme", "HeaderColor", new Color(0.25f, 0.25f, 0.3f, 1f),
                "Top header color.");
            // Unlike the banner, overlay and launcher radii bound just below (0-20, 0-20 and
            // 0-12), this entry has no AcceptableValueRange, so any int in the file is accepted.
            ConfigCornerRadius = Config.Bind<int>("UI Theme", "CornerRadius", 8,
                "Corner roundness radius (px) of the main menu UI.");
            ConfigBannerCornerRadius = Config.Bind<int>("UI Theme", "BannerCornerRadius", 0,
                new ConfigDescription("Corner roundness radius (px) of the warning banner.",
                    new AcceptableValueRange<int>(0, 20)));
            ConfigOverlayCornerRadius = Config.Bind<int>("UI Theme", "OverlayCornerRadius", 0,
                new ConfigDescription("Corner roundness radius (px) of the player overlay.",
                    new AcceptableValueRange<int>(0, 20)));
            ConfigLauncherCornerRadius = Config.Bind<int>("UI Theme", "LauncherCornerRadius", 0,
                new ConfigDescription("Corner roundness radius (px) of the launcher button.",
                    new AcceptableValueRange<int>(0, 12)));
            ConfigButtonColor = Config.Bind<Color>("UI Theme", "ButtonColor", new Color(0.207f, 0.207f, 0.253f, 1f),
                "Color of the buttons and tabs in the menu (separate from the page background color).");
            ConfigListColor = Config.Bind<Color>("UI Theme", "ListColor", new Color(0.2f, 0.85f, 0.95f, 1f),
                "Color of the list bars and highlighted buttons in the menu.");
            ConfigMenuLineColor = Config.Bind<Color>("UI Theme", "TopLineColor", new Color(0.2f, 0.85f, 0.95f, 1f),
                "Color of the line along the top edge of the menu windows.");

            // Each helper binds the entries of one feature area; BindDetectorConfig runs later,
            // after log capture has started.
            BindColorEffects(Config);
            BindOverlayConfig();
            BindLauncherConfig();
            BindOriginalChecksConfig();
            BindItemTraceConfig();
            BindHoverItemsConfig();
            BindNameConfig();
            BindLanguageConfig();
            BindPrivacyConfig();
            BindModScanConfig();
            BindBlacklistConfig();
            BindLogDetailConfig();
            BindIdentityConfig();
            BindRpcBlockConfig();
            BindMenuInputConfig();

            ConfigAutoKick = Config.Bind<bool>("Host Rules", "AutoKick", true,
                "When you host, kick players the evidence clearly marks as cheating (never trusted players, never while the lobby is lagging). Rules: a forced run end; two proof-level violations; two item floods; one proof-level violation plus 60% threat; or threat at AutoKickThreat from at least 3 flags by at least 2 different checks.");
            // AcceptableValueRange clamps the entry into 60-100, so a value of 40 in the file is
            // read as 60.
            ConfigAutoKickThreat = Config.Bind<int>("Host Rules", "AutoKickThreat", 100,
                new ConfigDescription("Threat % at which a player with flags from several different checks is auto-kicked.",
                    new AcceptableValueRange<int>(60, 100)));
            ConfigItemDeletion = Config.Bind<bool>("Host Rules", "DeleteItems", true,
                "Remove the items created during an item flood after the player is flagged. The host removes them for everyone; clients remove them from their own game only.");

            // Both protection switches are ordinary bools read at run time, so turning one off in
            // the menu takes effect without reloading the plugin.
            ConfigShieldEnabled = Config.Bind<bool>("Protection", "ShieldEnabled", true,
                "Reject malformed incoming RPCs and warn about unusually high RPC rates without dropping valid game RPCs.");
            ConfigAntiFlingEnabled = Config.Bind<bool>("Protection", "AntiFlingEnabled", false,
                "Ignore fling collisions and recover after 5 seconds of suspected fling airtime.");

            ConfigSaveLobbyLogs = Config.Bind<bool>("Logging", "SaveLobbyLogs", true,
                "Save a log of each lobby (joins, leaves, flags, kicks, mute/trust) as BSWLogs.log in its own folder under BepInEx/BSWLobbyLogs.");
            ConfigLogUnityMessages = Config.Bind<bool>("Logging", "LogUnityMessages", true,
                "Save a separate UnityLogs.log in each lobby's folder under BepInEx/BSWLobbyLogs with Unity errors and Photon/RPC messages (for example \"Received RPC ... does not exist\" or a prefab that could not be loaded). Only first lines are kept, with no stack traces or account ids, and nothing is captured outside a lobby.");
            ConfigLogBepInExMessages = Config.Bind<bool>("Logging", "LogBepInExMessages", true,
                "Save a separate BepInExLogs.log in each lobby's folder under BepInEx/BSWLobbyLogs with everything BepInEx logged (all mods) while you were in the lobby, with account ids removed. The full BepInEx/LogOutput.log is not changed.");
            // Log capture starts before the detector settings and Harmony patches, so messages
            // they produce can be recorded; UnityLogCapture.Stop in OnDestroy is its counterpart.
            UnityLogCapture.Start();

            BindDetectorConfig();

            // The menu's first visibility follows OpenOnStartup, and UpdateCursorState is called
            // right away so the cursor state matches it from the first frame.
            if (ConfigOpenOnStartup != null) ShowUI = ConfigOpenOnStartup.Value;
            UpdateCursorState();
            Logger.LogInfo("BadScoutWatcher v2.0.2 loaded!");
            LogRetention.Run();

            try
            {
                // All patches share this one Harmony instance, including the IdShield and
                // CustomName patches applied below.
                var harmony = new Harmony(PluginGUID);
                int applied = 0;
                int failed = 0;
                // Only types carrying a HarmonyPatch attribute (inherited ones included) are
                // patched, each through its own class processor inside its own try, so a failing
                // class is counted, logged by name and skipped while the rest still apply.
                foreach (Type type in AccessTools.GetTypesFromAssembly(Assembly.GetExecutingAssembly()))
                {
                    if (type.GetCustomAttributes(typeof(HarmonyPatch), true).Length == 0)
                        continue;
                    try
                    {
                        harmony.CreateClassProcessor(type).Patch();
                        applied++;
                    }
                    catch (Exception ex)
                    {
                        failed++;
                        Logger.LogError("Patch " + type.Name + " failed and was skipped: " + ex.Message);
                    }
                }
                // The applied and failed totals are logged once, after every patch class has been
                // tried.
                Logger.LogInfo(string.Format("Harmony patches registered: {0} applied, {1} failed.", applied, failed));

                // IdShield and CustomName are applied in separate try blocks, so if one throws,
                // only that feature is off and the other is still applied.
                try
                {
                    IdShield.Apply(harmony);
                }
                catch (Exception ex)
                {
                    Logger.LogWarning("IdShield could not be applied and is off: " + ex.Message);
                }
                try
                {
                    CustomName.Apply(harmony);
                }
                catch (Exception ex)
                {
                    Logger.LogWarning("CustomName could not be applied and is off: " + ex.Message);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(string.Format("Harmony patching error: {0}", ex));
            }
        }

        // Runs one update step; a failing step is logged once per distinct error.
        private void GuardedStep(string name, Action step)
        {
            // The dedupe key joins the step name, the exception type name and the message, so the
            // same failure repeating every frame logs once, while a new message logs again; the
            // step is still called every frame, and a failure only ends that one call.
            try
            {
                step();
            }
            catch (Exception ex)
            {
                // HashSet.Add returns false for a key it already holds, which is what suppresses
                // repeat logging.
                if (loggedStepErrors.Add(name + ex.GetType().Name + ex.Message))
                    Logger.LogError(string.Format("Update step '{0}' failed (logged once): {1}", name, ex));
            }
        }

        private void Update()
        {
            // These steps run every frame in this order, before the early return below, so lag
            // tracking, anti-fling recovery and the detector ticks keep running while a key is
            // being captured.
            GuardedStep("UpdateLagState", UpdateLagState);
            GuardedStep("UpdateLocalAntiFlingRecovery", UpdateLocalAntiFlingRecovery);
            GuardedStep("UpdateAntiFlingCollisionGuard", UpdateAntiFlingCollisionGuard);
            GuardedStep("ResetExpiredItemFloodWindows", ResetExpiredItemFloodWindows);
            GuardedStep("RefreshMutedPlayers", RefreshMutedPlayers);
            GuardedStep("ExtraDetectorEngine.Tick", Detectors.ExtraDetectorEngine.Tick);
            GuardedStep("NetworkRuleEngine.CheckBypass", Detectors.NetworkRuleEngine.CheckBypass);

            // While a key binding is being captured, everything below is skipped, so the pressed
            // key is not also treated as a hotkey or the menu toggle; the poll tick and threat
            // decay wait until capture ends.
            if (isListeningForKey || configListening != null) return;

            // Overlay and launcher hotkeys are ignored while the search field has focus so typed
            // letters don't fire them, but the menu toggle key below is still checked.
            if (!SearchFieldFocused)
            {
                HandleOverlayHotkeys();
                HandleLauncherHotkey();
            }

            KeyCode toggleKey = ConfigToggleKey != null ? ConfigToggleKey.Value : KeyCode.F2;
            if (Input.GetKeyDown(toggleKey))
            {
                // UpdateCursorState follows every toggle so the cursor stays in step with the
                // menu's visibility.
                ShowUI = !ShowUI;
                UpdateCursorState();
            }

            // The timer is reset to zero rather than reduced by the interval, so any overshoot is
            // dropped: if it reaches 0.23, the next poll comes after another full 0.2 s, not 0.17
            // s.
            pollTimer += Time.deltaTime;
            if (pollTimer >= POLL_INTERVAL)
            {
                pollTimer = 0f;
                // Players are polled first so the scans and ticks that follow work on the current
                // lobby list; disconnected players are cleaned up before the logger tick and the
                // auto-kick pass.
                PollPhotonLobbyPlayers();
                ModScanTick();
                BlacklistTick();
                LobbyDetailTick();
                IdentityTick();
                CleanupDisconnectedPlayers();
                LobbyLogger.Tick();
                // The loop runs over a copy made by ToList, so it is unaffected if Players changes
                // while TryAutoKick runs.
                foreach (PlayerData player in Players.Values.ToList())
                {
                    if (player != null) TryAutoKick(player);
                }
            }

            // Threat decays by 10 points for every full minute since the last decay.
            float now = Time.time;
            // Decay uses Time.time and computes whole minutes from the elapsed time, so it is only
            // applied when a frame gets past the early return, and the minutes passed during a key
            // capture are counted on the next such frame rather than lost.
            foreach (KeyValuePair<int, PlayerData> entry in Players)
            {
                PlayerData player = entry.Value;
                if (player == null || player.ThreatScore <= 0) continue;

                // The first frame that sees a positive score only starts the clock; nothing is
                // removed until a full minute after that.
                if (player.LastDecayTime <= 0f)
                {
                    player.LastDecayTime = now;
                }
                else if (now - player.LastDecayTime >= 60f)
                {
                    // Example: score 35, LastDecayTime 100, now 250 gives 2 steps, so the score
                    // becomes 15 and LastDecayTime moves to 220, keeping the extra 30 seconds
                    // toward the next step; the score never drops below zero.
                    int steps = Mathf.FloorToInt((now - player.LastDecayTime) / 60f);
                    player.ThreatScore = Mathf.Max(0, player.ThreatScore - steps * 10);
                    player.LastDecayTime += steps * 60f;
                }
            }
        }

        /// <summary>
        /// Teardown ends the lobby log session before stopping log capture, and removes the
        /// anti-fling collision changes it holds before the detector engine shuts down.
        /// </summary>
        private void OnDestroy()
        {
            LobbyLogger.EndSession("Plugin unloaded");
            UnityLogCapture.Stop();
            RestoreAllAntiFlingCollisions();
            Detectors.ExtraDetectorEngine.Shutdown();
            if (hueWheelTexture != null) Destroy(hueWheelTexture);
            DestroyHuePickerTextures();
            DestroyRoundedFills();
            if (saturationBrightnessTexture != null) Destroy(saturationBrightnessTexture);
            // Instance is cleared only when it still points at this object, so destroying some
            // other copy leaves the registered instance in place.
            if (Instance == this) Instance = null;
        }

        /// <summary>
        /// Under the Extra Detectors section, each implemented detector id gets an on/off entry
        /// named by the id and a weight entry named "&lt;id&gt; Weight", stored in ConfigDetectors
        /// and ConfigDetectorWeights under that id; assigning through the indexer means a repeated
        /// id replaces the earlier entries instead of throwing.
        /// </summary>
        private void BindDetectorConfig()
        {
            ConfigExtraDetectors = Config.Bind<bool>("Extra Detectors", "Enabled", true,
                "Master switch for the extra detectors (movement, voice and shoving checks).");
            foreach (string id in Detectors.ExtraDetectorCatalog.Implemented)
            {
                ConfigDetectors[id] = Config.Bind<bool>("Extra Detectors", id,
                    Detectors.ExtraDetectorCatalog.DefaultOn(id),
                    Detectors.DetectorIds.DisplayName(id) + " (" + Detectors.DetectorIds.Reliability(id) + "): " + Detectors.ExtraDetectorCatalog.Describe(id));
                // Weights are clamped to 0-1, and the description shown in the config file is
                // built from the detector's display name.
                ConfigDetectorWeights[id] = Config.Bind<float>("Extra Detectors", id + " Weight",
                    Detectors.ExtraDetectorCatalog.DefaultWeight(id),
                    new ConfigDescription("Strength of one " + Detectors.DetectorIds.DisplayName(id) + " flag, 0-1 (a flag is worth 5 points at a low weight and 15 at a higher one). The default is shown.",
                        new AcceptableValueRange<float>(0f, 1f)));
            }
        }

        /// <summary>
        /// A static wrapper so code holding no plugin reference can log through this plugin's
        /// logger; calls made while Instance is null are dropped without error.
        /// </summary>
        internal static void LogExtraInfo(string message)
        {
            Instance?.Logger.LogInfo(message);
        }

        /// <summary>
        /// Same as LogExtraInfo, at warning level.
        /// </summary>
        internal static void LogExtraWarning(string message)
        {
            Instance?.Logger.LogWarning(message);
        }

        // Original checks are opt-in: every one is off by default.
        private void BindOriginalChecksConfig()
        {
            // Entries are stored under check.Key, while the config file shows check.Name; each
            // check gets an on/off entry and a "<Name> Points" entry whose value is clamped to
            // 0-100, starting at the check's DefaultPoints.
            foreach (OriginalCheck check in OriginalChecks)
            {
                ConfigOriginalEnabled[check.Key] = Config.Bind<bool>("Original Checks", check.Name, false,
                    check.Name + ": " + check.Description + " Off by default.");
                ConfigOriginalPoints[check.Key] = Config.Bind<int>("Original Checks", check.Name + " Points", check.DefaultPoints,
                    new ConfigDescription("Danger points one " + check.Name + " flag adds (0-100).",
                        new AcceptableValueRange<int>(0, 100)));
            }
        }
    }
}
