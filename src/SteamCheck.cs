/*
 * Notes at load time whether the game is running with its Steam runtime, the Steamworks.NET
 * assembly the game ships beside Assembly-CSharp, since the player ids the plugin works with are
 * Steam ids and a missing runtime explains odd ones in the logs. It only looks at the loaded
 * assemblies and the game's managed folder and writes one line to the plugin's log. It binds no
 * setting, makes no network call, changes nothing in the game, and any error is caught and logged,
 * so it can never stop the plugin from loading.
 */
using System;
using System.IO;
using System.Reflection;
using BepInEx.Configuration;

namespace BadScoutWatcher
{
    /// <summary>
    /// Logs whether the game's Steam runtime is present.
    /// </summary>
    internal static class SteamCheck
    {
        /// <summary>
        /// The Steamworks.NET assembly name, as the game ships it.
        /// </summary>
        private const string SteamworksAssembly = "com.rlabrecque.steamworks.net";

        /// <summary>
        /// Checks for the Steam runtime and logs the result. The config is accepted from Awake but
        /// neither read nor written.
        /// </summary>
        public static void Run(ConfigFile config)
        {
            try
            {
                bool present = Loaded() || Shipped();
                BadScoutWatcherPlugin.LogExtraInfo(present
                    ? "Steam runtime found (" + SteamworksAssembly + ")."
                    : "Steam runtime not found (" + SteamworksAssembly + " is missing); player ids may not be Steam ids.");
            }
            catch (Exception ex)
            {
                BadScoutWatcherPlugin.LogExtraWarning("Steam runtime check skipped: " + ex.Message);
            }
        }

        /// <summary>
        /// True when the Steamworks assembly is already loaded into the game.
        /// </summary>
        private static bool Loaded()
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (string.Equals(assembly.GetName().Name, SteamworksAssembly, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True when the Steamworks assembly lies in the game's managed folder, next to the game's
        /// own code, even if nothing has loaded it yet.
        /// </summary>
        private static bool Shipped()
        {
            string location = typeof(Character).Assembly.Location;
            if (string.IsNullOrEmpty(location))
                return false;
            return File.Exists(Path.Combine(Path.GetDirectoryName(location), SteamworksAssembly + ".dll"));
        }
    }
}
