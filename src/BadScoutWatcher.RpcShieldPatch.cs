/*
 * Guards Photon's RPC dispatch against malformed calls from remote senders. The prefix on
 * ExecuteRpc records the sender's actor number in a shared plugin field for the length of the call
 * and feeds mod RPC tracking. It can optionally block RPCs the plugin cannot attribute. When the
 * shield is enabled, it also rejects payloads whose keys hold the wrong types, then counts
 * accepted calls per sender in a one-second window. The finalizer restores the previous actor
 * number even if the RPC throws. Rejection logs are throttled per actor, and ForgetActor clears
 * both per-actor tables.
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
using System.Linq;
using System.Reflection;
using UnityEngine;

[HarmonyPatch]
public static class AntiCheatRpcShieldPatch
{
    // Above this per-sender rate a warning is logged; well-formed RPCs are
    // still allowed.
    private const int MaxRpcCallsPerSecond = 60;
    private const float RpcRateWindowSeconds = 1f;
    private const float BlockLogCooldownSeconds = 5f;

    /// <summary>
    /// Holds the times of accepted calls in the current window, oldest first, plus the earliest
    /// time the next rate warning may be logged.
    /// </summary>
    private sealed class RpcRateWindow
    {
        public readonly Queue<float> AcceptedCalls = new Queue<float>();
        public float NextWarningAt;
    }

    /// <summary>
    /// Both tables are keyed by actor number and keep entries until ForgetActor removes them.
    /// </summary>
    private static readonly Dictionary<int, RpcRateWindow> RateWindows = new Dictionary<int, RpcRateWindow>();
    private static readonly Dictionary<int, float> NextBlockLogAt = new Dictionary<int, float>();

    private static MethodBase TargetMethod()
    {
        // Only the ExecuteRpc overload that takes the RPC Hashtable and the sender Player is
        // patched.
        return AccessTools.Method(typeof(PhotonNetwork), "ExecuteRpc", new[] { typeof(Hashtable), typeof(Photon.Realtime.Player) });
    }

    [HarmonyPrefix]
    [HarmonyPriority(Priority.First)]
    public static bool Prefix(Hashtable __0, Photon.Realtime.Player __1, ref int __state)
    {
        // The sender is recorded and mod RPC tracking runs before validation.
        // RPCs that belong neither to the game nor to an installed mod are
        // blocked when that option is on.
        __state = BadScoutWatcherPlugin.CurrentRpcSenderActorNumber;
        // The previous value is saved to __state first, so the finalizer can put it back once this
        // RPC finishes.
        BadScoutWatcherPlugin.CurrentRpcSenderActorNumber = __1 != null ? __1.ActorNumber : 0;
        BadScoutWatcherPlugin.OnModRpc(__1, __0);
        string unidentifiedMethod;
        // Local senders are never blocked here. Returning false skips ExecuteRpc, and the note's
        // key combines the actor number with the method name.
        if (BadScoutWatcherPlugin.BlockUnidentifiedOn && __1 != null && !__1.IsLocal && BadScoutWatcherPlugin.IsUnidentifiedRpc(__0, out unidentifiedMethod))
        {
            BadScoutWatcherPlugin.LobbyNote("RPC", string.Format(
                "BLOCKED-UNIDENTIFIED {0} | {1} (actor {2}) | not the game's and not from a mod you have installed",
                unidentifiedMethod, BadScoutWatcherPlugin.CleanName(__1.NickName ?? string.Empty), __1.ActorNumber),
                "unid" + __1.ActorNumber + unidentifiedMethod, 30f);
            return false;
        }
        // When the shield is off, or its config entry is not yet bound, every RPC not blocked
        // above runs unchecked.
        if (BadScoutWatcherPlugin.ConfigShieldEnabled == null || !BadScoutWatcherPlugin.ConfigShieldEnabled.Value)
            return true;

        try
        {
            Photon.Realtime.Player sender = __1;
            if (sender == null)
                return Reject(0, "unknown sender", "missing sender");

            // Local calls also pass through ExecuteRpc and are never rejected.
            if (sender.IsLocal)
                return true;

            int actorNumber = sender.ActorNumber;
            string senderName = !string.IsNullOrEmpty(sender.NickName)
                ? BadScoutWatcherPlugin.CleanName(sender.NickName)
                : string.Format("actor {0}", actorNumber);

            if (actorNumber <= 0)
                return Reject(actorNumber, senderName, "invalid actor number");

            Hashtable rpcData = __0;
            if (rpcData == null)
                return Reject(actorNumber, senderName, "missing payload");

            // Key 0 must hold a positive int, for example 1001. Key 1, when present, must be a
            // short.
            if (!rpcData.ContainsKey((byte)0) || !(rpcData[(byte)0] is int) || (int)rpcData[(byte)0] <= 0)
                return Reject(actorNumber, senderName, "invalid view id");

            if (rpcData.ContainsKey((byte)1) && !(rpcData[(byte)1] is short))
                return Reject(actorNumber, senderName, "invalid view prefix");

            // A call is identified either by a byte under key 5 or, when key 5 is absent, by a
            // non-empty string under key 3. Key 5 wins when both are present.
            if (rpcData.ContainsKey((byte)5))
            {
                if (!(rpcData[(byte)5] is byte))
                    return Reject(actorNumber, senderName, "invalid RPC method index");
            }
            else if (!(rpcData.ContainsKey((byte)3) && rpcData[(byte)3] is string && ((string)rpcData[(byte)3]).Length > 0))
            {
                return Reject(actorNumber, senderName, "missing RPC method name");
            }

            // Key 4 may be absent or null, but otherwise it must be an object array.
            if (rpcData.ContainsKey((byte)4) && rpcData[(byte)4] != null && !(rpcData[(byte)4] is object[]))
                return Reject(actorNumber, senderName, "invalid RPC argument list");

            // Well-formed RPCs always pass from here on; the rate check only logs.
            return AllowWithinRate(actorNumber, senderName);
        }
        catch (Exception ex)
        {
            // On an inspection error, fall back to vanilla handling.
            Debug.LogWarning("[BadScoutWatcher] RPC Shield inspection skipped after an error: " + ex.Message);
            return true;
        }
    }

    [HarmonyFinalizer]
    public static Exception Finalizer(Exception __exception, int __state)
    {
        BadScoutWatcherPlugin.CurrentRpcSenderActorNumber = __state;
        return __exception;
    }

    private static bool AllowWithinRate(int actorNumber, string senderName)
    {
        // Unscaled time keeps the window measured in real seconds even when the game's time scale
        // changes.
        float now = Time.unscaledTime;
        RpcRateWindow window;
        if (!RateWindows.TryGetValue(actorNumber, out window) || window == null)
        {
            window = new RpcRateWindow();
            RateWindows[actorNumber] = window;
        }

        // Drops timestamps that are one second old or more. For example, at now = 10.0 a call from
        // 9.0 is removed and one from 9.1 is kept.
        while (window.AcceptedCalls.Count > 0 && now - window.AcceptedCalls.Peek() >= RpcRateWindowSeconds)
            window.AcceptedCalls.Dequeue();

        // Once 60 calls are in the window, further calls are allowed but not enqueued, so the
        // queue never grows past 60. The warning then repeats at most every 5 seconds.
        if (window.AcceptedCalls.Count >= MaxRpcCallsPerSecond)
        {
            if (now >= window.NextWarningAt)
            {
                Debug.LogWarning(string.Format("[BadScoutWatcher] RPC Shield observed a high RPC rate from {0} (actor {1}); valid game RPCs are still being allowed.", senderName, actorNumber));
                window.NextWarningAt = now + 5f;
            }
            return true;
        }

        window.AcceptedCalls.Enqueue(now);
        return true;
    }

    /// <summary>
    /// Logs the reason at most once per actor every five seconds. It always returns false, which
    /// makes the prefix skip ExecuteRpc.
    /// </summary>
    private static bool Reject(int actorNumber, string senderName, string reason)
    {
        float now = Time.unscaledTime;
        float nextLogAt;
        if (!NextBlockLogAt.TryGetValue(actorNumber, out nextLogAt) || now >= nextLogAt)
        {
            Debug.LogWarning(string.Format("[BadScoutWatcher] RPC Shield blocked malformed incoming RPC from {0} (actor {1}): {2}.", senderName, actorNumber, reason));
            NextBlockLogAt[actorNumber] = now + BlockLogCooldownSeconds;
        }
        return false;
    }

    /// <summary>
    /// Clears rate and log-throttle state, so later calls from that actor number start with an
    /// empty window and no log cooldown.
    /// </summary>
    public static void ForgetActor(int actorNumber)
    {
        RateWindows.Remove(actorNumber);
        NextBlockLogAt.Remove(actorNumber);
    }
}
