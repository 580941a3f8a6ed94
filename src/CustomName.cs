/*
 * Puts a configured custom name in place of the local player's network nickname, using a Harmony
 * prefix on the Photon Player.NickName setter. Apply installs the hook once; from then on every
 * assignment to the local player's name goes through Prefix. Prefix records any name it did not
 * produce itself as the real name and, while the feature is on, substitutes the cleaned custom
 * name. Refresh pushes the correct name straight away, choosing the custom name, the game's own
 * name or the recorded one in that order. ActiveName and Clean turn the raw setting into the name
 * that is sent.
 */
using System;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using BepInEx.Configuration;
using HarmonyLib;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

namespace BadScoutWatcher
{
    /// <summary>
    /// Show the local player under a custom name instead of their PEAK one, by rewriting
    /// <c>Player.NickName</c> whenever it is set for the local player.
    /// </summary>
    internal static class CustomName
    {
        /// <summary>
        /// The cap is applied after trimming, so a 40-character name is cut to its first 32
        /// characters and any spaces left at the cut are removed.
        /// </summary>
        private const int MaxLength = 32;

        /// <summary>
        /// realName is the last name that did not come from this class, used to put things back.
        /// lastCustom is the last custom name sent, so Prefix can recognise its own value. applying
        /// is true only while Refresh writes the name.
        /// </summary>
        private static string realName;
        private static string lastCustom;
        private static bool applying;

        /// <summary>Hook the setter of <c>Player.NickName</c>.</summary>
        public static void Apply(Harmony harmony)
        {
            // If the property or its public setter cannot be found, nothing is patched and the
            // custom name never takes effect.
            MethodInfo setter = typeof(Photon.Realtime.Player).GetProperty("NickName", BindingFlags.Public | BindingFlags.Instance)?.GetSetMethod();
            if (setter == null) return;

            harmony.Patch(setter, prefix: new HarmonyMethod(typeof(CustomName), nameof(Prefix)));
        }

        // Every name set on the local player passes through here, so the custom name replaces it before it is stored.
        public static void Prefix(Photon.Realtime.Player __instance, ref string value)
        {
            try
            {
                // Names of remote players pass through unchanged.
                if (__instance == null || !__instance.IsLocal) return;

                // Something other than this plugin chose the name. Record it, so it is what is put back once
                // the custom name is gone.
                if (!applying && value != lastCustom) realName = value;

                // When the feature is off or the cleaned name is empty, value is left as the
                // caller set it.
                string custom = ActiveName();
                if (custom != null)
                {
                    lastCustom = custom;
                    value = custom;
                }
            }
            catch
            {
                /* a broken name change must never break the name property it runs inside */
            }
        }

        /// <summary>
        /// Re-apply what the name should currently be.
        /// </summary>
        public static void Refresh()
        {
            try
            {
                Photon.Realtime.Player us = PhotonNetwork.LocalPlayer;
                if (us == null) return;

                // If the current name is not the custom one, remember it as the real name.
                if (realName == null && !string.IsNullOrEmpty(us.NickName) && us.NickName != lastCustom) realName = us.NickName;

                string custom = ActiveName();
                string target = custom ?? GameName() ?? realName; // with no custom name, the game's own, then the recorded one
                // When the custom name, the game name and the recorded name are all missing, the
                // current name is left alone.
                if (string.IsNullOrEmpty(target)) return;

                if (custom != null) lastCustom = custom;

                // The assignment below runs Prefix again, and this flag stops Prefix from
                // recording the target as a name chosen elsewhere.
                applying = true;
                try
                {
                    us.NickName = target;
                }
                finally
                {
                    // The flag is reset in finally, because a flag left set would stop Prefix from
                    // ever recording a real name again.
                    applying = false;
                }
                Debug.Log(custom != null
                    ? "[BadScoutWatcher] CustomName: the custom name is now in use."
                    : "[BadScoutWatcher] CustomName: your own name is back.");
            }
            catch
            {
                /* a missed refresh leaves a momentarily wrong name; it is re-asserted on the next trigger */
            }
        }

        /// <summary>
        /// PEAK's own name for you, or null when the game cannot provide one.
        /// </summary>
        private static string GameName()
        {
            try
            {
                // PEAK's own "which name does this machine use" call.
                Type networking = AccessTools.TypeByName("Peak.Network.NetworkingUtilities");
                // Looked up by reflection with no parameters; a missing type or method gives null
                // through the ?. chain, which ends as null below.
                MethodInfo getUsername = networking?.GetMethod("GetUsername", BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null);
                string name = getUsername?.Invoke(null, null) as string;
                return string.IsNullOrEmpty(name) ? null : name;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The custom name exactly as it would be sent, or null when the player is not renaming themselves.
        /// </summary>
        private static string ActiveName()
        {
            ConfigEntry<bool> enabled = BadScoutWatcherPlugin.ConfigCustomNameEnabled;
            ConfigEntry<string> text = BadScoutWatcherPlugin.ConfigCustomName;
            if (enabled == null || text == null || !enabled.Value) return null;

            string name = Clean(text.Value);
            // A setting that cleans down to nothing, such as "<b></b>", counts as off, so the real
            // name stays.
            return name.Length == 0 ? null : name;
        }

        // Rich-text markup and control characters are stripped out, then the name is trimmed and capped.
        internal static string Clean(string text)
        {
            // The lazy pattern removes each tag on its own, so "<b>Bob</b>" becomes "Bob", while a
            // lone "<" with no closing ">" is kept.
            string stripped = RichText.Replace(text ?? string.Empty, string.Empty);
            StringBuilder sb = new StringBuilder();
            foreach (char c in stripped)
            {
                if (!char.IsControl(c)) sb.Append(c);
            }
            string name = sb.ToString().Trim();
            return name.Length > MaxLength ? name.Substring(0, MaxLength).TrimEnd() : name;
        }

        internal static string RandomName()
        {
            // Next's upper bound is exclusive, so the result is "Scout" followed by a four-digit
            // number from 1000 to 9999, seeded from a new GUID each call.
            return "Scout" + new System.Random(Guid.NewGuid().GetHashCode()).Next(1000, 10000).ToString();
        }

        private static readonly Regex RichText = new Regex("<.*?>", RegexOptions.Compiled);
    }
}
