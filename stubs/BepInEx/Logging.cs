// Stand-in for the loader's logging (BepInEx.Logging): sources, listeners and the static Logger hub.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace BepInEx.Logging
{
    /// <summary>
    /// Each source made by CreateLogSource joins Sources, which hooks its LogEvent to Dispatch. A
    /// Log call then reaches every listener in Listeners at that moment, and each listener chooses
    /// what to write.
    /// </summary>
    [Flags]
    public enum LogLevel
    {
        None = 0,
        Fatal = 1,
        Error = 2,
        Warning = 4,
        Message = 8,
        Info = 16,
        Debug = 32,
        All = Fatal | Error | Warning | Message | Info | Debug
    }

    public class LogEventArgs : EventArgs
    {
        public LogEventArgs(object data, LogLevel level, ILogSource source)
        {
            Data = data;
            Level = level;
            Source = source;
        }

        public object Data { get; }
        public LogLevel Level { get; }
        public ILogSource Source { get; }

        /// <summary>"[Info   :Source] data", the loader's console form.</summary>
        public override string ToString() => string.Format("[{0,-7}:{1}] {2}", Level, Source?.SourceName, Data);
    }

    public interface ILogSource
    {
        string SourceName { get; }
        event EventHandler<LogEventArgs> LogEvent;
    }

    public interface ILogListener : IDisposable
    {
        void LogEvent(object sender, LogEventArgs eventArgs);
    }

    public class ManualLogSource : ILogSource
    {
        public ManualLogSource(string sourceName) { SourceName = sourceName; }

        public string SourceName { get; }
        public event EventHandler<LogEventArgs> LogEvent;

        public void Log(LogLevel level, object data) => LogEvent?.Invoke(this, new LogEventArgs(data, level, this));
        public void LogFatal(object data) => Log(LogLevel.Fatal, data);
        public void LogError(object data) => Log(LogLevel.Error, data);
        public void LogWarning(object data) => Log(LogLevel.Warning, data);
        public void LogMessage(object data) => Log(LogLevel.Message, data);
        public void LogInfo(object data) => Log(LogLevel.Info, data);
        public void LogDebug(object data) => Log(LogLevel.Debug, data);
    }

    /// <summary>Every line of every registered source reaches every listener.</summary>
    public static class Logger
    {
        public static ICollection<ILogListener> Listeners { get; } = new SyncedCollection<ILogListener>(null, null);

        public static ICollection<ILogSource> Sources { get; } =
            new SyncedCollection<ILogSource>(s => s.LogEvent += Dispatch, s => s.LogEvent -= Dispatch);

        public static ManualLogSource CreateLogSource(string sourceName)
        {
            var source = new ManualLogSource(sourceName);
            Sources.Add(source);
            return source;
        }

        private static void Dispatch(object sender, LogEventArgs e)
        {
            foreach (ILogListener listener in ((SyncedCollection<ILogListener>)Listeners).Snapshot())
                listener.LogEvent(sender, e);
        }

        /// <summary>A locked list that may run a hook on add and remove.</summary>
        private sealed class SyncedCollection<T> : ICollection<T>
        {
            private readonly List<T> items = new List<T>();
            private readonly Action<T> onAdd, onRemove;

            public SyncedCollection(Action<T> onAdd, Action<T> onRemove) { this.onAdd = onAdd; this.onRemove = onRemove; }

            public T[] Snapshot() { lock (items) return items.ToArray(); }
            public int Count { get { lock (items) return items.Count; } }
            public bool IsReadOnly => false;

            public void Add(T item)
            {
                if (item == null) throw new ArgumentNullException(nameof(item));
                lock (items) { if (items.Contains(item)) return; items.Add(item); }
                onAdd?.Invoke(item);
            }

            public bool Remove(T item)
            {
                bool removed;
                lock (items) removed = items.Remove(item);
                if (removed) onRemove?.Invoke(item);
                return removed;
            }

            public void Clear() { foreach (T item in Snapshot()) Remove(item); }
            public bool Contains(T item) { lock (items) return items.Contains(item); }
            public void CopyTo(T[] array, int arrayIndex) => Snapshot().CopyTo(array, arrayIndex);
            public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)Snapshot()).GetEnumerator();
            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }

    /// <summary>For the host: writes each line to the console as "[Level  :Source] data".</summary>
    public class ConsoleLogListener : ILogListener
    {
        public LogLevel DisplayedLevels { get; set; } = LogLevel.All;

        public void LogEvent(object sender, LogEventArgs eventArgs)
        {
            if ((eventArgs.Level & DisplayedLevels) != 0) Console.WriteLine(eventArgs.ToString());
        }

        public void Dispose() { }
    }

    /// <summary>For the host: appends each line to a file (like the loader's LogOutput.log).</summary>
    public class DiskLogListener : ILogListener
    {
        private StreamWriter writer;

        public DiskLogListener(string path, bool append = true)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            writer = new StreamWriter(new FileStream(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, FileShare.ReadWrite)) { AutoFlush = true };
        }

        public void LogEvent(object sender, LogEventArgs eventArgs)
        {
            lock (this) writer?.WriteLine(eventArgs.ToString());
        }

        public void Dispose()
        {
            lock (this) { writer?.Dispose(); writer = null; }
        }
    }
}
