using System.Collections.Generic;

namespace BadScoutWatcher.Detectors
{
    /// <summary>
    /// A body's cold or heat never rises while nearby scouts are freezing or overheating.
    ///
    /// Held for several consecutive windows before reporting; a single window is not reported.
    /// </summary>
    public sealed class StatusPeerDetector
    {
        /// <summary>How far a peer's value must rise over a window to count as rising.</summary>
        private const float PeerRise = 0.02f;
        /// <summary>Above this the target is itself actually rising.</summary>
        private const float TargetMaxRise = 0.001f;
        /// <summary>Nearby peers that must be rising. One stray reading is not enough.</summary>
        private const int MinPeers = 2;
        /// <summary>Consecutive windows that must all qualify before anything is reported.</summary>
        private const int WindowsNeeded = 6;

        private readonly float _weight;

        public StatusPeerDetector(float weight = 0.4f)
        {
            _weight = weight;
        }

        /// <summary>
        /// The streak is kept per status string, so cold and heat count independently.
        /// </summary>
        private readonly Dictionary<string, int> _streak = new Dictionary<string, int>();

        /// <param name="exempt">
        /// The target makes no claim in this window, and the streak restarts.
        /// </param>
        public Hit Observe(double time, string status, float targetRise, float targetValue,
            IList<float> peerRises, bool exempt)
        {
            int rising = 0;
            foreach (float r in peerRises)
            {
                if (r >= PeerRise)
                    rising++;
            }

            // A fall of more than 0.0005 or a rise of more than 0.001 ends the streak. Only
            // changes between those two limits can qualify.
            if (targetRise < -TargetMaxRise / 2)
            {
                _streak[status] = 0;
                return null;
            }
            if (exempt || rising < MinPeers
                || !(targetRise <= TargetMaxRise) || !(targetValue <= 1e-4f))
            {
                _streak[status] = 0;
                return null;
            }

            // The windows must be consecutive; any window that does not qualify restarts the count.
            int n = (_streak.TryGetValue(status, out n) ? n : 0) + 1;
            if (n < WindowsNeeded)
            {
                _streak[status] = n;
                return null;
            }
            // Starting the streak over means a lasting pattern is reported once every 6 windows.
            _streak[status] = 0;

            // Any status other than "Hot" is worded as freezing.
            string state = status == "Hot" ? "overheating" : "freezing";
            return new Hit("ColdHeat", _weight,
                string.Format("{0} never rose while {1} scouts nearby were {2}",
                    status.ToLowerInvariant(), rising, state),
                string.Format("status={0} target_rise={1:0.000} rising_peers={2}",
                    status, targetRise, rising),
                time);
        }

        public void Reset()
        {
            _streak.Clear();
        }
    }
}
