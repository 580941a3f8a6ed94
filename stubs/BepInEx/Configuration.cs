// Stand-in for the loader's settings (BepInEx.Configuration): a .cfg file of [Section] / Key = value lines.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace BepInEx.Configuration
{
    /// <summary>
    /// Bind makes one ConfigEntry per section and key, takes any value the file already held for
    /// it, and saves if SaveOnConfigSet is on. Later, a Value set is clamped by the entry's
    /// AcceptableValues; if the result differs from the current value, it saves the same way and
    /// raises SettingChanged. Read goes through the file line by line, setting bound entries and
    /// keeping the text of unbound keys until a Bind claims them. Save writes both back, grouped by
    /// section in ordinal order. ToText and FromText turn values into the file's text and back.
    /// </summary>
    public class ConfigDefinition : IEquatable<ConfigDefinition>
    {
        public ConfigDefinition(string section, string key)
        {
            Check(section, nameof(section));
            Check(key, nameof(key));
            Section = section;
            Key = key;
        }

        private static void Check(string text, string what)
        {
            if (text == null) throw new ArgumentNullException(what);
            if (text != text.Trim() || text.IndexOfAny(new[] { '=', '\n', '\r', '[', ']' }) >= 0)
                throw new ArgumentException("Invalid character or surrounding spaces in " + what + ": " + text);
        }

        public string Section { get; }
        public string Key { get; }

        public bool Equals(ConfigDefinition other) => other is not null && Section == other.Section && Key == other.Key;
        public override bool Equals(object obj) => Equals(obj as ConfigDefinition);
        public override int GetHashCode() => HashCode.Combine(Section, Key);
        public static bool operator ==(ConfigDefinition a, ConfigDefinition b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ConfigDefinition a, ConfigDefinition b) => !(a == b);
        public override string ToString() => Section + "." + Key;
    }

    public class ConfigDescription
    {
        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null, params object[] tags)
        {
            Description = description ?? throw new ArgumentNullException(nameof(description));
            AcceptableValues = acceptableValues;
            Tags = tags ?? new object[0];
        }

        public string Description { get; }
        public AcceptableValueBase AcceptableValues { get; }
        public object[] Tags { get; }
        public static ConfigDescription Empty { get; } = new ConfigDescription("");
    }

    public abstract class AcceptableValueBase
    {
        protected AcceptableValueBase(Type valueType) { ValueType = valueType; }

        public Type ValueType { get; }
        public abstract object Clamp(object value);
        public abstract bool IsValid(object value);
        public abstract string ToDescriptionString();
    }

    public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        public AcceptableValueRange(T minValue, T maxValue) : base(typeof(T))
        {
            if (maxValue.CompareTo(minValue) < 0) throw new ArgumentException("maxValue has to be bigger than minValue");
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public virtual T MinValue { get; }
        public virtual T MaxValue { get; }

        public override object Clamp(object value)
        {
            if (MinValue.CompareTo(value) > 0) return MinValue;
            if (MaxValue.CompareTo(value) < 0) return MaxValue;
            return value;
        }

        public override bool IsValid(object value) => MinValue.CompareTo(value) <= 0 && MaxValue.CompareTo(value) >= 0;
        public override string ToDescriptionString() => "# Acceptable value range: From " + MinValue + " to " + MaxValue;
    }

    public class AcceptableValueList<T> : AcceptableValueBase where T : IEquatable<T>
    {
        public AcceptableValueList(params T[] acceptableValues) : base(typeof(T))
        {
            if (acceptableValues == null || acceptableValues.Length == 0) throw new ArgumentException("At least one acceptable value is needed");
            AcceptableValues = acceptableValues;
        }

        /// <summary>Read by reflection by name (public instance property, T[]).</summary>
        public virtual T[] AcceptableValues { get; }

        public override object Clamp(object value) => IsValid(value) ? value : AcceptableValues[0];
        public override bool IsValid(object value) => value is T v && AcceptableValues.Any(x => x.Equals(v));
        public override string ToDescriptionString() => "# Acceptable values: " + string.Join(", ", AcceptableValues.Select(x => x.ToString()));
    }

    public abstract class ConfigEntryBase
    {
        protected internal ConfigEntryBase(ConfigFile configFile, ConfigDefinition definition, Type settingType, object defaultValue, ConfigDescription description)
        {
            ConfigFile = configFile;
            Definition = definition;
            SettingType = settingType;
            Description = description ?? ConfigDescription.Empty;
            DefaultValue = defaultValue;
        }

        public ConfigFile ConfigFile { get; }
        public ConfigDefinition Definition { get; }
        public ConfigDescription Description { get; }
        public Type SettingType { get; }
        public object DefaultValue { get; }
        public abstract object BoxedValue { get; set; }

        public string GetSerializedValue() => ConfigFile.ToText(BoxedValue, SettingType);
        /// <summary>
        /// In this stub, text that cannot be parsed throws from here, where BepInEx logs a warning
        /// and keeps the old value.
        /// </summary>
        public void SetSerializedValue(string value) => BoxedValue = ConfigFile.FromText(value, SettingType);

        protected T ClampValue<T>(T value) =>
            Description.AcceptableValues != null ? (T)Description.AcceptableValues.Clamp(value) : value;
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private T typedValue;

        internal ConfigEntry(ConfigFile configFile, ConfigDefinition definition, T defaultValue, ConfigDescription description)
            : base(configFile, definition, typeof(T), defaultValue, description)
        {
            typedValue = ClampValue(defaultValue);
        }

        public event EventHandler SettingChanged;

        public T Value
        {
            get => typedValue;
            set
            {
                value = ClampValue(value);
                if (EqualityComparer<T>.Default.Equals(typedValue, value)) return;
                typedValue = value;
                ConfigFile.OnEntryChanged();
                SettingChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public override object BoxedValue
        {
            get => Value;
            set => Value = (T)value;
        }

        /// <summary>Sets the value read from the file, without saving or raising SettingChanged.</summary>
        internal void Load(T value) => typedValue = ClampValue(value);
    }

    /// <summary>A settings file; each bound entry is written back when its value changes.</summary>
    public class ConfigFile
    {
        private readonly object sync = new object();
        private readonly List<ConfigEntryBase> entries = new List<ConfigEntryBase>();
        private readonly Dictionary<ConfigDefinition, string> orphans = new Dictionary<ConfigDefinition, string>();
        private readonly BepInPlugin owner;

        public ConfigFile(string configPath, bool saveOnInit) : this(configPath, saveOnInit, null) { }

        public ConfigFile(string configPath, bool saveOnInit, BepInPlugin ownerMetadata)
        {
            ConfigFilePath = Path.GetFullPath(configPath ?? throw new ArgumentNullException(nameof(configPath)));
            owner = ownerMetadata;
            if (File.Exists(ConfigFilePath)) Read();
            else if (saveOnInit) Save();
        }

        public string ConfigFilePath { get; }
        public bool SaveOnConfigSet { get; set; } = true;

        public ICollection<ConfigDefinition> Keys
        {
            get { lock (sync) return entries.Select(e => e.Definition).ToList(); }
        }

        public ConfigEntryBase this[ConfigDefinition key]
        {
            get
            {
                lock (sync)
                    return entries.FirstOrDefault(e => e.Definition == key) ?? throw new KeyNotFoundException(key?.ToString());
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
            Bind(new ConfigDefinition(section, key), defaultValue, new ConfigDescription(description ?? ""));

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription = null) =>
            Bind(new ConfigDefinition(section, key), defaultValue, configDescription);

        public ConfigEntry<T> Bind<T>(ConfigDefinition configDefinition, T defaultValue, ConfigDescription configDescription = null)
        {
            if (configDefinition == null) throw new ArgumentNullException(nameof(configDefinition));
            lock (sync)
            {
                ConfigEntryBase existing = entries.FirstOrDefault(e => e.Definition == configDefinition);
                if (existing != null)
                    return existing as ConfigEntry<T> ?? throw new ArgumentException(
                        "The setting " + configDefinition + " is already bound with type " + existing.SettingType.Name);

                var entry = new ConfigEntry<T>(this, configDefinition, defaultValue, configDescription);
                if (orphans.TryGetValue(configDefinition, out string saved))
                {
                    orphans.Remove(configDefinition);
                    // A saved text equal to the default's text means the default itself (keeps
                    // values such as colours that the text form rounds from drifting).
                    if (saved != ToText(defaultValue, typeof(T)))
                    {
                        try { entry.Load((T)FromText(saved, typeof(T))); }
                        catch (Exception) { /* unreadable saved value: keep the default */ }
                    }
                }
                entries.Add(entry);
                if (SaveOnConfigSet) Save();
                return entry;
            }
        }

        internal void OnEntryChanged()
        {
            if (SaveOnConfigSet) Save();
        }

        /// <summary>Reads the file; values of keys not bound yet are kept for a later Bind.</summary>
        public void Reload() => Read();

        private void Read()
        {
            lock (sync)
            {
                // Entries set while reading are saved once at the end, not line by line.
                bool save = SaveOnConfigSet;
                SaveOnConfigSet = false;
                try { ReadLines(); }
                finally { SaveOnConfigSet = save; }
                if (save && entries.Count > 0) Save();
            }
        }

        private void ReadLines()
        {
            if (!File.Exists(ConfigFilePath)) return;
            string section = "";
            foreach (string raw in File.ReadAllLines(ConfigFilePath))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (line.StartsWith("[") && line.EndsWith("]")) { section = line.Substring(1, line.Length - 2).Trim(); continue; }
                int eq = line.IndexOf('=');
                if (eq <= 0) continue;
                string key = line.Substring(0, eq).Trim(), value = line.Substring(eq + 1).Trim();
                ConfigDefinition def;
                try { def = new ConfigDefinition(section, key); } catch (ArgumentException) { continue; }
                ConfigEntryBase entry = entries.FirstOrDefault(e => e.Definition == def);
                if (entry == null) { orphans[def] = value; continue; }
                try
                {
                    if (value == ToText(entry.DefaultValue, entry.SettingType)) entry.BoxedValue = entry.DefaultValue;
                    else entry.SetSerializedValue(value);
                }
                catch (Exception) { /* unreadable: keep the current value */ }
            }
        }

        public void Save()
        {
            lock (sync)
            {
                var sb = new StringBuilder();
                if (owner != null)
                {
                    sb.AppendLine("## Settings file was created by plugin " + owner.Name + " v" + owner.Version);
                    sb.AppendLine("## Plugin GUID: " + owner.GUID);
                    sb.AppendLine();
                }
                var all = entries.Select(e => (def: e.Definition, entry: e, text: e.GetSerializedValue()))
                    .Concat(orphans.Select(o => (def: o.Key, entry: (ConfigEntryBase)null, text: o.Value)));
                foreach (var group in all.GroupBy(x => x.def.Section).OrderBy(g => g.Key, StringComparer.Ordinal))
                {
                    sb.AppendLine("[" + group.Key + "]").AppendLine();
                    foreach (var item in group)
                    {
                        ConfigEntryBase e = item.entry;
                        if (e != null)
                        {
                            if (!string.IsNullOrEmpty(e.Description.Description))
                                sb.AppendLine("## " + e.Description.Description.Replace("\r", "").Replace("\n", "\n## "));
                            sb.AppendLine("# Setting type: " + e.SettingType.Name);
                            sb.AppendLine("# Default value: " + ToText(e.DefaultValue, e.SettingType));
                            if (e.Description.AcceptableValues != null) sb.AppendLine(e.Description.AcceptableValues.ToDescriptionString());
                            else if (e.SettingType.IsEnum) sb.AppendLine("# Acceptable values: " + string.Join(", ", Enum.GetNames(e.SettingType)));
                        }
                        sb.AppendLine(item.def.Key + " = " + item.text).AppendLine();
                    }
                }
                string dir = Path.GetDirectoryName(ConfigFilePath);
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                File.WriteAllText(ConfigFilePath, sb.ToString(), new UTF8Encoding(false));
            }
        }

        // Text form of a value: bool/int/float invariant, strings escaped, enums by name, Color as RRGGBBAA hex.
        internal static string ToText(object value, Type type)
        {
            if (value == null) return "";
            if (type == typeof(string)) return Escape((string)value);
            if (type == typeof(bool)) return (bool)value ? "true" : "false";
            if (type.IsEnum) return value.ToString();
            if (type == typeof(UnityEngine.Color))
            {
                var c = (UnityEngine.Color)value;
                return Byte(c.r).ToString("X2") + Byte(c.g).ToString("X2") + Byte(c.b).ToString("X2") + Byte(c.a).ToString("X2");
            }
            if (value is IFormattable f) return f.ToString(null, CultureInfo.InvariantCulture);
            return TypeDescriptor.GetConverter(type).ConvertToInvariantString(value);
        }

        internal static object FromText(string text, Type type)
        {
            text = text ?? "";
            if (type == typeof(string)) return Unescape(text);
            if (type == typeof(bool)) return bool.Parse(text);
            if (type == typeof(int)) return int.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
            if (type == typeof(float)) return float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
            if (type.IsEnum) return Enum.Parse(type, text, true);
            if (type == typeof(UnityEngine.Color))
            {
                string hex = text.TrimStart('#');
                if (hex.Length != 6 && hex.Length != 8) throw new FormatException("Colour must be RRGGBB or RRGGBBAA: " + text);
                float Part(int i) => int.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber) / 255f;
                return new UnityEngine.Color(Part(0), Part(1), Part(2), hex.Length == 8 ? Part(3) : 1f);
            }
            return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
        }

        private static int Byte(float v) => (int)Math.Round(Math.Clamp(v, 0f, 1f) * 255f);

        private static string Escape(string s) =>
            s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r").Replace("\t", "\\t");

        private static string Unescape(string s)
        {
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char n = s[++i];
                sb.Append(n == 'n' ? '\n' : n == 'r' ? '\r' : n == 't' ? '\t' : n);
            }
            return sb.ToString();
        }
    }
}
