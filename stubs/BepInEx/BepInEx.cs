// Stand-in for the plugin loader's core types: BaseUnityPlugin, BepInPlugin, Paths, PluginInfo, Chainloader.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;

namespace BepInEx
{
    /// <summary>
    /// A plugin's constructor takes its [BepInPlugin] name and GUID for its log source and for its
    /// GUID.cfg settings file.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = System.Version.TryParse(Version, out Version v) ? v : null;
        }

        public string GUID { get; protected set; }
        public string Name { get; protected set; }
        public Version Version { get; protected set; }
    }

    /// <summary>Folders the loader works in. Unset ones follow BepInExRootPath (default ./BepInEx).</summary>
    public static class Paths
    {
        private static string root, config, plugins;

        public static string BepInExRootPath
        {
            get => root ?? Path.Combine(Directory.GetCurrentDirectory(), "BepInEx");
            set => root = value;
        }

        public static string ConfigPath
        {
            get => config ?? Path.Combine(BepInExRootPath, "config");
            set => config = value;
        }

        public static string PluginPath
        {
            get => plugins ?? Path.Combine(BepInExRootPath, "plugins");
            set => plugins = value;
        }
    }

    public class PluginInfo
    {
        public BepInPlugin Metadata { get; set; }
        public BaseUnityPlugin Instance { get; set; }
        public string Location { get; set; }

        public override string ToString() => Metadata == null ? "?" : Metadata.Name + " " + Metadata.Version;
    }

    public abstract class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            // Without [BepInPlugin], this stub names the plugin after its type, where BepInEx
            // throws instead.
            BepInPlugin meta = GetType().GetCustomAttribute<BepInPlugin>()
                ?? new BepInPlugin(GetType().FullName, GetType().Name, "0.0.0");
            Logger = BepInEx.Logging.Logger.CreateLogSource(meta.Name);
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, meta.GUID + ".cfg"), true, meta);
        }

        public ConfigFile Config { get; }
        protected ManualLogSource Logger { get; }
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        /// <summary>Loaded plugins by GUID; the host fills it.</summary>
        public static Dictionary<string, PluginInfo> PluginInfos { get; } = new Dictionary<string, PluginInfo>();
    }
}
