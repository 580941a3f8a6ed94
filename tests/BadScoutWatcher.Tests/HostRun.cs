using System;
using System.Diagnostics;
using System.IO;

namespace BadScoutWatcher.Tests
{
    /// <summary>
    /// Runs the host example on a scenario in its own process (the plugin keeps static state and its
    /// patches for the life of a process) and keeps what it printed and the game folder it used.
    /// </summary>
    public sealed class HostRun
    {
        public static readonly string Root = FindRoot();
        public string Output;
        public string Game;

        /// <summary>Runs Scenarios/NAME.txt, or the given scenario text when it has more than one line.</summary>
        public static HostRun Start(string scenario)
        {
            string path = scenario.Contains('\n') ? Path.GetTempFileName() : Path.Combine(Root, "tests", "BadScoutWatcher.Tests", "Scenarios", scenario + ".txt");
            if (scenario.Contains('\n')) File.WriteAllText(path, scenario);
            var run = new HostRun { Game = Path.Combine(Path.GetTempPath(), "bsw-test-" + Guid.NewGuid().ToString("N")) };
            string host = Path.Combine(Root, "stubs", "HostExample", "bin", Build, "net10.0", "HostExample.dll");
            var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = Root };
            info.ArgumentList.Add(host);
            info.ArgumentList.Add(path);
            info.ArgumentList.Add(run.Game);
            using (Process process = Process.Start(info))
            {
                var error = process.StandardError.ReadToEndAsync();
                run.Output = process.StandardOutput.ReadToEnd() + error.Result;
                process.WaitForExit();
            }
            return run;
        }

        /// <summary>The lobby log (BSWLogs.log) of the first lobby folder.</summary>
        public string LobbyLog => Read("BepInEx/BSWLobbyLogs", "BSWLogs.log");

        /// <summary>A file of the game folder, e.g. the lobby log, found by a pattern below a folder.</summary>
        public string Read(string folder, string pattern)
        {
            string dir = Path.Combine(Game, folder);
            string[] found = Directory.Exists(dir) ? Directory.GetFiles(dir, pattern, SearchOption.AllDirectories) : new string[0];
            return found.Length == 0 ? "" : File.ReadAllText(found[0]);
        }

        /// <summary>The build configuration these tests were built in (Debug or Release).</summary>
        public static string BuildName => Build;

        private static string Build =>
#if DEBUG
            "Debug";
#else
            "Release";
#endif

        private static string FindRoot()
        {
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "BadScoutWatcher.slnx"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }
    }
}
