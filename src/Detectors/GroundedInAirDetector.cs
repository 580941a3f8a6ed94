namespace BadScoutWatcher.Detectors
{
    /// <summary>
    /// The game's own ground reading contradicts the terrain for some seconds while the
    /// scout is otherwise ordinary.
    /// </summary>
    public sealed class GroundedInAirDetector : ISampleDetector
    {
        public string Id { get { return "GroundedInAir"; } }

        /// <summary>Highest the bottom of the body may be above the floor and still count as resting on it.</summary>
        private readonly float _minFloor;
        private readonly float _weight;

        /// <summary>Seconds the contradiction must hold before it is reported.</summary>
        private readonly double _seconds;
        /// <summary>Seconds the detector stays silent after reporting.</summary>
        private readonly double _cooldown;

        /// <summary>
        /// NaN while there is no contradiction, otherwise the time the current contradiction began.
        /// </summary>
        private double _since = double.NaN;
        private double _quietUntil = double.NegativeInfinity;

        public GroundedInAirDetector(
            float minFloor = 2.5f,
            double seconds = 1.0,
            double cooldownSeconds = 10.0,
            float weight = 0.6f)
        {
            _minFloor = minFloor;
            _seconds = seconds;
            _cooldown = cooldownSeconds;
            _weight = weight;
        }

        public Hit Observe(Sample s)
        {
            // The negated gap test also treats a NaN PacketGap as a bad update.
            if (!s.Grounded || s.Climbing || s.Rope || s.Hanging || s.DownOrCarried || s.Warping ||
                !(s.PacketGap <= 0.5f))
            {
                _since = double.NaN;
                return null;
            }
            // A NaN floor distance fails this test and counts as resting on the floor.
            if (!(s.FloorBelow > _minFloor))
            {
                _since = double.NaN;
                return null;
            }

            if (double.IsNaN(_since))
                _since = s.Time;
            // Inside the cooldown the start time is kept, so the report comes as soon as the
            // cooldown ends, and "held" shows the whole duration.
            if (s.Time - _since < _seconds || s.Time < _quietUntil)
                return null;

            _quietUntil = s.Time + _cooldown;
            return new Hit(Id, _weight,
                string.Format("walked or stood in mid-air: their game says they're on the ground, {0:0} m up",
                    s.FloorBelow),
                string.Format("floor_below={0:0.0}m held={1:0.0}s", s.FloorBelow, s.Time - _since),
                s.Time);
        }

        public void Reset()
        {
            _since = double.NaN;
            // Unlike the contradiction timer alone, Reset also ends any running cooldown.
            _quietUntil = double.NegativeInfinity;
        }
    }
}
