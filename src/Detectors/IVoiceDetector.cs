/*
 * The contract every voice detector in this folder fulfils. ExtraDetectorEngine drains the
 * VoiceBlocks that a player's VoiceTap has captured and hands each one to Observe, then calls Tick
 * once per frame with the current WatchClock time, even when no block arrived, so that checks
 * which end on silence can still report. Both return a Hit, or null when there is nothing to
 * report.
 */
namespace BadScoutWatcher.Detectors
{
    /// <summary>
    /// A detector that judges one remote player's voice from short measured blocks of audio.
    /// </summary>
    public interface IVoiceDetector
    {
        /// <summary>
        /// The detector's stable name; the engine looks its switch, cooldown and wording up by it.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Takes the next captured block and returns a hit, or null when it shows nothing.
        /// </summary>
        Hit Observe(VoiceBlock b);

        /// <summary>
        /// Called once per frame with the time in WatchClock.Now units, whether or not blocks
        /// arrived, for checks that fire on time passing rather than on a block.
        /// </summary>
        Hit Tick(double now);
    }
}
