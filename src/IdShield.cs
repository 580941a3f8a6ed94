/*
 * Gives other plugins a fake but stable Steam-style id in place of the real Photon user id. Apply
 * attaches a Harmony postfix to the UserId getters of Player and AuthenticationValues. On each
 * read, the postfix walks a few stack frames to find the first caller outside these types. It then
 * treats that caller as a plugin only if its assembly was loaded from inside the plugins folder,
 * and swaps the result for a hash-derived id unless that assembly name is in the exception list.
 * Caller classifications, fake ids and reported plugins are kept in static tables, guarded by one
 * lock, for the rest of the session.
 */
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using Photon.Realtime;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace BadScoutWatcher
{
    /// <summary>
    /// While ScrambleSteamIdsForMods is on, other plugins reading a Photon user id get a fake Steam id
    /// that stays the same for each real id, unless they are listed in ScrambleExceptions.
    /// </summary>
    internal static class IdShield
    {
        /// <summary>
        /// A caller deeper than this many frames is never found, so the real id is returned.
        /// </summary>
        private const int MaxFramesChecked = 12;

        /// <summary>
        /// Stored with a trailing slash, so the prefix test for ".../plugins/" does not match a
        /// sibling folder such as ".../plugins2/".
        /// </summary>
        private static string pluginRoot;
        private static Assembly ownAssembly;

        public static void Apply(Harmony harmony)
        {
            ownAssembly = typeof(IdShield).Assembly;
            pluginRoot = NormalizePath(Paths.PluginPath);

            int patched = 0;
            // A type without a public UserId property is skipped, so the logged count can be 0, 1
            // or 2.
            foreach (Type type in new Type[] { typeof(Photon.Realtime.Player), typeof(AuthenticationValues) })
            {
                MethodInfo getter = type.GetProperty("UserId", BindingFlags.Public | BindingFlags.Instance)?.GetGetMethod();
                if (getter == null) continue;

                harmony.Patch(getter, postfix: new HarmonyMethod(typeof(IdShield), nameof(Postfix)));
                patched++;
            }
            Debug.Log(string.Format("[BadScoutWatcher] IdShield: {0} Photon user id getter(s) patched (active only while ScrambleSteamIdsForMods is on).", patched));
        }

        public static void Postfix(ref string __result)
        {
            try
            {
                // Null or empty ids are returned unchanged, so an empty id never gets a fake.
                if (string.IsNullOrEmpty(__result)) return;

                ConfigEntry<bool> enabled = BadScoutWatcherPlugin.ConfigScrambleIdsForMods;
                // The setting is read on every call, so turning it on or off takes effect at the
                // next read without patching again.
                if (enabled == null || !enabled.Value) return;

                string caller = FindCallingPlugin();
                if (caller == null || IsException(caller)) return;

                __result = FakeIdFor(__result);
                lock (Sync)
                {
                    // HashSet.Add returns false for a name already present, so each plugin is
                    // logged only once per session.
                    if (Reported.Add(caller))
                        Debug.Log("[BadScoutWatcher] IdShield: the mod '" + caller + "' read a Steam id and got a fake one (add it to ScrambleExceptions if it needs the real id).");
                }
            }
            catch
            {
                /* a failed lookup leaves the id untouched */
            }
        }

        // The assembly name of the first plugin on the stack that asked for the id, or null when none did.
        private static string FindCallingPlugin()
        {
            // Frames from this class, from the patched types, and methods with no declaring type,
            // such as dynamically generated ones, are skipped until a real caller appears.
            for (int frame = 1; frame <= MaxFramesChecked; frame++)
            {
                MethodBase method = new System.Diagnostics.StackFrame(frame, false).GetMethod();
                // A null method means the stack has run out, so no plugin asked.
                if (method == null) return null;

                Type declaring = method.DeclaringType;
                if (declaring == null) continue;
                if (declaring == typeof(IdShield)) continue;
                if (declaring == typeof(Photon.Realtime.Player) || declaring == typeof(AuthenticationValues)) continue;

                // The first remaining frame decides on its own: if it is not a plugin, null is
                // returned even when a plugin sits further down the stack.
                return ClassifyCaller(method, declaring);
            }
            return null;
        }

        private static string ClassifyCaller(MethodBase method, Type declaring)
        {
            lock (Sync)
            {
                string cached;
                // Null results are cached too, so a method already known not to belong to a plugin
                // is answered from the cache.
                if (CallerCache.TryGetValue(method, out cached)) return cached;
            }

            string plugin = null;
            try
            {
                Assembly assembly = declaring.Assembly;
                if (assembly != ownAssembly)
                {
                    // An assembly loaded from memory has an empty Location and so is never counted
                    // as a plugin.
                    string location = assembly.Location;
                    string path = string.IsNullOrEmpty(location) ? null : NormalizePath(location);
                    if (path != null && pluginRoot != null && path.StartsWith(pluginRoot, StringComparison.OrdinalIgnoreCase))
                        plugin = assembly.GetName().Name;
                }
            }
            catch
            {
                plugin = null;
            }

            lock (Sync)
            {
                CallerCache[method] = plugin;
            }
            return plugin;
        }

        private static bool IsException(string assemblyName)
        {
            string list = BadScoutWatcherPlugin.ConfigScrambleExceptions?.Value;
            if (string.IsNullOrWhiteSpace(list)) return false;

            foreach (string entry in list.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Entries may be split by commas or semicolons and are trimmed and compared
                // ignoring case, so "ModA; modb" matches an assembly named "MODB".
                if (string.Equals(entry.Trim(), assemblyName, StringComparison.OrdinalIgnoreCase)) return true;
            }
            return false;
        }

        private static string FakeIdFor(string realId)
        {
            lock (Sync)
            {
                string fake;
                if (FakeIds.TryGetValue(realId, out fake)) return fake;

                // The hash input is the salt bytes followed by the UTF-8 bytes of the prefixed
                // real id, so with the same salt a given real id always hashes to the same value.
                byte[] idBytes = Encoding.UTF8.GetBytes("idshield:" + realId);
                byte[] salt = BadScoutWatcherPlugin.IdSaltBytes;
                byte[] input = new byte[salt.Length + idBytes.Length];
                Buffer.BlockCopy(salt, 0, input, 0, salt.Length);
                Buffer.BlockCopy(idBytes, 0, input, salt.Length, idBytes.Length);

                using (SHA256 sha = SHA256.Create())
                {
                    byte[] hash = sha.ComputeHash(input);
                    // The first eight hash bytes, read as an unsigned number modulo ten billion,
                    // give at most ten digits. "D10" pads them with zeros, so 42 becomes
                    // "0000000042", and the full fake id is always 17 characters.
                    ulong digits = BitConverter.ToUInt64(hash, 0) % 10000000000ul;
                    fake = "7656119" + digits.ToString("D10");
                    // Cached, so later reads skip the hashing and return the exact same string.
                    FakeIds[realId] = fake;
                    return fake;
                }
            }
        }

        private static string NormalizePath(string path)
        {
            try
            {
                // Gives an absolute path with forward slashes and exactly one trailing slash, the
                // form the prefix test in ClassifyCaller compares.
                return Path.GetFullPath(path).Replace('\\', '/').TrimEnd('/') + "/";
            }
            catch
            {
                // If the path cannot be resolved, only the slashes are converted and no trailing
                // slash is added.
                return path.Replace('\\', '/');
            }
        }

        private static readonly Dictionary<MethodBase, string> CallerCache = new Dictionary<MethodBase, string>();
        private static readonly Dictionary<string, string> FakeIds = new Dictionary<string, string>();
        private static readonly HashSet<string> Reported = new HashSet<string>();
        private static readonly object Sync = new object();
    }
}
