/*
 * Holds what is known about one watched RPC at the moment it arrives, so that the rules in NetRules
 * and ForceSpamDetector can judge it without touching the game. NetworkRuleEngine and
 * ExtraDetectorEngine fill the identity fields when the RPC is seen and add the method-specific
 * ones (force, fall time, warp context, spawned item) only on the paths that need them; every
 * field left unset keeps its default of 0, false or null. It is a struct, passed to the rules with
 * "in", so a rule reads a copy the caller cannot change under it.
 */
namespace BadScoutWatcher.Detectors
{
    /// <summary>
    /// The facts about one received RPC that the network rules decide on.
    /// </summary>
    public struct RpcFacts
    {
        /// <summary>
        /// When the RPC arrived, in WatchClock.Now units. Hits built from these facts carry it.
        /// </summary>
        public double Time;

        /// <summary>
        /// The RPC method name, e.g. "RPCA_Die" or "WarpPlayerRPC".
        /// </summary>
        public string Method;

        /// <summary>
        /// The sender's actor number; 0 or below means unknown.
        /// </summary>
        public int SenderActor;
        public bool SenderIsHost;

        /// <summary>
        /// The sender was host a short while ago, so a host-only RPC may still be in flight.
        /// </summary>
        public bool SenderWasHostRecently;

        /// <summary>
        /// The actor owning the object the RPC was sent on; 0 when no owner could be resolved.
        /// </summary>
        public int TargetOwnerActor;

        /// <summary>
        /// The RPC was sent on a scout's character rather than on some other object.
        /// </summary>
        public bool TargetIsCharacter;

        /// <summary>
        /// The target owner's nickname, or "another scout" when it has none.
        /// </summary>
        public string TargetName;

        /// <summary>
        /// The run allows cannibalism, so a death caused by someone else may be legitimate.
        /// </summary>
        public bool CannibalismPossible;

        /// <summary>
        /// A warp item thrown by the sender (or any warp item in the scene) explains the warp.
        /// </summary>
        public bool SenderOwnsThrownWarpItemOfTarget;

        /// <summary>
        /// The size of the force vector of a force RPC; 0 for other methods.
        /// </summary>
        public float ForceMagnitude;

        /// <summary>
        /// The knock-down time of an RPCA_Fall, in seconds; 0 for other methods.
        /// </summary>
        public float FallSeconds;

        /// <summary>
        /// The sender holds a hook, rope or other helper item that legitimately pulls scouts.
        /// </summary>
        public bool SenderHoldingRescueHook;

        /// <summary>
        /// The target is held, carried, webbed or trapped, which moves it without a cheat.
        /// </summary>
        public bool TargetHeldByCreature;

        /// <summary>
        /// Method-specific text; for RPC_SpawnItemInHandMaster, the requested item name.
        /// </summary>
        public string Detail;

        /// <summary>
        /// The requested in-hand spawn is one the game itself asks for.
        /// </summary>
        public bool SpawnItemAllowed;

        /// <summary>
        /// For a self warp, the distance between the character and the destination, in metres.
        /// </summary>
        public float WarpDistance;

        /// <summary>
        /// The sender used a warp item lately, or one exists in the scene.
        /// </summary>
        public bool SenderUsedWarpItemRecently;

        /// <summary>
        /// The map segment changed shortly before, when the game moves scouts itself.
        /// </summary>
        public bool RecentSegmentChange;

        /// <summary>
        /// The character or the warp destination is near a spawn point.
        /// </summary>
        public bool TargetNearSpawnPoint;

        /// <summary>
        /// The warped character was dead, passed out, carried, hauled or in the airport.
        /// </summary>
        public bool SenderRescued;
    }
}
