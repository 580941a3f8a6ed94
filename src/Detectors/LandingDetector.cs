namespace BadScoutWatcher.Detectors
{
    /// <summary>
    /// The body reached the ground from a great height and its injury did not rise.
    /// </summary>
    public sealed class LandingDetector : ISampleDetector
    {
        public string Id { get { return "Landing"; } }

        private readonly float _minFall;
        private readonly float _minInjury;
        private readonly float _weight;
        private readonly double _settle;

        private bool _air;
        private float _peakY;
        /// <summary>
        /// NaN until a supported sample is seen. After that it is the height of the last grounded,
        /// climbing, rope or hanging sample.
        /// </summary>
        private float _lastSupportY = float.NaN;
        private float _injuryBefore;
        private bool _exempt;
        /// <summary>
        /// Set after a long landing whose injury has not yet risen. It is judged on later samples,
        /// whatever their state.
        /// </summary>
        private bool _pending;
        private float _fall;
        private double _landTime;

        public LandingDetector(float minFall = 30f, float minInjury = 0.05f, double settleSeconds = 1.5, float weight = 0.4f)
        {
            _minFall = minFall;
            _minInjury = minInjury;
            _settle = settleSeconds;
            _weight = weight;
        }

        public Hit Observe(Sample s)
        {
            // Being downed or carried also drops a pending fall without reporting it.
            if (s.DownOrCarried)
            {
                Reset();
                return null;
            }

            // The damage update can land a little after the position change, so a pending fall
            // is judged over a short settle window rather than on the landing frame itself.
            if (_pending)
            {
                // The injury is measured against its value when the body left support. A rise of
                // at least _minInjury (0.05 by default) clears the fall with no report.
                if (s.Injury >= _injuryBefore + _minInjury)
                    _pending = false;
                else if (s.Time - _landTime >= _settle)
                {
                    _pending = false;
                    return new Hit(Id, _weight,
                        string.Format("landed a {0:0} m fall unhurt", _fall),
                        string.Format("fall={0:0.0}m injury={1:0.00}", _fall, s.Injury),
                        s.Time);
                }
            }

            // Climbing, a rope or hanging counts as support, not as a fall.
            if (s.Climbing || s.Rope || s.Hanging)
            {
                _air = false;
                _lastSupportY = s.Y;
                return null;
            }

            if (!s.Grounded)
            {
                if (!_air)
                {
                    _air = true;
                    // Start from where the body was standing, not where it has fallen to.
                    _peakY = float.IsNaN(_lastSupportY) ? s.Y : System.Math.Max(_lastSupportY, s.Y);
                    _injuryBefore = s.Injury;
                    _exempt = false;
                }
                if (s.Y > _peakY)
                    _peakY = s.Y;
                // One exempt frame anywhere in the air forgives the whole fall.
                if (s.LandingExempt)
                    _exempt = true;
                return null;
            }

            _lastSupportY = s.Y;
            if (!_air)
                return null;

            _air = false;
            // Example: leaving a ledge at 100 m and landing at 65 m gives a fall of 35, which is
            // at least 30, so the landing becomes pending.
            float fall = _peakY - s.Y;
            // A second long landing while one is still pending is dropped, not queued.
            if (fall >= _minFall && !_exempt && !_pending)
            {
                _pending = true;
                _landTime = s.Time;
                _fall = fall;
            }
            return null;
        }

        public void Reset()
        {
            _air = false;
            _pending = false;
            _exempt = false;
            _lastSupportY = float.NaN;
        }
    }
}
