using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using Photon.Pun;
using Photon.Realtime;
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

using BadScoutWatcher.Detectors;

namespace BadScoutWatcher
{
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    public partial class BadScoutWatcherPlugin : BaseUnityPlugin, IInRoomCallbacks
    {
        public const string PluginGUID = "com.custom.peak.badscoutwatcher";
        public const string PluginName = "BadScoutWatcher";
        public const string PluginVersion = "2.0.0";

        // ==================== DETECTION TUNING ====================
        public const float AirborneFlagThresholdSeconds = 10.0f;
        public const float AntiFlingAirborneRecoverySeconds = 5.0f;
        public const float SafeLandingMinFallHeightMeters = 22.0f;
        // Item flooding — tight thresholds so a single rapid burst still trips it.
        public const int ItemFloodTriggerCount = 6;
        public const float ItemFloodRapidWindowSeconds = 0.5f;
        private const float ItemFloodFlagCooldownSeconds = 6f;
        private const int BackpackDataEntryKey = 7;
        // Set while a Photon event is being dispatched, so handlers can identify the real sender.
        public static int CurrentRpcSenderActorNumber;
        // ==========================================================================

        public static BadScoutWatcherPlugin Instance;
        /// <summary>
        /// Polling runs at most five times a second, independent of frame rate.
        /// </summary>
        private const float POLL_INTERVAL = 0.2f;

        // Config — master + per-detector. Updated through Bind in Awake.
        public static ConfigEntry<bool> ConfigExtraDetectors;
        public static ConfigEntry<KeyCode> ConfigToggleKey;
        public static ConfigEntry<Color> ConfigBgColor;
        public static ConfigEntry<Color> ConfigBubbleColor;
        public static ConfigEntry<Color> ConfigHeaderColor;
        public static ConfigEntry<int> ConfigCornerRadius;
        public static ConfigEntry<bool> ConfigAutoKick;
        public static ConfigEntry<int> ConfigAutoKickThreat;
        public static ConfigEntry<bool> ConfigItemDeletion;

        public static ConfigEntry<bool> ConfigShieldEnabled;
        public static ConfigEntry<bool> ConfigAntiFlingEnabled;
        public static ConfigEntry<bool> ConfigOpenOnStartup;

        public static ConfigEntry<bool> ConfigSaveLobbyLogs;
        public static ConfigEntry<bool> ConfigLogUnityMessages;
        public static ConfigEntry<bool> ConfigLogBepInExMessages;

        // WarpPlayer is looked up by reflection. Cache the overload that matches the
        // installed assembly: Vector3 position, bool.
        private static MethodInfo warpPlayerRpcMethod;

        // A locally-owned airborne phase never climbs more than this in one sample.
        internal const float MaxClimbStep = 40f;

        // CheatBlacklist: players who raise any of the blacklist's extra signals get flagged.
        public static ConfigEntry<bool> ConfigBlacklistEnabled;

        // CinematicSuppress: the game cache and detectors suppress flags while the end cutscene /
        // credits run. The field is found by type name, so a renamed field disables it silently.
        private static Type peakHandlerType;
        private static FieldInfo cinematicField;
        private static bool cinematicLookupDone;
        private static UnityEngine.Object peakHandlerObject;
        private static float nextCinematicCheck;
        private static bool cinematicNow;
        private static bool cinematicLogged;
        private const float AfterEndGraceSeconds = 60f;

        // HoverItemNames: items that fly legitimately now carry a long grace window.
        public static ConfigEntry<string> ConfigHoverItemNames;

        private const float HoverGraceSeconds = 15f;
        private const float GliderGraceSeconds = 10f;

        // IdentityChecks: the game now sends a distinct account id for every player.
        public static ConfigEntry<bool> ConfigIdentityChecks;

        private static float nextIdentityScan;

        // ItemTrace: log enough to tell a cheat from a clumsy animation.
        public static ConfigEntry<bool> ConfigItemTrace;

        // FPSLagGrace: spikes and packet loss make movement checks fire on their own.
        private const float LagHitchSeconds = 0.25f;
        private const int HighPingMs = 350;
        private const float LagGraceSeconds = 2f;
        private static float lastUpdateRealtime;

        private const float SustainedWindowSeconds = 10f;

        // Item spawning is sometimes legitimate — campfires, arrow crafting and cooking can each
        // produce this many items of one type in a few seconds, so the limit is higher than for
        // movement checks.
        private const int SustainedSameItemCount = 12;

        // Mod scan (ModScan): list the mods each player loaded, and know which of them are
        // cheat mods.

        // ModScan is the whole mods tab: the scan itself, the public mod switch, and the
        // cheat-mod detection.
        public static ConfigEntry<bool> ConfigModScan;

        private static bool knownModsLoaded;

        // ModShare: the BSW line in a player's name space.

        private const string ShareKey = "BSW";
        // The whole Nickname would spill into the enlarged field; trim it.
        private const int MaxSharedChars = 900;
        private static float nextPublishAt;
        public static ConfigEntry<bool> ConfigShareMods;
        private static bool modMapsBuilt;
        private static GUIStyle modLineStyle;
        private static GUIStyle modTitleStyle;

        private const int MaxUnknownSignals = 24;
        public static ConfigEntry<bool> ConfigReportCheatMods;

        private static bool hostListShapeLogged;
        private static GUIStyle modButtonStyle;
        private static GUIStyle modButtonOpenStyle;
        private const int ModButtonHeight = 22;

        // Each pane remembers its own scroll position.
        private static bool modPagePlaced;
        private static Vector2 modPageScroll;

        // One OR group can match out of several mods. This prefix says "pick any, but all are needed".

        private const string GroupPrefix = "one of: ";
        public static ConfigEntry<bool> ConfigBlockUnauthorizedRpcs;
        public static ConfigEntry<bool> ConfigAutoKickCheatMods;
        public static ConfigEntry<string> ConfigAutoKickAction;
        public static ConfigEntry<string> ConfigBlacklistAction;

        // Cheat mods are kicked as soon as they are reported — no grace period: in a client
        // session the RPC handler wins the polling race and the flag beats the mods list.
        public static ConfigEntry<bool> ConfigBlockUnidentifiedRpcs;
        public static ConfigEntry<bool> ConfigFreezeCameraInMenu;

        private static float nextCheatModKickCheck;

        private Vector2 scrollPos;
        private int pickerTarget; // 0 = position, 1 = text, 2 = banner text, 3 = background, 4 = banner background, 5 = banner accent, 6 = header, 7 = menu background, 8 = menu accent, 9 = score text, 10 = title
        private float pickerHue;
        private float pickerSaturation;
        private float pickerBrightness;
        private Texture2D hueWheelTexture;
        private Texture2D saturationBrightnessTexture;
        #region Launcher UI
        public static ConfigEntry<bool> ConfigLauncherEnabled;
        public static ConfigEntry<KeyCode> ConfigLauncherKey;
        public static ConfigEntry<float> ConfigLauncherX;
        public static ConfigEntry<float> ConfigLauncherY;
        private static bool listeningLauncherKey;
        private const float LauncherWidth = 54f;
        private const float LauncherHeight = 28f;
        private const float LauncherMargin = 12f;
        private const float LauncherDragThreshold = 4f;
        private static bool launcherPositionLoaded;
        private static bool launcherPressed;
        private static bool launcherDragging;
        private static Vector2 launcherGrabOffset;
        private static Vector2 launcherPressStart;
        private static GUIStyle launcherStyle;
        private static GUIStyle rowNameStyle;
        private static GUIStyle rowTagStyleCache;
        private static GUIStyle rowTextSource;

        // OverlayFit: lobby and log pages scale with the menu size above this width,
        // so the overlay never grows past what the game screen can hold.
        private static float lobbyContentWidth;

        // Log page (Monitor > Log): the live plugin.log behind the overlay.
        // Reads are tail-only and refreshed once a second.
        // The page also lists LobbyLogs folders: a log left by a previous game is read
        // from its file back.

        private const int LogMaxLines = 150;
        private const int LogMaxChars = 9000;
        private const int LogReadBytes = 96 * 1024;
        private static int logFolderIndex;
        private static int logFileIndex;
        private static int logShownLines;
        private static float logNextRefresh;
        private static GUIStyle logTextStyle;
        private static GUIStyle logTextSource;

        // Platform icon for Steam lines: white multiplies the Valve sprite unchanged,
        // rebuilt only when the platform card itself changes.
        private const int PlatformIconPixels = 64;

        private static Texture2D platformPlate;
        #endregion
        #region Public Lobby Player Overlay Config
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
        private const float OverlayWidth = 250f;
        private const float OverlayRowHeight = 24f;
        private const float OverlayHeaderHeight = 30f;
        private const float OverlayPadding = 8f;
        private const float OverlayBannerGap = 14f;
        private const int OverlayMaxRows = 10;
        private const float OverlayDefaultX = 20f;
        private const float OverlayDefaultY = 175f;
        private static bool overlayPositionLoaded;
        private static GUIStyle overlayHeaderStyle;
        private static GUIStyle overlayScoreStyle;
        private static GUIStyle overlayNameStyle;
        private static int overlayHiddenCount;
        private static bool overlaySavePending;

        // Which Menu Settings page is shown; kept across opening and closing the window.
        private static int settingsCategory;

        // PanelRedesign: sliders stack label above slider instead of side by side, and
        // the name field drops its inline label for a faint placeholder inside.

        private static bool sliderStacked;

        // SliderValueInput: a dragged slider shows its number as a text box; the element
        // that caught the manual edit keeps focus until another slider is dragged.

        private static GUIStyle sliderLabelStyle;
        private static GUIStyle sliderValueStyle;
        private static GUIStyle sliderValueSource;
        private static string sliderEditKey;
        private static int sliderEditStartFrame;
        private const string SliderEditControl = "BswSliderValueEdit";
        #endregion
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

        private bool stylesDirty = true;
        private static GUIStyle toggleBoxStyle;
        private static GUIStyle toggleLabelStyle;

        // Lobby log detail. Every mute/trust, modded lobby, per-event hook reason
        // and the share-limit lines are recorded while this is on (default on). Off throws the
        // queued lobby's records away (LogPurge); the connection summary always stays.
        public static ConfigEntry<bool> ConfigLogDetail;

        // Log item/backpack events: who holds what and which item changed hands,
        // decoded from a shadow of the game's raw item traffic. On by default. Off only stops
        // NEW captures (the game keeps sending the same traffic) and discards a curious lobby
        // event log; the rest of the lobby log keeps recording.
        public static ConfigEntry<bool> ConfigLogItemEvents;

        // Lobby diagnostics: one snapshot line per minute and lag episode counters.
        private static float nextSnapshotAt;
        private static bool lastLagState;
        private static int lagEpisodes;
        private static int lagByPing;

        // Page language (Options > Page Style). English fallback; empty key = English.
        public static ConfigEntry<string> ConfigLanguage;

        public static ConfigEntry<float> ConfigTextScale;

        public static ConfigEntry<float> ConfigMenuSize;

        // Game font swapped onto created styles.
        private static Font skinFontBackup;

        private static GUIStyle menuLabelStyle;

        // StyledTextField: an editable field dressed like the pill (for Nickname).
        private static GUIStyle menuFieldStyle;

        // Language menu: a pill in the launcher strip with its own small page.
        private static GUIStyle languageBase;

        private static GUIStyle languageChipSource;
        private static GUIStyle languagePillStyle;
        private static GUIStyle languagePillOpenStyle;

        private static GUIStyle languageTitleStyle;
        private static bool languagePageOpen;
        private static bool languagePagePlaced;
        private static Vector2 languagePageScroll;

        // Names tinted by service; ids can be hidden.
        public static ConfigEntry<bool> ConfigColoredNames;

        public static ConfigEntry<bool> ConfigHideIds;

        private void Awake()
        {
            Instance = this;
            ConfigToggleKey = Config.Bind("General", "ToggleKey", KeyCode.F2, "Keybind to toggle the UI overlay.");
            ConfigOpenOnStartup = Config.Bind("General", "OpenOnStartup", true, "Open the UI automatically when the game starts.");
            ConfigBgColor = Config.Bind("UI Theme", "BackgroundColor", new Color(0.1f, 0.1f, 0.12f, 0.95f), "Window background color.");
            ConfigBubbleColor = Config.Bind("UI Theme", "BubbleColor", new Color(0.18f, 0.18f, 0.22f, 0.9f), "Item bubble/box background color.");
            ConfigHeaderColor = Config.Bind("UI Theme", "HeaderColor", new Color(0.25f, 0.25f, 0.3f, 1f), "Top header color.");
            ConfigCornerRadius = Config.Bind("UI Theme", "CornerRadius", 8, "Corner roundness radius (px).");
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
            ConfigAutoKick = Config.Bind("Host Rules", "AutoKick", true,
                "When you host, kick players the evidence clearly marks as cheating (never trusted players, never while the lobby is lagging). Rules: a forced run end; two proof-level violations; two item floods; one proof-level violation plus 60% threat; or threat at AutoKickThreat from at least 3 flags by at least 2 different checks.");
            // The accepted range keeps the kick threshold between 60 and 100 percent.
            ConfigAutoKickThreat = Config.Bind("Host Rules", "AutoKickThreat", 100,
                new ConfigDescription("Threat % at which a player with flags from several different checks is auto-kicked.",
                    new AcceptableValueRange<int>(60, 100)));
            ConfigItemDeletion = Config.Bind("Host Rules", "DeleteItems", true,
                "Remove the items created during an item flood after the player is flagged. The host removes them for everyone; clients remove them from their own game only.");
            ConfigShieldEnabled = Config.Bind("Protection", "ShieldEnabled", true,
                "Reject malformed incoming RPCs and warn about unusually high RPC rates without dropping valid game RPCs.");
            ConfigAntiFlingEnabled = Config.Bind("Protection", "AntiFlingEnabled", false,
                "Ignore fling collisions and recover after 5 seconds of suspected fling airtime.");
            ConfigSaveLobbyLogs = Config.Bind("Logging", "SaveLobbyLogs", true,
                "Save a log of each lobby (joins, leaves, flags, kicks, mute/trust) as BSWLogs.log in its own folder under BepInEx/BSWLobbyLogs.");
            ConfigLogUnityMessages = Config.Bind("Logging", "LogUnityMessages", true,
                "Save a separate UnityLogs.log in each lobby's folder under BepInEx/BSWLobbyLogs with Unity errors and Photon/RPC messages (for example \"Received RPC ... does not exist\" or a prefab that could not be loaded). Only first lines are kept, with no stack traces or account ids, and nothing is captured outside a lobby.");
            ConfigLogBepInExMessages = Config.Bind("Logging", "LogBepInExMessages", true,
                "Save a separate BepInExLogs.log in each lobby's folder under BepInEx/BSWLobbyLogs with everything BepInEx logged (all mods) while you were in the lobby, with account ids removed. The full BepInEx/LogOutput.log is not changed.");
            UnityLogCapture.Start();
            BindDetectorConfig();
            // ShowUI follows OpenOnStartup only once that entry is bound, and the cursor is then
            // synced to it.
            if (ConfigOpenOnStartup != null) ShowUI = ConfigOpenOnStartup.Value;
            UpdateCursorState();

            this.Logger.LogInfo($"{PluginName} v{PluginVersion} loaded!");

            try
            {
                Harmony harmony = new Harmony(PluginGUID);
                int patched = 0;
                int failed = 0;
                foreach (var type in AccessTools.GetTypesFromAssembly(Assembly.GetExecutingAssembly()))
                {
                    // Only types marked with HarmonyPatch are processed. Each is patched on its
                    // own, so one failing patch is skipped and the rest still apply.
                    if (type.GetCustomAttributes(typeof(HarmonyPatch), true).Length == 0)
                    {
                        continue;
                    }
                    try
                    {
                        harmony.CreateClassProcessor(type).Patch();
                        patched++;
                    }
                    catch (Exception patchEx)
                    {
                        failed++;
                        this.Logger.LogError($"Patch {type.Name} failed and was skipped: {patchEx.Message}");
                    }
                }
                this.Logger.LogInfo($"Harmony patches registered: {patched} applied, {failed} failed.");
            }
            catch (Exception e)
            {
                // Reached only when Harmony itself or the type scan fails, not when a single patch
                // fails.
                this.Logger.LogError($"Harmony patching error: {e}");
            }
        }

        // Run one Update step, catching anything it throws. A single broken step should cost
        // that step a frame, not stop the whole watcher until the game restarts.
        private void GuardedStep(string name, Action step)
        {
            try
            {
                step();
            }
            catch (Exception e)
            {
                // The key combines step name, exception type and message. A failure that repeats
                // every frame is logged once, but a message that changes each time is logged each
                // time.
                if (loggedStepErrors.Add(name + e.GetType().Name + e.Message))
                    this.Logger.LogError($"Update step '{name}' failed (logged once): {e}");
            }
        }

        private void Update()
        {
            // These steps run every frame, before the key-listening check, so detection and
            // anti-fling keep working while a key is being rebound.
            GuardedStep("UpdateLagState", UpdateLagState);
            GuardedStep("UpdateLocalAntiFlingRecovery", UpdateLocalAntiFlingRecovery);
            GuardedStep("UpdateAntiFlingCollisionGuard", UpdateAntiFlingCollisionGuard);
            GuardedStep("ResetExpiredItemFloodWindows", ResetExpiredItemFloodWindows);
            GuardedStep("RefreshMutedPlayers", RefreshMutedPlayers);
            GuardedStep("ExtraDetectorEngine.Tick", BadScoutWatcher.Detectors.ExtraDetectorEngine.Tick);
            GuardedStep("NetworkRuleEngine.CheckBypass", BadScoutWatcher.Detectors.NetworkRuleEngine.CheckBypass);

            // Returning here while a key is being rebound also skips hotkeys, polling and score
            // decay until listening ends.
            if (isListeningForKey) return;

            // Hotkeys still work when the launcher is hidden.
            HandleOverlayHotkeys();
            HandleLauncherHotkey();

            KeyCode activeKey = ConfigToggleKey != null ? ConfigToggleKey.Value : KeyCode.F2;
            if (Input.GetKeyDown(activeKey))
            {
                ShowUI = !ShowUI;
                UpdateCursorState();
            }

            pollTimer += Time.deltaTime;
            // The timer is reset rather than reduced by the interval, so a long frame runs the
            // poll once and drops the overshoot.
            if (pollTimer >= POLL_INTERVAL)
            {
                pollTimer = 0f;
                PollPhotonLobbyPlayers();
                ModScanTick();
                BlacklistTick();
                LobbyDetailTick();
                IdentityTick();
                CleanupDisconnectedPlayers();
                LobbyLogger.Tick();
                // Iterating a copy keeps the loop valid if TryAutoKick changes Players while it
                // runs.
                foreach (var player in System.Linq.Enumerable.ToList(Players.Values))
                    if (player != null) TryAutoKick(player);
            }

            // Score decay: every 60 s a remaining score steps back 10 points.
            float now = Time.time;
            foreach (var entry in Players)
            {
                var p = entry.Value;
                if (p == null || p.ThreatScore <= 0)
                    continue;
                // A zero or negative LastDecayTime means the decay clock has not started. The
                // first frame with a positive score starts it, so the first step comes 60 s later.
                if (p.LastDecayTime <= 0f)
                {
                    p.LastDecayTime = now;
                    continue;
                }
                if (now - p.LastDecayTime >= 60f)
                {
                    // Only whole minutes count. With 150 s elapsed and a score of 35, steps is 2,
                    // the score drops to 15, and LastDecayTime moves on by 120 s. The 30 s left
                    // over then counts toward the next step instead of being lost. The score never
                    // goes below 0.
                    int steps = UnityEngine.Mathf.FloorToInt((now - p.LastDecayTime) / 60f);
                    p.ThreatScore = UnityEngine.Mathf.Max(0, p.ThreatScore - steps * 10);
                    p.LastDecayTime += steps * 60f;
                }
            }
        }

        private void OnDestroy()
        {
            LobbyLogger.EndSession("Plugin unloaded");
            UnityLogCapture.Stop();
            RestoreAllAntiFlingCollisions();
            BadScoutWatcher.Detectors.ExtraDetectorEngine.Shutdown();
            if (hueWheelTexture != null)
                UnityEngine.Object.Destroy(hueWheelTexture);
            if (saturationBrightnessTexture != null)
                UnityEngine.Object.Destroy(saturationBrightnessTexture);
            // Cleared only if this is the live instance, so destroying a second copy does not wipe
            // the active one.
            if (Instance == this)
                Instance = null;
        }

        private void BindDetectorConfig()
        {
            ConfigExtraDetectors = Config.Bind("Extra Detectors", "Enabled", true,
                "Master switch for the extra detectors (movement, voice and shoving checks).");
            foreach (string id in BadScoutWatcher.Detectors.ExtraDetectorCatalog.Implemented)
            {
                // Each implemented detector gets its own switch and its own weight, both keyed by
                // detector id, with the weight held to 0-1.
                ConfigDetectors[id] = Config.Bind("Extra Detectors", id,
                    BadScoutWatcher.Detectors.ExtraDetectorCatalog.DefaultOn(id),
                    BadScoutWatcher.Detectors.DetectorIds.DisplayName(id) + " ("
                    + BadScoutWatcher.Detectors.DetectorIds.Reliability(id) + "): "
                    + BadScoutWatcher.Detectors.ExtraDetectorCatalog.Describe(id));
                ConfigDetectorWeights[id] = Config.Bind("Extra Detectors", id + " Weight",
                    BadScoutWatcher.Detectors.ExtraDetectorCatalog.DefaultWeight(id),
                    new ConfigDescription(
                        "Strength of one " + BadScoutWatcher.Detectors.DetectorIds.DisplayName(id)
                        + " flag, 0-1 (a flag is worth 5 points at a low weight and 15 at a higher one). The default is shown.",
                        new AcceptableValueRange<float>(0f, 1f)));
            }
        }

        internal static void LogExtraInfo(string message)
        {
            // Before Awake or after OnDestroy clears Instance, the message is dropped.
            Instance?.Logger.LogInfo(message);
        }

        internal static void LogExtraWarning(string message)
        {
            Instance?.Logger.LogWarning(message);
        }

        private void BindOriginalChecksConfig()
        {
            foreach (OriginalCheck check in OriginalChecks)
            {
                // Every original check is bound off by default, with its points held to 0-100.
                ConfigOriginalEnabled[check.Key] = Config.Bind(
                    "Original Checks",
                    check.Name,
                    false,
                    check.Name + ": " + check.Description + " Off by default.");
                ConfigOriginalPoints[check.Key] = Config.Bind(
                    "Original Checks",
                    check.Name + " Points",
                    check.DefaultPoints,
                    new ConfigDescription(
                        "Danger points one " + check.Name + " flag adds (0-100).",
                        new AcceptableValueRange<int>(0, 100)));
            }
        }

        // FlagPlayer for the original checks, with the same suppression rules as detectors.
        internal static void FlagOriginal(string key, int actorNum, string name, string id,
            string detector, string severity, string desc)
        {
            ConfigEntry<bool> toggle;
            // A check with no config entry counts as enabled; only an entry set to false
            // suppresses it.
            if (ConfigOriginalEnabled.TryGetValue(key, out toggle) && toggle != null && !toggle.Value)
                return;
            // A Hover Item is an in-game movement item that lifts the player; the original
            // airborne checks read that lift as flying, so hover-item holders are skipped.
            if (key == "Airborne" || key == "Landing")
            {
                if (HasHoverItem(actorNum))
                    return;
                // Loadout is recorded for airborne and landing flags that pass the hover-item
                // check, before the cutscene, lag and warp checks can still drop them.
                LogLoadout(actorNum, detector);
            }
            // Item floods bypass the cutscene, lag and warp suppression below, since those
            // conditions only distort movement samples.
            if (key != "ItemFlood")
            {
                // A ping spike makes our position samples arrive late, which the movement checks
                // turn into records, fast moves and height changes. The end cutscene makes still
                // players look airborne. Neither is cheating.
                if (IsEndCutscene()) { LogSkip(actorNum, detector, "the ending cutscene / credits is playing"); return; }
                if (IsLagging()) { LogSkip(actorNum, detector, "the lobby is lagging (high ping or a game hitch)"); return; }

                // A warp teleports the body, so the movement checks read the jump as flying.
                if (ExtraDetectorEngine.TeleportedRecently(actorNum, 1.5)) { LogSkip(actorNum, detector, "they warped / were revived a moment ago"); return; }
            }
            int points = 0;
            // Default points come from the check whose key matches, and a config entry replaces
            // them when present. Zero or fewer points turn the flag into a no-op.
            foreach (OriginalCheck check in OriginalChecks) if (check.Key == key) points = check.DefaultPoints;
            ConfigEntry<int> pointsConfig;
            if (ConfigOriginalPoints.TryGetValue(key, out pointsConfig) && pointsConfig != null) points = pointsConfig.Value;
            if (points <= 0) return;
            FlagPlayer(actorNum, name, id, detector, severity, desc, points, false);
        }

        private static void CallWarpPlayerRpc(Character character, Vector3 position)
        {
            // The exact (Vector3, bool) overload is tried first. The fallback looks up
            // WarpPlayerRPC by name alone, which throws if that name has several overloads. Only a
            // found method is cached, so a failed lookup is repeated on every call.
            if (warpPlayerRpcMethod == null)
                warpPlayerRpcMethod = typeof(Character).GetMethod("WarpPlayer",
                        BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public,
                        null, new Type[] { typeof(Vector3), typeof(bool) }, null)
                    ?? typeof(Character).GetMethod("WarpPlayerRPC",
                        BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (warpPlayerRpcMethod == null) return;
            ParameterInfo[] parameters = warpPlayerRpcMethod.GetParameters();
            object[] args = new object[parameters.Length];
            // Arguments are filled by position for whichever method was found: 0 gets the
            // position, 1 gets false, and any later parameter gets its type's default (zero-like
            // for value types, null otherwise). This way Invoke always receives the right count.
            for (int i = 0; i < args.Length; i++)
            {
                Type parameterType = parameters[i].ParameterType;
                if (i == 0)
                    args[i] = position;
                else if (i == 1)
                    args[i] = false;
                else
                    args[i] = parameterType.IsValueType ? Activator.CreateInstance(parameterType) : null;
            }
            warpPlayerRpcMethod.Invoke(character, args);
        }

        private static void UpdateAirborneSnapbacks(bool enabled)
        {
            foreach (PlayerData p in Players.Values)
            {
                if (p == null || !p.AirborneSnapbackActive) continue;
                // A player whose character cannot be resolved cannot be warped, so the snapback is
                // dropped.
                Character character = ResolvePlayerCharacter(p.PlayerComponent);
                if (character == null)
                {
                    p.AirborneSnapbackActive = false;
                    continue;
                }
                try
                {
                    bool grounded;
                    // A snapback ends once it has been applied, the character is no longer warping
                    // and the game reports it grounded. The whole airborne phase is then reset, so
                    // the landing does not carry over into a new phase.
                    if (p.AirborneSnapbackApplied && !character.warping && p.PlayerComponent != null
                        && TryGetPeakGrounded(p.PlayerComponent, out grounded) && grounded)
                    {
                        p.AirborneSnapbackActive = false;
                        p.AirborneSnapbackApplied = false;
                        p.AirborneSnapbackWarned = false;
                        p.AirborneStartedAt = -1f;
                        p.AirborneTimer = 0f;
                        continue;
                    }
                    if (enabled)
                    {
                        // Only the host moves another player's character; a client only warps its
                        // own. A snapback for a remote player is therefore dropped on a client.
                        if (!character.IsLocal && !PhotonNetwork.IsMasterClient)
                        {
                            p.AirborneSnapbackActive = false;
                            p.AirborneSnapbackApplied = false;
                            p.AirborneSnapbackWarned = false;
                            continue;
                        }
                        // Applied is set after the single warp, so each snapback warps once rather
                        // than on every tick while it waits for grounding. The host sends the RPC
                        // to all, so every client moves the character to the same position.
                        if (!p.AirborneSnapbackApplied)
                        {
                            if (character.IsLocal)
                            {
                                CallWarpPlayerRpc(character, p.AirborneSnapbackPosition);
                            }
                            else
                            {
                                // Without a PhotonView the method is invoked on this game's copy
                                // of the character only.
                                PhotonView view = character.photonView;
                                if (view != null)
                                    view.RPC("WarpPlayerRPC", RpcTarget.All, new object[] { p.AirborneSnapbackPosition, false });
                                else
                                    CallWarpPlayerRpc(character, p.AirborneSnapbackPosition);
                            }
                            p.AirborneSnapbackApplied = true;
                        }
                    }
                    else
                    {
                        // With the protection switched off, pending snapbacks are cancelled
                        // instead of left waiting.
                        p.AirborneSnapbackActive = false;
                        p.AirborneSnapbackApplied = false;
                        p.AirborneSnapbackWarned = false;
                    }
                }
                catch
                {
                    // Any failure, including a failed reflective warp, stops this snapback. The
                    // other snapback fields keep their values.
                    p.AirborneSnapbackActive = false;
                }
            }
        }

        private static float CurrentAirborneHeight(PlayerData p)
        {
            // Climb height counts only when a ground reference exists (NaN means none) and a peak
            // was sampled (negative infinity means none). Ground 10 and peak 31 give 21. A floor
            // peak of 18 leaves the result at 21, since the larger of the two wins.
            float climb = (!float.IsNaN(p.GroundRefY) && !float.IsNegativeInfinity(p.ClimbPeakY))
                ? Mathf.Max(0f, p.ClimbPeakY - p.GroundRefY)
                : 0f;
            return Mathf.Max(climb, p.FloorHeightPeak);
        }

        private static string AirborneText(PlayerData p, bool total = false)
        {
            bool flagged = p.AirborneFlagSeconds > 0f;
            float seconds = flagged ? p.AirborneFlagSeconds : p.AirborneTimer;
            // Once flagged, the text shows the values frozen at flag time. A negative flag height
            // means none was stored, so the live height is shown instead.
            float height = flagged && p.AirborneFlagHeight >= 0f ? p.AirborneFlagHeight : CurrentAirborneHeight(p);
            return string.Format("Airborne {0:F1} s, no ground contact; {1:F1} m", seconds, height);
        }

        internal static void SampleAirborneHeight(PlayerData p, bool airborne)
        {
            // Landing clears the floor peak and sets the current reading to -1, the "no sample"
            // mark, so the next airborne phase builds its peak from zero.
            if (!airborne)
            {
                p.FloorHeightPeak = 0f;
                p.FloorHeightNow = -1f;
                return;
            }
            float now = Time.time;
            // Floor height is read at most once every 0.25 s per player. A read that throws leaves
            // the previous values in place.
            if (now - p.FloorSampledAt < 0.25f) return;
            p.FloorSampledAt = now;
            try
            {
                object data;
                object extra;
                if (p.PlayerComponent == null || !TryGetCharacterData(p.PlayerComponent, out data, out extra)) return;
                Character character = data as Character;
                // The object cast compares the reference only, bypassing Unity's overloaded
                // equality; it stops data that is not a Character.
                if ((object)character == null) return;
                float height = GameSampler.HeightAboveFloor(character);
                p.FloorHeightNow = height;
                if (height > p.FloorHeightPeak) p.FloorHeightPeak = height;
            }
            catch
            {
            }
        }

        private static void RestartAirClock(PlayerData p)
        {
            // Moves the phase start forward by the time already counted, so the start stays in
            // line with the restarted clock. For example, a start of 100 with 4 s on the timer
            // becomes 104 with 0 s. A negative start means no phase is open and is left alone.
            if (p.AirborneStartedAt >= 0f) p.AirborneStartedAt += p.AirborneTimer;
            p.AirborneTimer = 0f;
        }
    }
}
