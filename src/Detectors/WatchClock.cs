/*
 * The one clock the extra detectors share. Every sample, voice block, RPC fact, queued hit and
 * cooldown is stamped in these seconds, so all of them can be compared with each other. It reads
 * Unity's real time since startup, which time scale and pauses do not stretch, and is kept apart
 * from Time.time, which the game uses for its own timers (GameSampler compares those separately).
 * Clock.Step turns two readings of it into the time between observations. It must be read on the
 * main thread; VoiceTap carries it over to the audio thread itself.
 */
using UnityEngine;

namespace BadScoutWatcher.Detectors
{
    /// <summary>
    /// The detectors' time source, in seconds.
    /// </summary>
    public static class WatchClock
    {
        /// <summary>
        /// Real seconds since the game started, as Unity reports them.
        /// </summary>
        public static double Now
        {
            get { return Time.realtimeSinceStartup; }
        }
    }
}
