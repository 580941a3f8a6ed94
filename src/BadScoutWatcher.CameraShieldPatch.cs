using BepInEx;
using BepInEx.Configuration;
using ExitGames.Client.Photon;
using HarmonyLib;
using Photon.Pun;
using Photon.Realtime;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Freeze-look: while FreezeCameraNow is set, the look input sampled by
/// CharacterInput.Sample is cleared after the original method returns.
/// </summary>
[HarmonyPatch]
public static class AntiCheatMenuLookPatch
{
    /// <summary>
    /// The patch is skipped when Sample cannot be found.
    /// </summary>
    static bool Prepare() => TargetMethod() != null;

    static MethodBase TargetMethod()
    {
        try
        {
            return AccessTools.Method(typeof(CharacterInput), "Sample");
        }
        catch
        {
            return null;
        }
    }

    [HarmonyPostfix]
    public static void Postfix(CharacterInput __instance)
    {
        try
        {
            // Clearing in a postfix overwrites what Sample just read, so look stays zero while the
            // flag is set. Other input is left untouched.
            if (BadScoutWatcher.BadScoutWatcherPlugin.FreezeCameraNow)
                __instance.lookInput = Vector2.zero;
        }
        catch
        {
        }
    }
}
