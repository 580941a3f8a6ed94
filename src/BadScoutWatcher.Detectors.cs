/*
 * Hooks game RPC handlers with Harmony so that detectors and a network rule engine see each
 * incoming call. Each patch class resolves its target by reflection in Prepare and TargetMethod.
 * When Prepare returns false, Harmony skips that class, so a game method that cannot be found
 * disables only its own hook. The jump, warp, revive and force postfixes pass the instance to
 * ExtraDetectorEngine after the game method has run. The warp postfix first drops calls that
 * NetworkRuleEngine flagged as blocked, and calls from a known non-master sender.
 * AntiCheatNetworkRulePatch prefixes a list of RPCs, reports each call, and lets Authorize decide
 * whether the original runs.
 */
using BepInEx;
using BepInEx.Configuration;
using ExitGames.Client.Photon;
using HarmonyLib;
using Photon.Pun;
using Photon.Realtime;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

internal static class ExtraPatchTargets
{
    /// <summary>
    /// Returns null instead of throwing when AccessTools cannot resolve the method, so Prepare can
    /// test for absence and TargetMethod can share the same lookup.
    /// </summary>
    public static MethodBase Find(Type type, string name)
    {
        try { return AccessTools.Method(type, name); }
        catch { return null; }
    }
}

[HarmonyPatch]
public static class AntiCheatJumpRpcPatch
{
    /// <summary>
    /// Returning false here makes Harmony skip this whole patch class when CharacterMovement has no
    /// JumpRpc.
    /// </summary>
    static bool Prepare() => ExtraPatchTargets.Find(typeof(CharacterMovement), "JumpRpc") != null;
    static MethodBase TargetMethod() => ExtraPatchTargets.Find(typeof(CharacterMovement), "JumpRpc");

    [HarmonyPostfix]
    public static void Postfix(CharacterMovement __instance)
    {
        BadScoutWatcher.Detectors.ExtraDetectorEngine.OnJumpRpc(__instance);
    }
}

[HarmonyPatch]
public static class AntiCheatWarpRpcPatch
{
    static bool Prepare() => ExtraPatchTargets.Find(typeof(Character), "WarpPlayerRPC") != null;
    static MethodBase TargetMethod() => ExtraPatchTargets.Find(typeof(Character), "WarpPlayerRPC");

    /// <summary>
    /// Treats the warp as rejected only when the resolved WarpPlayerRPC takes at least three
    /// parameters and a known sender is not the master client. Missing data or any exception yields
    /// false, so in those cases the teleport is still reported.
    /// </summary>
    static bool RejectedByGame()
    {
        try
        {
            if (!_gameChecksSender.HasValue)
            {
                MethodBase method = ExtraPatchTargets.Find(typeof(Character), "WarpPlayerRPC");
                // Computed once and cached. A null method makes the lifted comparison false, so
                // the sender check stays off.
                _gameChecksSender = method?.GetParameters().Length >= 3;
            }
            if (!_gameChecksSender.GetValueOrDefault()) return false;

            // Set by the ExecuteRpc shield prefix for the RPC being dispatched. Zero or less means
            // no sender is known, and the warp then counts as not rejected.
            int senderActor = BadScoutWatcher.BadScoutWatcherPlugin.CurrentRpcSenderActorNumber;
            if (senderActor <= 0) return false;
            Photon.Realtime.Player master = PhotonNetwork.MasterClient;
            return master != null && master.ActorNumber != senderActor;
        }
        catch { return false; }
    }

    /// <summary>
    /// Null until the first RejectedByGame call; afterwards it holds whether WarpPlayerRPC has
    /// three or more parameters.
    /// </summary>
    private static bool? _gameChecksSender;

    [HarmonyPostfix]
    public static void Postfix(Character __instance)
    {
        // Harmony runs postfixes even when a prefix skipped the original, so a warp that the rule
        // engine blocked can still arrive here. A true result ends the postfix before any teleport
        // is recorded.
        if (BadScoutWatcher.Detectors.NetworkRuleEngine.ConsumeBlockedWarp())
            return;
        if (RejectedByGame())
            return;
        BadScoutWatcher.Detectors.ExtraDetectorEngine.OnTeleportEvent(__instance);
    }
}

[HarmonyPatch]
public static class AntiCheatReviveRpcPatch
{
    static bool Prepare() => ExtraPatchTargets.Find(typeof(Character), "RPCA_ReviveAtPosition") != null;
    static MethodBase TargetMethod() => ExtraPatchTargets.Find(typeof(Character), "RPCA_ReviveAtPosition");

    [HarmonyPostfix]
    public static void Postfix(Character __instance)
    {
        // A revive at a position goes to the same teleport detector as a warp, but without the
        // blocked-warp or sender checks.
        BadScoutWatcher.Detectors.ExtraDetectorEngine.OnTeleportEvent(__instance);
    }
}

[HarmonyPatch]
public static class AntiCheatForceBodyPartRpcPatch
{
    static bool Prepare() => ExtraPatchTargets.Find(typeof(Character), "RPCA_AddForceToBodyPart") != null;
    static MethodBase TargetMethod() => ExtraPatchTargets.Find(typeof(Character), "RPCA_AddForceToBodyPart");

    [HarmonyPostfix]
    public static void Postfix(Character __instance)
    {
        // The RPC name is passed alongside the character, just as the other force patch passes its
        // own name.
        BadScoutWatcher.Detectors.ExtraDetectorEngine.OnForceRpc(__instance, "RPCA_AddForceToBodyPart");
    }
}

[HarmonyPatch]
public static class AntiCheatForceAtPositionRpcPatch
{
    static bool Prepare() => ExtraPatchTargets.Find(typeof(Character), "RPCA_AddForceAtPosition") != null;
    static MethodBase TargetMethod() => ExtraPatchTargets.Find(typeof(Character), "RPCA_AddForceAtPosition");

    [HarmonyPostfix]
    public static void Postfix(Character __instance)
    {
        BadScoutWatcher.Detectors.ExtraDetectorEngine.OnForceRpc(__instance, "RPCA_AddForceAtPosition");
    }
}

[HarmonyPatch]
public static class AntiCheatNetworkRulePatch
{
    /// <summary>
    /// Game type and RPC names to guard. Entries whose type or method cannot be found are skipped
    /// by TargetMethods. WarpPlayerRPC, JumpRpc and both force RPCs are also postfixed by the
    /// classes above.
    /// </summary>
    private static readonly (string TypeName, string MethodName)[] Targets =
    {
        ("Character", "RPCA_Die"),
        ("Character", "RPCA_PassOut"),
        ("CharacterAfflictions", "RPC_PetrifyInstantly"),
        ("Character", "RPCA_Stick"),
        ("Character", "WarpPlayerRPC"),
        ("Character", "RPC_SetBlockedState"),
        ("Character", "RPCEndGame_ForceWin"),
        ("Player", "RPC_GetKicked"),
        ("RunManager", "RPC_SyncTime"),
        ("DayNightManager", "RPCA_SyncTime"),
        ("Character", "RPCA_AddForceToBodyPart"),
        ("Character", "RPCA_AddForceAtPosition"),
        ("Character", "RPCA_Fall"),
        ("CharacterItems", "RPC_SpawnItemInHandMaster"),
        ("Player", "SyncInventoryRPC"),
        ("CharacterGrabbing", "RPCA_Kick"),
        ("CharacterGrabbing", "RPCA_KickImpact"),
        ("CharacterAfflictions", "SyncStatusesRPC"),
        ("CharacterAfflictions", "SyncAfflictionsRPC"),
        ("CharacterAfflictions", "SyncThornsRPC_Remote"),
        ("CharacterMovement", "RPCA_SetCrouch"),
        ("CharacterMovement", "JumpRpc"),
        ("CharacterMovement", "JetpackRPC"),
        ("CharacterMovement", "RocketRPC"),
        ("CharacterMovement", "RocketExplodeRPC"),
        ("CharacterCustomization", "CharacterDied"),
        ("CharacterCustomization", "CharacterPassedOut"),
        ("CharacterCustomization", "SetCharacterIdle_RPC"),
        ("CharacterItems", "EquipSlotRpc"),
        ("CharacterItems", "RPC_InitHoldingItem"),
        ("CharacterItems", "RefreshAllCharacterCarryWeightRPC"),
        ("Player", "RPCRemoveItemFromSlot"),
        ("Player", "RPC_SetInventory"),
        ("GameUtils", "RPC_SyncAscent"),
        ("GameUtils", "RPC_SyncRunSettings"),
        ("GameUtils", "RPC_WarpToSegment"),
        ("PeakSequence", "RPCUpdateTimer"),
        ("PeakSequence", "SetRopeToClients"),
        ("EruptionSpawner", "RPCA_SpawnEruption"),
        ("LavaRising", "RPC_SyncLava"),
        ("WindChillZone", "RPCA_ToggleWind"),
        ("CharacterSpawner", "RPC_NewPlayerSpawn"),
        ("CharacterSpawner", "RPC_MiniRunPlayerSpawn"),
        ("AirportCheckInKiosk", "BeginIslandLoadRPC"),
        ("GameOverHandler", "BeginAirportLoadRPC"),
    };

    static bool Prepare()
    {
        // Any() stops at the first resolvable target. The class is skipped only when none of the
        // listed methods exist.
        return TargetMethods().Any();
    }

    static IEnumerable<MethodBase> TargetMethods()
    {
        // Types are looked up in the assembly that defines Character, by the listed name, which
        // Assembly.GetType treats as a full name. A type inside a namespace would therefore not be
        // found.
        Assembly game = typeof(Character).Assembly;
        foreach ((string typeName, string methodName) in Targets)
        {
            MethodBase method = null;
            try
            {
                Type type = game.GetType(typeName);
                if (type != null) method = AccessTools.Method(type, methodName);
            }
            catch
            {
            }
            // The iterator is lazy, so each enumeration, including the one in Prepare, resolves
            // the list again.
            if (method != null) yield return method;
        }
    }

    [HarmonyPrefix]
    [HarmonyPriority(Priority.First)]
    public static bool Prefix(object __instance, MethodBase __originalMethod, object[] __args)
    {
        // Priority.First runs this prefix before other prefixes, so OnRpc sees the call before
        // anything else. Authorize's result then decides: false skips the game method.
        BadScoutWatcher.Detectors.NetworkRuleEngine.OnRpc(__instance, __originalMethod.Name, __args);
        return BadScoutWatcher.Detectors.NetworkRuleEngine.Authorize(__instance, __originalMethod.Name, __args);
    }
}
