/*
 * Makes a shareable copy of one lobby folder. Each of the known log files that exists is read,
 * keeping only its last 20 MB, and redacted by LogRedactor.CleanForExport regardless of the
 * clean-logs setting. It is prefixed with a note and written as UTF-8 without a byte order mark
 * into a new folder under Shared. An existing copy is never overwritten: a numbered folder is
 * created instead.
 */
using System;
using System.IO;
using System.Text;

namespace BadScoutWatcher
{
// Copies a lobby folder into the "Shared" folder beside the lobby logs, where
// it can be zipped and sent, with identity redacted.
internal static class LogExport
{
    // The three files a lobby folder may hold; a file that is missing is skipped.
    private static readonly string[] Files = { "BSWLogs.log", "UnityLogs.log", "BepInExLogs.log" };

    // UnityLogs.log can be larger than most lobbies' logs, which would make
    // sharing the file tedious. Keep the last 20 MB of each shared copy; the
    // local file is untouched.
    private const long MaxFileBytes = 20 * 1024 * 1024;

    public static string SharedDirectory =>
        System.IO.Path.Combine(LobbyLogger.LogDirectory, "Shared");

    // Returns the folder the sanitized copy was written into.
    public static string Export(string lobbyFolder)
    {
        if (!System.IO.Directory.Exists(lobbyFolder))
            throw new System.IO.DirectoryNotFoundException("The lobby folder is gone.");

        // Trimming trailing separators keeps GetFileName from returning an empty name for a path
        // ending in a slash.
        string name = System.IO.Path.GetFileName(lobbyFolder.TrimEnd('\\', '/'));
        System.IO.Directory.CreateDirectory(SharedDirectory);

        string dest = System.IO.Path.Combine(SharedDirectory, name);
        int n = 2;
        while (System.IO.Directory.Exists(dest)) dest = System.IO.Path.Combine(SharedDirectory, name + " (" + n++ + ")");
        System.IO.Directory.CreateDirectory(dest);

        int copied = 0;
        foreach (string file in Files)
        {
            string from = System.IO.Path.Combine(lobbyFolder, file);
            if (!System.IO.File.Exists(from)) continue;
            string text = ReadShared(from);
            string note = "# Shareable copy made by BadScoutWatcher v2.0.2"
                        + ": Windows user name, IP addresses and account ids removed. Player names are still in this file." + Environment.NewLine;
            System.IO.File.WriteAllText(System.IO.Path.Combine(dest, file), note + LogRedactor.CleanForExport(text),
                new UTF8Encoding(false));
            copied++;
        }

        // When no file existed, the empty destination is deleted before throwing, so no empty
        // folder is left behind.
        if (copied == 0)
        {
            // Nothing in the folder (logging switched off): leave no empty shell.
            System.IO.Directory.Delete(dest, false);
            throw new System.IO.FileNotFoundException("That lobby folder has no log files.");
        }
        return dest;
    }

    // The last MaxFileBytes of a file, opened for reading while the game may be
    // appending to it. Trimming is done on whole lines.
    private static string ReadShared(string path)
    {
        // The sharing flags let the file be opened while another writer still holds it open.
        using (var stream = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read,
            System.IO.FileShare.ReadWrite | System.IO.FileShare.Delete))
        {
            // Example: a 25 MB file starts reading at 5 MB; a smaller file is read from the start.
            long start = Math.Max(0, stream.Length - MaxFileBytes);
            stream.Seek(start, System.IO.SeekOrigin.Begin);
            byte[] bytes = new byte[stream.Length - start];
            int read = stream.Read(bytes, 0, bytes.Length);
            string text = Encoding.UTF8.GetString(bytes, 0, read);
            if (start > 0)
            {
                // Dropping everything up to the first newline discards the partial line left by
                // seeking into the middle of the file.
                int cut = text.IndexOf('\n');
                if (cut >= 0) text = "(the start of this file was cut: it was over 20 MB)" + Environment.NewLine + text.Substring(cut + 1);
            }
            return text;
        }
    }
}
}
