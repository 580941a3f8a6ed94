/*
 * Strips user folder names, IPv4 addresses and account ids from log text. Clean does this only
 * when the clean-logs setting is on or missing, while CleanForExport always does it.
 */
using System.Text.RegularExpressions;
using BepInEx.Configuration;

namespace BadScoutWatcher
{
// Removes identifying details from text written to the diagnostic files.
internal static class LogRedactor
{
    public static string Clean(string text)
    {
        ConfigEntry<bool> setting = BadScoutWatcherPlugin.ConfigCleanLogs;
        return setting == null || setting.Value ? CleanForExport(text) : text;
    }

    // A Windows user name, as a path shows it.
    private static readonly Regex UserFolder = new Regex(
        @"(?<=[\\/](?:Users|home)[\\/])" +
            @"(?!(?:Public|Default|All Users)(?:[\\/]|$))" +
            @"[^\\/:*?" + "\"" + @"'<>|\r\n]+",
        RegexOptions.Compiled | RegexOptions.IgnoreCase);

    private static readonly Regex Ipv4 = new Regex(
        @"(?<![\w.])(?<!Version=)" +
            @"(?:(?:25[0-5]|2[0-4]\d|1\d\d|[1-9]?\d)\.){3}" +
            @"(?:25[0-5]|2[0-4]\d|1\d\d|[1-9]?\d)(?!\w)(?!\.\d)",
        RegexOptions.Compiled);

    /// <summary>
    /// Any 17-digit number starting with 7656119 becomes "[id]".
    /// </summary>
    private static readonly Regex SteamId = new Regex(@"7656119\d{10}", RegexOptions.Compiled);

    public static string CleanForExport(string text)
    {
        if (string.IsNullOrEmpty(text)) return text;
        try
        {
            text = UserFolder.Replace(text, "<user>");
            text = Ipv4.Replace(text, new MatchEvaluator(KeepOrHide));
            return SteamId.Replace(text, "[id]");
        }
        catch { return text; }
    }

    private static string KeepOrHide(Match m)
    {
        string ip = m.Value;
        // Loopback, zero-prefixed and x.x.0.0 values stay.
        return ip.StartsWith("127.") || ip.StartsWith("0.") || ip.EndsWith(".0.0") ? ip : "[ip]";
    }
}
}
