namespace BadScoutWatcher.Detectors
{
    /// <summary>
    /// Hunger never rises for a long time while on the main route.
    /// </summary>
    public sealed class HungerDetector : ISampleDetector
    {
        public string Id { get { return "Hunger"; } }

        /// <summary>How long hunger must hold still.</summary>
        private readonly float _window;
        /// <summary>A rise of less than this does not restart the window.</summary>
        private readonly float _minRise;
        private readonly float _weight;

        private double _start = double.NaN;
        /// <summary>
        /// Lowest hunger seen since the window opened. It only means something while _start is set.
        /// </summary>
        private float _min;

        public HungerDetector(float windowSeconds = 480f, float minRise = 0.005f, float weight = 0.5f)
        {
            _window = windowSeconds;
            _minRise = minRise;
            _weight = weight;
        }

        public Hit Observe(Sample s)
        {
            // Off the main route, or being taken care of, hunger legitimately does not move.
            if (!s.InRun || s.DownOrCarried || s.HungerBlocked)
            {
                // The next sample that qualifies opens a fresh window from its own value.
                _start = double.NaN;
                return null;
            }

            // A rise above the lowest value seen restarts the window; a fall only lowers that value.
            if (double.IsNaN(_start) || s.Hunger > _min + _minRise)
            {
                _start = s.Time;
                _min = s.Hunger;
                return null;
            }
            if (s.Hunger < _min)
                _min = s.Hunger;
            if (s.Time - _start < _window)
                return null;

            // The window restarts at this sample, so hunger that never rises is reported once per
            // window, every 8 min by default.
            Hit hit = new Hit(Id, _weight,
                string.Format("hunger didn't rise for {0:0} min", _window / 60f),
                string.Format("hunger={0:0.000}", s.Hunger),
                s.Time);
            _start = s.Time;
            _min = s.Hunger;
            return hit;
        }

        public void Reset()
        {
            _start = double.NaN;
        }
    }
}
