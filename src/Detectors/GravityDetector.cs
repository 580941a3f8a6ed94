using System.Collections.Generic;

namespace BadScoutWatcher.Detectors
{
    /// <summary>
    /// Something is pushing the body upward, or stopping the fall, over several update steps.
    ///
    /// The height change over the latest step is compared with the one over the step before it.
    /// A free fall keeps gaining downward speed, so a step that falls no faster than the one before
    /// it (by a margin), or rises, while the body is not yet sinking at full speed, contradicts it.
    /// </summary>
    public sealed class GravityDetector : ISampleDetector
    {
        /// <summary>
        /// This string is also the key ExtraDetectorCatalog uses for the wording, weight, cooldown
        /// and sightings of this check.
        /// </summary>
        public string Id { get { return "DefyGravity"; } }

        /// <summary>Seconds between the updates being compared.</summary>
        private readonly double _step;

        /// <summary>Seconds the contradiction must hold before it is reported.</summary>
        private readonly double _hold;

        /// <summary>Seconds between one report and the next.</summary>
        private readonly double _cooldown;
        /// <summary>
        /// Reset leaves this alone, so a cooldown still runs across a landing and the next airtime.
        /// </summary>
        private double _quietUntil = double.NegativeInfinity;

        private readonly double _minAir;
        private readonly float _minDecel;
        private readonly float _maxSink;
        private readonly float _weight;

        /// <summary>
        /// Pairs of (time, height) for the current airtime, oldest first. Two steps of 0.6 s need
        /// 1.2 s of history, so the 3 s trim keeps enough with room to spare.
        /// </summary>
        private readonly List<KeyValuePair<double, float>> _air = new List<KeyValuePair<double, float>>();
        private double _airStart = double.NaN;
        private double _defySince = double.NaN;

        public GravityDetector(
            double minAir = 1.5,
            double step = 0.6,
            float minDecel = 0.5f,
            float maxSink = 2.0f,
            double hold = 0.6,
            double cooldownSeconds = 5.0,
            float weight = 0.5f)
        {
            _minAir = minAir;
            _step = step;
            _minDecel = minDecel;
            _maxSink = maxSink;
            _hold = hold;
            _cooldown = cooldownSeconds;
            _weight = weight;
        }

        public Hit Observe(Sample s)
        {
            // The negated comparison is also true when PacketGap is NaN, so a NaN gap resets the
            // airtime as well.
            if (s.Grounded || s.Climbing || s.Rope || s.Hanging || s.DownOrCarried ||
                s.Warping || s.FlightExempt || s.JumpExempt || s.AtCheckpoint || !(s.PacketGap <= 0.5f))
            {
                Reset();
                return null;
            }

            // An airtime starts at the first airborne sample after any reset.
            if (double.IsNaN(_airStart))
                _airStart = s.Time;

            _air.Add(new KeyValuePair<double, float>(s.Time, s.Y));
            while (_air.Count > 0 && _air[0].Key < s.Time - 3.0)
                _air.RemoveAt(0);

            double inAir = s.Time - _airStart;
            // With the default of 1.5 s, short hops are never judged, and the contradiction timer
            // cannot start during them.
            if (inAir < _minAir)
            {
                _defySince = double.NaN;
                return null;
            }

            // Example: the heights at -1.2 s, -0.6 s and now are 10.0, 9.0 and 7.8. Then before =
            // -1.0 and sinkNow = -1.2, a difference of -0.2, which is above -0.5, so this step
            // contradicts a fall. At 7.4 the difference is -0.6 and the fall is honest.
            float y0 = s.Y;
            // If no kept sample is that old, YAt gives the oldest kept height, so early steps can
            // read as zero change.
            float y1 = YAt(s.Time - _step);
            float y2 = YAt(s.Time - 2.0 * _step);
            float before = y1 - y2;                        // change over the step before this one
            float sinkNow = y0 - y1;                       // change that just happened, signed
            // Sinking faster than the limit, or speeding up downward by the margin, is an honest fall.
            if (!(sinkNow > -_maxSink) || !(sinkNow - before > -_minDecel))
            {
                _defySince = double.NaN;
                return null;
            }

            if (double.IsNaN(_defySince))
                _defySince = s.Time;
            // The contradiction has to hold continuously for _hold. Any honest step clears
            // _defySince and the timing starts over.
            if (s.Time - _defySince < _hold || s.Time < _quietUntil)
                return null;

            _quietUntil = s.Time + _cooldown;
            // Example: a rise of 0.9 m over a 0.6 s step is 1.5 m/s up.
            float rate = sinkNow / (float)_step;
            // The ±0.3 m bands only pick the wording. The weight is the same in every case.
            string how = sinkNow > 0.3f
                ? string.Format(
                    "kept rising in the air ({0:0.0} m/s up, {1:0} s off the ground)", rate, inAir)
                : (sinkNow > -0.3f
                    ? string.Format(
                        "floated in the air without falling ({0:0} s off the ground)", inAir)
                    : string.Format(
                        "sank through the air at a steady {0:0.0} m/s instead of falling",
                        -rate));
            return new Hit(Id, _weight, how,
                string.Format("rise1={0:0.00}m rise2={1:0.00}m step={2:0.0}s in_air={3:0.0}s",
                    before, sinkNow, _step, inAir),
                s.Time);
        }

        public void Reset()
        {
            _air.Clear();
            _airStart = double.NaN;
            _defySince = double.NaN;
        }

        /// <summary>The recorded height at or just before the given time.</summary>
        private float YAt(double t)
        {
            float y = _air.Count > 0 ? _air[0].Value : 0f;
            foreach (KeyValuePair<double, float> p in _air)
            {
                if (p.Key > t) break;
                y = p.Value;
            }
            return y;
        }
    }
}
