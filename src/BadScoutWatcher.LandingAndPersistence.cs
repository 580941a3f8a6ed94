/*
 * Counts injuries per network player to support landing and fling checks. A postfix on
 * CharacterAfflictions.AddStatus reacts only to a successful call whose first argument converts to
 * 0 and whose amount is above 0.001. It finds the owning Photon player and gets or creates their
 * PlayerData entry. It then increments the injury count and marks damage as observed while the
 * entry is airborne or has a landing check pending. Every error is caught, so nothing thrown here
 * escapes into AddStatus.
 */
using BadScoutWatcher;
using BepInEx;
using BepInEx.Configuration;
using ExitGames.Client.Photon;
using HarmonyLib;
using Photon.Pun;
using Photon.Realtime;
using System;
using System.Reflection;
using UnityEngine;

[HarmonyPatch]
public static class AntiCheatLandingInjuryPatch
{
    static MethodBase TargetMethod()
    {
        return AccessTools.Method(typeof(CharacterAfflictions), "AddStatus");
    }

    [HarmonyPostfix]
    public static void Postfix(CharacterAfflictions __instance, object[] __args, bool __result)
    {
        try
        {
            if (!__result || __instance == null || __args == null || __args.Length < 2)
                return;
            // Convert.ToInt32 turns a boxed enum into its number, so only the status whose value
            // is 0 is counted.
            if (Convert.ToInt32(__args[0]) != 0)
                return;
            // Amounts at or below 0.001, for example 0.0005, are ignored.
            if (Convert.ToSingle(__args[1]) <= 0.001f)
                return;

            // The owning Character is read by reflection from a field named character. If that
            // field is missing, the lookup yields null and the postfix returns.
            object ownerValue = AccessTools.Field(typeof(CharacterAfflictions), "character")?.GetValue(__instance);
            Character character = ownerValue as Character;
            if (character == null)
                return;

        // A local character maps to the local player and a remote one to its PhotonView owner. A
        // character without a view gets null and is skipped.
        Photon.Realtime.Player owner = character.IsLocal ? PhotonNetwork.LocalPlayer : character.photonView != null ? character.photonView.Owner : null;
            if (owner == null || owner.ActorNumber <= 0)
                return;

            int actorNumber = owner.ActorNumber;
            float now = Time.time;
            BadScoutWatcherPlugin.PlayerData entry;
            if (!BadScoutWatcherPlugin.Players.TryGetValue(actorNumber, out entry) || entry == null)
            {
                // An injury can arrive before the player has an entry, so a minimal one is
                // created. The name falls back to a label such as "Scout #4" for actor 4, the id
                // falls back to "0", and both timers start at the current time.
                entry = new BadScoutWatcherPlugin.PlayerData
                {
                    PlayerName = !string.IsNullOrEmpty(owner.NickName) ? owner.NickName : string.Format("Scout #{0}", actorNumber),
                    PlayerId = !string.IsNullOrEmpty(owner.UserId) ? owner.UserId : "0",
                    ActorNumber = actorNumber,
                    NetPlayer = owner,
                    LastDecayTime = now,
                    LastCheckTime = now,
                };
                BadScoutWatcherPlugin.Players[actorNumber] = entry;
            }

            entry.InjuryEventCount++;
            // An injury taken while airborne marks the fall as observed and
            // clears a pending fling suspicion.
            if (entry.AirborneStartedAt >= 0f)
            {
                entry.AirborneInjuryObserved = true;
                entry.FlingAirborneSuspected = false;
            }
            // Set for both an airborne phase and a pending landing check, so damage taken just
            // after touchdown still counts for that landing.
            if (entry.IsAirborneForLanding || entry.LandingCheckPending)
                entry.LandingDamageObserved = true;
        }
        catch
        {
        }
    }
}
