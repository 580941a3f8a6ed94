/*
 * The contract every movement detector in this folder fulfils. ExtraDetectorEngine keeps one
 * instance of each per remote player, hands it every Sample built from that player's movement
 * packets while its Id is switched on, and queues whatever Hit comes back. ResetMotion calls Reset
 * on all of them after a respawn, a departure or a recognised teleport, so no detector carries
 * motion state across such a break.
 */
namespace BadScoutWatcher.Detectors
{
    /// <summary>
    /// A detector that judges one remote player's movement, one sample at a time.
    /// </summary>
    public interface ISampleDetector
    {
        /// <summary>
        /// The detector's stable name; the engine looks its switch, cooldown and wording up by it.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Takes the next sample and returns a hit, or null when it shows nothing.
        /// </summary>
        Hit Observe(Sample s);

        /// <summary>
        /// Forgets all per-session state, as if no sample had been seen yet.
        /// </summary>
        void Reset();
    }
}
