/*
 * Defines Hit, the record every detector returns, and NetRules, whose public checks each read one
 * RpcFacts and return either a Hit or null. Most checks first return null for exempt cases, such
 * as the host sending or a scout acting on its own character, and only then match the RPC method
 * name. Puppeteer, ForceWin and HostKick hits carry weight 1.0 and the proof flag. Every other hit
 * takes its weight from the caller.
 */
namespace BadScoutWatcher.Detectors
{
    /// <summary>
    /// A trace from one detector.
    /// </summary>
    public sealed class Hit
    {
        public string Detector;
        public float Weight;
        public string Reason;
        public string Raw;
        public double Time;
        public bool Proof;

        /// <summary>
        /// Creates a detection result.
        /// </summary>
        public Hit(string detector, float weight, string reason, string raw, double time, bool proof = false)
        {
            Detector = detector;
            Weight = weight;
            Reason = reason;
            Raw = raw;
            Time = time;
            Proof = proof;
        }
    }

    /// <summary>
    /// Physical ceilings the game's own RPCs cannot exceed, shared by the two forging
    /// detectors so a retune moves both.
    /// </summary>
    internal static class NetRules
    {
        /// <summary>
        /// The limits are compared with a strict greater-than. A body-part force of exactly 500, a
        /// position force of exactly 20000 or a fall of exactly 30 s is still accepted.
        /// </summary>
        public const float MaxBodyPartForce = 500f;
        public const float MaxPositionForce = 20000f;
        public const float MaxFallSeconds = 30f;

        /// <summary>
        /// Returns null unless a non-host sender acted on a character owned by another actor. A
        /// target owner actor of zero or less is ignored as well.
        /// </summary>
        public static Hit Puppeteer(in RpcFacts f)
        {
            if (!f.TargetIsCharacter || f.SenderActor == f.TargetOwnerActor
                || f.SenderIsHost || f.TargetOwnerActor <= 0)
            {
                return null;
            }
            string action;
            switch (f.Method)
            {
                case "RPCA_Die":
                    if (f.CannibalismPossible) return null;
                    action = "die"; break;
                case "RPCA_PassOut": action = "pass out"; break;
                case "RPC_PetrifyInstantly": action = "turn to stone"; break;
                case "RPCA_Stick": action = "get stuck in place"; break;
                case "WarpPlayerRPC":
                    // A warp item thrown by the sender may move the target.
                    if (f.SenderOwnsThrownWarpItemOfTarget) return null;
                    action = "teleport"; break;
                default:
                    return null;
            }
            // Example: non-host actor 3 sends RPCA_PassOut on a scout owned by actor 5. The result
            // is a proof hit reading "made <name> pass out ..." with raw text "method=RPCA_PassOut
            // target_owner=5".
            return new Hit("Puppeteer", 1.0f,
                "made " + f.TargetName + " " + action + " (sent " + f.Method +
                " on a scout they don't control)",
                "method=" + f.Method + " target_owner=" + f.TargetOwnerActor, f.Time, true);
        }

        public static Hit NeverSent(in RpcFacts f)
        {
            // No exemption is checked before the method name, so this is reported whoever sends
            // it, the host included.
            if (f.Method == "RPCEndGame_ForceWin")
            {
                return new Hit("ForceWin", 1.0f, "forced the run to end, which deletes " +
                    "everyone's save (sent " + f.Method + ", a developer command)",
                    "method=" + f.Method, f.Time, true);
            }
            return null;
        }

        public static Hit HostOnly(in RpcFacts f, float weight)
        {
            // Both the current host and a sender flagged as recently host are exempt before any
            // method is matched.
            if (f.SenderIsHost || f.SenderWasHostRecently)
            {
                return null;
            }
            if (f.Method == "RPC_GetKicked")
            {
                // Only the kick is proof. The two timer RPCs give ordinary hits with the caller's
                // weight under the single HostTimer identifier.
                return new Hit("HostKick", 1.0f, "tried to kick " + f.TargetName +
                    " without being host", "method=" + f.Method, f.Time, true);
            }
            if (f.Method == "RPC_SyncTime")
            {
                return new Hit("HostTimer", weight, "changed the run timer without " +
                    "being host", "method=" + f.Method, f.Time);
            }
            if (f.Method == "RPCA_SyncTime")
            {
                return new Hit("HostTimer", weight, "changed the time of day without " +
                    "being host", "method=" + f.Method, f.Time);
            }
            return null;
        }

        /// <summary>
        /// Uses the same exemptions as ForceSpamDetector: a push on a non-character, on oneself,
        /// from the host, from a sender holding the rescue hook, or on a target held by a creature
        /// never counts. Any method other than the three listed returns false.
        /// </summary>
        private static bool ForceImpossible(in RpcFacts f)
        {
            if (!f.TargetIsCharacter || f.SenderActor == f.TargetOwnerActor
                || f.SenderIsHost || f.SenderHoldingRescueHook || f.TargetHeldByCreature)
            {
                return false;
            }
            switch (f.Method)
            {
                case "RPCA_AddForceToBodyPart": return f.ForceMagnitude > MaxBodyPartForce;
                case "RPCA_AddForceAtPosition": return f.ForceMagnitude > MaxPositionForce;
                case "RPCA_Fall":               return f.FallSeconds > MaxFallSeconds;
            }
            return false;
        }

        /// <summary>
        /// A push or knock-down on another scout beyond what the game itself sends.
        /// </summary>
        public static Hit ImpossibleForce(in RpcFacts f, float weight)
        {
            if (!ForceImpossible(in f)) return null;
            // By this point the method is one of the three force RPCs, so anything not RPCA_Fall
            // is a push, and the second format picks that push's ceiling. Example: a body-part
            // push of 800 reads "shoved <name> with an impossible force (800, the game never
            // pushes harder than 500)".
            string what = f.Method == "RPCA_Fall"
                ? string.Format("knocked {0} down for {1:0} s (the game never does more " +
                    "than {2:0})", f.TargetName, f.FallSeconds, MaxFallSeconds)
                : string.Format("shoved {0} with an impossible force ({1:0}, the game " +
                    "never pushes harder than ", f.TargetName, f.ForceMagnitude) +
                  string.Format("{0:0})", f.Method == "RPCA_AddForceToBodyPart"
                    ? MaxBodyPartForce : MaxPositionForce);
            return new Hit("HugeForce", weight, what,
                string.Format("method={0} force={1:0.0} fall={2:0.0} target_owner={3}",
                    f.Method, f.ForceMagnitude, f.FallSeconds, f.TargetOwnerActor), f.Time);
        }

        public static Hit SelfWarp(in RpcFacts f, float weight)
        {
            // Only a warp sent on the sender's own character is considered here. A warp on someone
            // else's character is handled by Puppeteer.
            if (f.Method != "WarpPlayerRPC" || !f.TargetIsCharacter || f.SenderActor != f.TargetOwnerActor)
            {
                return null;
            }
            // Any single exemption suppresses the hit: being host, a recent warp item, a recent
            // segment change, being near a spawn point, or having been rescued.
            if (!f.SenderIsHost && !f.SenderUsedWarpItemRecently && !f.RecentSegmentChange
                && !f.TargetNearSpawnPoint && !f.SenderRescued)
            {
                return new Hit("SelfWarp", weight, string.Format("teleported themselves {0:0}" +
                    " m with no warp item", f.WarpDistance),
                    string.Format("distance={0:0.0}m", f.WarpDistance), f.Time);
            }
            return null;
        }

        public static Hit SpawnInHand(in RpcFacts f, float weight)
        {
            // Detail is used as the item name in both the reason and the raw text.
            if (f.SpawnItemAllowed || f.Method != "RPC_SpawnItemInHandMaster")
            {
                return null;
            }
            return new Hit("SpawnRequest", weight, "asked the host to spawn a " + f.Detail +
                " in their hand", "item=" + f.Detail + " method=" + f.Method, f.Time);
        }
    }
}
