/*
 * Hooks inventory, item-data, network-spawn and drop methods, and hands their arguments and
 * results to BadScoutWatcherPlugin monitors. Where a check needs the state from before the game
 * method runs, a prefix stores it in Harmony's __state and the postfix passes it on. This covers
 * the item GUIDs held before an inventory sync and whether the character had something to drop.
 * Arguments are bound by position (__0, __1, __2, __5), so these patches rely on the game methods
 * keeping their parameter order.
 */
using BadScoutWatcher;
using BepInEx;
using BepInEx.Configuration;
using ExitGames.Client.Photon;
using HarmonyLib;
using Photon.Pun;
using Photon.Realtime;
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[HarmonyPatch(typeof(Player), "AddItem")]
public static class AntiCheatInventoryAddPatch
{
    [HarmonyPostfix]
    public static void Postfix(Player __instance, bool __result, ItemInstanceData __1, ref ItemSlot __2)
    {
        // The AddItem result is passed along, so the monitor receives both successful and failed
        // adds together with the target slot.
        BadScoutWatcherPlugin.MonitorInventoryAdd(__instance, __result, __1, __2);
    }
}

[HarmonyPatch(typeof(Player), "SyncInventoryRPC")]
public static class AntiCheatInventorySyncPatch
{
    [HarmonyPrefix]
    public static void Prefix(Player __instance, ref HashSet<Guid> __state)
    {
        // Harmony carries __state from this prefix to the postfix of the same call, which gives
        // the monitor the GUIDs from before the sync to compare against afterwards.
        __state = BadScoutWatcherPlugin.CaptureInventoryItemGuids(__instance);
    }

    [HarmonyPostfix]
    public static void Postfix(Player __instance, HashSet<Guid> __state)
    {
        BadScoutWatcherPlugin.MonitorInventorySync(__instance, __state);
    }
}

[HarmonyPatch(typeof(Item), "SetItemInstanceDataRPC")]
public static class AntiCheatItemOriginPatch
{
    [HarmonyPostfix]
    public static void Postfix(Item __instance, ItemInstanceData __0)
    {
        BadScoutWatcherPlugin.MonitorItemInstanceData(__instance, __0);
    }
}

[HarmonyPatch]
public static class AntiCheatItemSpawnPatch
{
    static MethodBase TargetMethod()
    {
        // Bound to the NetworkInstantiate overload that takes a Photon Hashtable and a sender. The
        // prefix sees the raw spawn message before the object exists; the postfix sees the
        // resulting GameObject.
        return AccessTools.Method(typeof(PhotonNetwork), "NetworkInstantiate", new[] { typeof(Hashtable), typeof(Photon.Realtime.Player) });
    }

    [HarmonyPrefix]
    public static void Prefix(Hashtable __0, Photon.Realtime.Player __1)
    {
        BadScoutWatcherPlugin.MonitorSpawnMessage(__0, __1);
    }

    [HarmonyPostfix]
    public static void Postfix(Hashtable __0, Photon.Realtime.Player __1, GameObject __result)
    {
        BadScoutWatcherPlugin.MonitorNetworkInstantiation(__1, __result);
    }
}

[HarmonyPatch(typeof(CharacterItems), "DropItemRpc")]
public static class AntiCheatDropItemRpcPatch
{
    [HarmonyPrefix]
    public static void Prefix(CharacterItems __instance, ref bool __state)
    {
        // Whether there is an item to drop is checked before DropItemRpc runs and carried to the
        // postfix through __state.
        __state = BadScoutWatcherPlugin.HasItemToDrop(__instance);
    }
    [HarmonyPostfix]
    public static void Postfix(CharacterItems __instance, bool __state, ItemInstanceData __5)
    {
        // __5 is the sixth argument of DropItemRpc, passed as the dropped item's data.
        BadScoutWatcherPlugin.MonitorDropFromCharacterItems(__instance, __state, __5);
    }
}

[HarmonyPatch(typeof(CharacterItems), "DropItemFromSlotRPC")]
public static class AntiCheatDropItemFromSlotPatch
{
    [HarmonyPrefix]
    public static void Prefix(CharacterItems __instance, byte __0, ref AntiCheatDropSlotState __state)
    {
        // Both values are read while the slot still holds its item. The postfix then reports
        // through the same monitor used by DropItemRpc.
        __state.HadItem = BadScoutWatcherPlugin.HasItemInDropSlot(__instance, __0);
        __state.ItemData = BadScoutWatcherPlugin.GetItemDataInDropSlot(__instance, __0);
    }
    [HarmonyPostfix]
    public static void Postfix(CharacterItems __instance, AntiCheatDropSlotState __state)
    {
        BadScoutWatcherPlugin.MonitorDropFromCharacterItems(__instance, __state.HadItem, __state.ItemData);
    }
}
