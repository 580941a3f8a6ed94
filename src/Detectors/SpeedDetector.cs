/*
 * Adds up the time a grounded body spends above a horizontal speed limit and reports once that
 * total reaches a minimum. A sample that is not grounded, that is down or carried, that has a
 * speed buff, or whose speed is at or below the limit clears the total.
 */
using UnityEngine;

namespace BadScoutWatcher.Detectors
{
    /// <summary>
    /// Horizontal speed above anything that can happen on the ground for a sustained period.
    /// </summary>
    public sealed class SpeedDetector : ISampleDetector
    {
        public string Id { get { return "Speed"; } }

        private readonly float _maxSpeed;
        private readonly float _minSeconds;
        private readonly float _weight;

        /// <summary>
        /// Seconds accumulated above the limit since the last clear or report.
        /// </summary>
        private double _over;
        /// <summary>The previous sample's time.</summary>
        private double _last = double.NaN;

        public SpeedDetector(float maxSpeed = 12f, float minSeconds = 1f, float weight = 0.3f)
        {
            _maxSpeed = maxSpeed;
            _minSeconds = minSeconds;
            _weight = weight;
        }

        public Hit Observe(Sample s)
        {
            // Comes before every early return, so each sample, including the ones filtered out,
            // passes through the step and updates _last.
            double dt = Clock.Step(ref _last, s.Time, 0.5);
            if (!s.Grounded || s.DownOrCarried || s.SpeedBuffed)
            {
                _over = 0;
                return null;
            }
            float speed = s.HorizontalSpeed;
            // Speed exactly at the limit counts as legal and clears the total.
            if (speed <= _maxSpeed)
            {
                _over = 0;
                return null;
            }

            _over += dt;
            if (_over < _minSeconds)
                return null;
            // Clearing the total after a report means sustained overspeed is reported again only
            // after another full minimum period.
            _over = 0;
            return new Hit(Id, _weight,
                string.Format("ran {0:0} m/s on the ground", speed),
                string.Format("speed={0:0.0} limit={1:0.0}", speed, _maxSpeed),
                s.Time);
        }

        public void Reset()
        {
            // Forgets both the previous sample time and any overspeed time built up so far.
            _last = double.NaN;
            _over = 0;
        }
    }
}
