/*
 * Plays the UI scenarios from the host example and reads back two things: screens printed into the
 * output, cut out by Screen, and the saved config file, parsed by Setting. A screen lists drawn
 * elements (windows, labels, buttons, toggles, fields, textures) with positions and sizes, so the
 * assertions pin both wording and layout. The last two tests call private static helpers of the
 * plugin by reflection, to check the hex parser and the overlay tier colours directly.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace BadScoutWatcher.Tests
{
    /// <summary>
    /// Hotkeys, the menu, the overlay, the banner and the launcher, each run as a user would from
    /// the host example (Scenarios/Ui*.txt), then the rules the controls rest on.
    /// </summary>
    public class UiTests
    {
        /// <summary>
        /// The file under BepInEx/config that Setting reads.
        /// </summary>
        private const string ConfigFile = "com.custom.peak.badscoutwatcher.cfg";

        /// <summary>The text between "echo NAME" and the end of the screen printed after it.</summary>
        private static string Screen(HostRun run, string name)
        {
            // The name is searched with its trailing newline, so that for example JUMP does not
            // match the start of JUMP2. Ordinal comparison keeps culture rules out, and only the
            // first occurrence counts.
            int at = run.Output.IndexOf(name + "\n", StringComparison.Ordinal);
            Assert.True(at >= 0, "no " + name + " in the output:\n" + run.Output);
            // The end marker is searched from the name onward; if none follows, the slice runs to
            // the end of the output.
            int end = run.Output.IndexOf("--- end screen ---", at, StringComparison.Ordinal);
            return run.Output.Substring(at, (end < 0 ? run.Output.Length : end) - at);
        }

        /// <summary>The value of KEY in [SECTION] of the plugin's config file.</summary>
        private static string Setting(HostRun run, string section, string key)
        {
            string text = run.Read("BepInEx/config", ConfigFile);
            int start = text.IndexOf("[" + section + "]", StringComparison.Ordinal);
            Assert.True(start >= 0, "no section " + section);
            // The section ends at the next line starting with '['; the last section runs to the
            // end of the file.
            int next = text.IndexOf("\n[", start + 1, StringComparison.Ordinal);
            string body = next < 0 ? text.Substring(start) : text.Substring(start, next - start);
            // Multiline makes ^ and $ match per line. The key is escaped because keys such as
            // "TopLineEffect Effect" contain spaces and could contain regex characters. The value
            // is everything after " = " on that line.
            Match m = Regex.Match(body, "^" + Regex.Escape(key) + " = (.*)$", RegexOptions.Multiline);
            Assert.True(m.Success, "no " + section + "/" + key);
            // Trim removes spaces and any carriage return left before $ by Windows line endings.
            return m.Groups[1].Value.Trim();
        }

        [Fact]
        public void HotkeysToggleMenuBannerOverlayLauncherAndKeyCaptureIsSaved()
        {
            HostRun run = HostRun.Start("UiHotkeys");
            Assert.Contains("scenario done", run.Output);
            // The rebound toggle key, the cleared banner key and the new launcher key must all be
            // saved, along with each feature's on or off state.
            Assert.Equal("F5", Setting(run, "General", "ToggleKey"));
            Assert.Equal("None", Setting(run, "Keybinds", "ToggleBanner"));
            Assert.Equal("L", Setting(run, "Keybinds", "ToggleLauncher"));
            Assert.Equal("false", Setting(run, "Banner", "Enabled"));
            Assert.Equal("true", Setting(run, "Overlay", "Enabled"));
            Assert.Equal("true", Setting(run, "Launcher", "Enabled"));
            Assert.Contains("F5 to hide", Screen(run, "KEYS-BOUND"));
            // Only lines starting with "cursor " are kept; the three cursor states must appear in
            // exactly this order and number.
            string[] cursor = run.Output.Split('\n').Where(l => l.StartsWith("cursor ")).ToArray();
            Assert.Equal(new[] { "cursor visible=False lockState=Locked", "cursor visible=False lockState=Locked", "cursor visible=True lockState=None" }, cursor);
            // Menu closed, overlay ("[" earlier) off and launcher toggled off by L: nothing drawn.
            Assert.DoesNotContain("window", Screen(run, "MENU-CLOSED"));
            // Typing fills and focuses the search field with no matches, and clicking elsewhere
            // removes the focus but keeps the text.
            Assert.Contains("field \"abc\"", Screen(run, "TYPED"));
            Assert.Contains("[focused]", Screen(run, "TYPED"));
            Assert.Contains("No results", Screen(run, "TYPED"));
            Assert.DoesNotContain("[focused]", Screen(run, "CLICKED-AWAY"));
            Assert.Contains("field \"abc\"", Screen(run, "CLICKED-AWAY"));
        }

        [Fact]
        public void HeaderShowsTitleButtonsTabsAndFooterAndCloses()
        {
            HostRun run = HostRun.Start("UiHeader");
            string lobby = Screen(run, "LOBBY-PAGE");
            Assert.Contains("label \"BadScoutWatcher\"", lobby);
            Assert.Contains("button \"Language\"", lobby);
            Assert.Contains("button \"X\"", lobby);
            Assert.Contains("Remote sync", lobby);
            // The footer shows the version and the current toggle key.
            Assert.Contains("v2.0.2  ·  F2 to hide", lobby);
            Assert.Contains("Search...", Screen(run, "SETTINGS-PAGE"));
            Assert.Contains("button \"Config\"", Screen(run, "SETTINGS-PAGE"));
            Assert.Contains("Reset category", Screen(run, "CONFIG-PAGE"));
            // The menu is printed as window "#8888" (see the UISIZE check), so its absence means
            // the menu closed.
            Assert.DoesNotContain("#8888", Screen(run, "CLOSED"));
        }

        [Fact]
        public void LobbyWatchCardsAreOrderedAndEachButtonWorks()
        {
            HostRun run = HostRun.Start("UiLobbyWatch");
            string cards = Screen(run, "CARDS");
            // Everything before the menu window is cut off, so the order check below looks only
            // inside it.
            cards = cards.Substring(cards.IndexOf("#8888", StringComparison.Ordinal));
            // Host first, then the flagged player; the platform shows as its text tag.
            Assert.True(cards.IndexOf("\"Me\"", StringComparison.Ordinal) < cards.IndexOf("label \"Bob\"", StringComparison.Ordinal));
            Assert.Contains("[TRUSTED]", cards);
            Assert.Contains("toggle \"History (1)\"", cards);
            // The first line holding "History (1)" must be a toggle that is on.
            Assert.Contains("[on]", cards.Split('\n').First(l => l.Contains("History (1)")));
            Assert.Contains("Mods  ·  Bob", Screen(run, "MODS"));
            Assert.Contains("[Windows]", Screen(run, "KICKED"));
            string log = run.LobbyLog;
            // Each button press leaves its own log line, in the lobby log's fixed column format.
            foreach (string line in new[] { "MUTE     Bob (actor 4) muted", "TRUST    Bob (actor 4) trusted", "TRUST    Bob (actor 4) untrusted",
                "MUTE     Bob (actor 4) unmuted", "KICK     Bob (actor 4)", "BAN      Ann (actor 3)", "BLACKLIST added Cid" })
                Assert.Contains(line, log);
            // Blacklisted players are stored as P|id|name| lines; mods are stored as M|name lines,
            // as in the mods page test.
            Assert.Contains("P|76561190000000004|Cid|", run.Read("BepInEx/config", "BadScoutWatcher.blacklist.txt"));
        }

        [Fact]
        public void ModsPageListsAPlayersModsAndBlacklistsOne()
        {
            HostRun run = HostRun.Start("UiModsPage");
            string page = Screen(run, "MODS");
            Assert.Contains("2 identified", page);
            Assert.Contains("•  SuperFly", page);
            Assert.Contains("•  MoreHatsVersion", page);
            Assert.Contains("M|MoreHatsVersion", run.Read("BepInEx/config", "BadScoutWatcher.blacklist.txt"));
            Assert.Contains("blacklisted mod: MoreHatsVersion", Screen(run, "MOD-BLACKLISTED"));
        }

        [Fact]
        public void EverySettingsTabChangeLandsInTheConfigAndTakesEffect()
        {
            HostRun run = HostRun.Start("UiSettingsTabs");
            Assert.Contains("scenario done", run.Output);
            // General: the heading Reset put the toggle back, the text size Reset the size.
            Assert.Equal("true", Setting(run, "Customize", "ColoredNames"));
            Assert.Equal("1", Setting(run, "Customize", "TextScale"));
            Assert.Equal("false", Setting(run, "Launcher", "Enabled"));
            // Privacy and Rules.
            Assert.Equal("true", Setting(run, "Privacy", "StreamerMode"));
            Assert.Equal("true", Setting(run, "Protection", "AntiFlingEnabled"));
            Assert.Contains("\"Player 2\"", Screen(run, "PRIVACY"));
            // Extra Detectors: Disable all, Enable all, one switch off, Test banner.
            Assert.Contains("toggle \"Fling (Strong)\" @58,290 130x24 [off]", Screen(run, "DISABLED"));
            Assert.Equal("false", Setting(run, "Extra Detectors", "Teleport"));
            Assert.Equal("true", Setting(run, "Extra Detectors", "Fling"));
            Assert.Contains("Test warning", Screen(run, "TESTBANNER"));
            // Customize: roundness, opacity, effect, hue ring, swatch, hex (a bad one first), UI size.
            Assert.Equal("10", Setting(run, "UI Theme", "CornerRadius"));
            Assert.Equal("0.5", Setting(run, "Opacity", "BannerBackground"));
            Assert.Equal("Color cycle", Setting(run, "UI Theme", "TopLineEffect Effect"));
            // Both colours set along the way show up in the output. The bad hex is rejected,
            // leaving the field at #FFFFFF, and the colour finally saved is B51A68FF.
            Assert.Contains("TopLineColor = 93F233FF", run.Output);
            Assert.Contains("TopLineColor = FFFFFFFF", run.Output);
            Assert.Contains("field \"#FFFFFF\"", Screen(run, "BADHEX"));
            Assert.Equal("B51A68FF", Setting(run, "UI Theme", "TopLineColor"));
            Assert.Equal("1.2", Setting(run, "Customize", "MenuSize"));
            // The window size pinned here is the one drawn at the saved MenuSize of 1.2.
            Assert.Contains("window \"#8888\" @40,40 600x480", Screen(run, "UISIZE"));
            // A saved text size of 150 % enlarges the header's Language button once (font 21, not 32).
            Assert.Contains("button \"Language\" @205,54 128x33", HostRun.Start("config Customize TextScale 1.5\njoin host Lobby1 Me 76561190000000001\nwait 0.3\nscreen").Output);
            // Blacklist and Logs.
            Assert.Contains("P|76561190000000002|Bob|", run.Read("BepInEx/config", "BadScoutWatcher.blacklist.txt"));
            Assert.Contains("Hidden while streamer mode is on.", Screen(run, "LOGS"));
            Assert.Equal("30", Setting(run, "Logging", "KeepLogDays"));
        }

        [Fact]
        public void ConfigPageEditsEntriesAndResets()
        {
            HostRun run = HostRun.Start("UiConfigPage");
            Assert.Contains("field \"x\"", Screen(run, "TYPO"));
            // These values are seen in the output during the run, while the saved ones checked
            // below differ because the resets come afterwards.
            Assert.Contains("CornerRadius = 12", run.Output);
            Assert.Contains("BannerCornerRadius = 10", run.Output);
            Assert.Contains("TopLineEffect Effect = Rainbow wave", run.Output);
            Assert.Equal("F6", Setting(run, "General", "ToggleKey"));
            Assert.Equal("false", Setting(run, "General", "OpenOnStartup"));
            // The entry's Reset, then Reset category (confirmed) put UI Theme back.
            Assert.Equal("8", Setting(run, "UI Theme", "CornerRadius"));
            Assert.Equal("0", Setting(run, "UI Theme", "BannerCornerRadius"));
            Assert.Equal("None", Setting(run, "UI Theme", "TopLineEffect Effect"));
            Assert.Equal("true", Setting(run, "Customize", "ConfigPageCategoriesAsList"));
            Assert.Equal("Scout Zero", Setting(run, "Privacy", "CustomName"));
            Assert.Equal("true", Setting(run, "Privacy", "UseCustomName"));
        }

        [Fact]
        public void SettingsSearchListsResultsJumpsAndMarks()
        {
            HostRun run = HostRun.Start("UiSettingsSearch");
            Assert.Contains("No results", Screen(run, "NOMATCH"));
            Assert.Contains("Streamer mode  -  Privacy and Rules", Screen(run, "RESULTS"));
            Assert.Contains("StreamerMode  -  Privacy", Screen(run, "RESULTS"));
            string jump = Screen(run, "JUMP");
            // Jumping to a result opens its section heading.
            Assert.Contains("▼ Privacy and Rules", jump);
            // The outline's left edge sits just left of the picked toggle.
            Assert.Contains("texture \"white\" @55,298 2x28", jump);
            string jump2 = Screen(run, "JUMP2");
            Assert.Contains("label \"KeepLogDays\"", jump2);
            // For KeepLogDays the outline is 140 high instead of 28, at the same left edge.
            Assert.Contains("texture \"white\" @55,228 2x140", jump2);
            // Arabic text is compared in the shaped presentation forms the menu draws, not in
            // plain Arabic letters.
            Assert.Contains("button \"ﺪﻋﺍﻮﻘﻟﺍﻭ ﺔﻴﺻﻮﺼﺨﻟﺍ  -  ﺚﺒﻟﺍ ﻊﺿﻭ\"", Screen(run, "ARABIC-RESULTS"));
            // For the Arabic jump only the outline's left edge and width are fixed; its top and
            // height may vary.
            Assert.Matches("texture \"white\" @55,\\d+ 2x\\d+", Screen(run, "ARABIC-JUMP"));
        }

        [Fact]
        public void EachLanguageTranslatesTheMenuAndArabicIsShaped()
        {
            HostRun run = HostRun.Start("UiLanguage");
            // Each language's Lobby Watch tab title is checked on the screen printed after
            // choosing it; English comes last, which switches the menu back to English.
            var expected = new (string Choice, string LobbyWatch)[]
            {
                ("Español", "Vigilancia de sala"), ("Português", "Vigia do lobby"), ("Français", "Surveillance du salon"),
                ("Deutsch", "Lobby-Überwachung"), ("Русский", "Наблюдение за лобби"), ("Türkçe", "Lobi izleme"),
                ("ﺔﻴﺑﺮﻌﻟﺍ", "ﺔﻓﺮﻐﻟﺍ ﺔﺒﻗﺍﺮﻣ"), ("中文", "大厅监控"), ("日本語", "ロビー監視"), ("한국어", "로비 감시"),
                ("English", "Lobby Watch"),
            };
            foreach (var (choice, text) in expected)
                Assert.Contains("button \"" + text + "\"", Screen(run, "LANGUAGE " + choice));
            // The host tag is translated and shaped as well.
            Assert.Contains("label \"[ﻒﻴﻀﻤﻟﺍ]\"", Screen(run, "LANGUAGE ﺔﻴﺑﺮﻌﻟﺍ"));
        }

        [Fact]
        public void OverlayShowsTenPlayersAndMoreAndItsDragIsSaved()
        {
            HostRun run = HostRun.Start("UiOverlay");
            string dragged = Screen(run, "DRAGGED");
            // The dragged window sits at 720,275. Ten score badges are drawn at x 728, 8 to the
            // right of the window's edge, and the remaining two players are summed up as "+2
            // more".
            Assert.Contains("window \"#8890\" @720,275", dragged);
            Assert.Contains("label \"+2 more\"", dragged);
            Assert.Equal(10, Regex.Matches(dragged, "label \"\\d+%\" @728,").Count);
            // The flagged player's badge heads the list.
            Assert.Contains("label \"5%\" @728,311", dragged);
            // The dragged position is saved to the config.
            Assert.Equal("720", Setting(run, "Overlay", "X"));
            Assert.Equal("275", Setting(run, "Overlay", "Y"));
        }

        [Fact]
        public void BannerShowsForAFlagAndANoticeAndHidesAfterSixSeconds()
        {
            HostRun run = HostRun.Start("UiBanner");
            Assert.Contains("Bob · Teleport", Screen(run, "FLAG-BANNER"));
            // The flag banner is gone once its time runs out. The notice is still shown on a later
            // screen and gone from the last one.
            Assert.DoesNotContain("Bob · Teleport", Screen(run, "FLAG-EXPIRED"));
            Assert.Contains("Test warning", Screen(run, "NOTICE-BANNER"));
            Assert.Contains("Test warning", Screen(run, "NOTICE-STILL"));
            Assert.DoesNotContain("Test warning", Screen(run, "NOTICE-EXPIRED"));
        }

        [Fact]
        public void LauncherDragIsSavedAndAClickOpensTheMenu()
        {
            HostRun run = HostRun.Start("UiLauncher");
            // The launcher label's drawn position matches the X and Y saved after the drag, 1454
            // and 512.
            Assert.Contains("label \"BSW\" @1854,12", Screen(run, "CLOSED"));
            Assert.Contains("label \"BSW\" @1454,512", Screen(run, "DRAGGED"));
            Assert.Equal("1454", Setting(run, "Launcher", "X"));
            Assert.Equal("512", Setting(run, "Launcher", "Y"));
            Assert.Contains("#8888", Screen(run, "OPENED"));
            // Opening the menu from the launcher shows and unlocks the cursor.
            Assert.Contains("cursor visible=True lockState=None", run.Output);
        }

        /// <summary>The hex field accepts six hex digits with an optional # and spaces, nothing else.</summary>
        [Fact]
        public void PickerHexAcceptsOnlySixHexDigits()
        {
            // The method is non-public and static; its out parameter comes back through the args
            // array.
            MethodInfo parse = typeof(BadScoutWatcherPlugin).GetMethod("TryParsePickerHex", BindingFlags.NonPublic | BindingFlags.Static);
            bool Try(string s, out Color c)
            {
                // The null slot receives the out Color after Invoke.
                object[] args = { s, null };
                bool ok = (bool)parse.Invoke(null, args);
                c = (Color)args[1];
                return ok;
            }
            // Surrounding spaces and one leading # are accepted. Each channel is its byte over
            // 255, for example 0xB5 = 181 gives 181/255 ≈ 0.710, compared to 3 decimals.
            Assert.True(Try(" #b51a68 ", out Color color));
            Assert.Equal(0xB5 / 255f, color.r, 3);
            Assert.Equal(0x1A / 255f, color.g, 3);
            Assert.Equal(0x68 / 255f, color.b, 3);
            // Rejected are null, empty, three digits, eight digits with alpha, non-hex letters and
            // a doubled #.
            foreach (string bad in new[] { null, "", "#FFF", "#B51A68FF", "zz1a68", "##B51A68" })
                Assert.False(Try(bad, out _), bad ?? "null");
        }

        /// <summary>Overlay score tiers: the first threshold reached wins (100, 75, 50, 25).</summary>
        [Fact]
        public void OverlayTierColoursFollowTheThresholds()
        {
            MethodInfo tier = typeof(BadScoutWatcherPlugin).GetMethod("TierColor", BindingFlags.NonPublic | BindingFlags.Static);
            Color At(int score) => (Color)tier.Invoke(null, new object[] { score });
            // Color32 values are converted to Color, each channel divided by 255, so the
            // comparison is between exact float colours.
            Color magenta = new Color32(255, 0, 255, 255), red = new Color32(255, 70, 70, 255), orange = new Color32(255, 165, 0, 255);
            Color green = new Color32(90, 230, 90, 255), grey = new Color32(217, 217, 230, 255);
            // Each threshold is tried from both sides: 100 is magenta, 75–99 red, 50–74 orange,
            // 25–49 green, and anything below 25 grey.
            Assert.Equal(magenta, At(100));
            Assert.Equal(red, At(99));
            Assert.Equal(red, At(75));
            Assert.Equal(orange, At(74));
            Assert.Equal(orange, At(50));
            Assert.Equal(green, At(49));
            Assert.Equal(green, At(25));
            Assert.Equal(grey, At(24));
            Assert.Equal(grey, At(0));
        }
    }
}
