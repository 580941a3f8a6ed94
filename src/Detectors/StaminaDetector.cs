using UnityEngine;

namespace BadScoutWatcher.Detectors
{
    /// <summary>
    /// Stamina stays constant for a long period while sprinting, climbing, or using a rope.
    /// </summary>
    public sealed class StaminaDetector : ISampleDetector
    {
        public string Id { get { return "Stamina"; } }

        /// <summary>How long stamina must hold still.</summary>
        private readonly float _window;
        /// <summary>Smallest fall that counts as a drain.</summary>
        private readonly float _minDrop;
        private readonly float _weight;

        private double _start = double.NaN;
        private double _last = double.NaN;
        private float _startStamina;

        public StaminaDetector(float windowSeconds = 15f, float minDrop = 0.05f, float weight = 0.5f)
        {
            _window = windowSeconds;
            _minDrop = minDrop;
            _weight = weight;
        }

        public Hit Observe(Sample s)
        {
            // A stall of over a second in the sample feed restarts the window rather than bridging it.
            bool stalled = !double.IsNaN(_last) && s.Time - _last > 1.0;
            _last = s.Time;
            // A sprint only counts on the ground above 2 m/s. Any extra stamina or a stamina buff
            // exempts the sample.
            if (s.DownOrCarried || !((s.Sprinting && s.Grounded && s.HorizontalSpeed > 2f) ||
                    s.Climbing || s.Rope) || s.ExtraStamina > 0.001f || s.StaminaBuffed || stalled)
            {
                _start = double.NaN;
                return null;
            }
            // Compare against the stamina recorded when the window opened, not against the previous
            // sample, so a slow continuous drain still restarts the window.
            if (double.IsNaN(_start) || s.Stamina < _startStamina - _minDrop)
            {
                _start = s.Time;
                _startStamina = s.Stamina;
                return null;
            }
            if (s.Time - _start < _window)
                return null;

            Hit hit = new Hit(Id, _weight,
                string.Format("stamina never dropped during {0:0} s of sprinting or climbing", _window),
                string.Format("start={0:0.00} end={1:0.00} max={2:0.00}", _startStamina, s.Stamina, s.MaxStamina),
                s.Time);
            // Restarting here means a stamina that never drops is reported once per window, every
            // 15 s by default.
            _start = s.Time;
            _startStamina = s.Stamina;
            return hit;
        }

        public void Reset()
        {
            _start = double.NaN;
            _last = double.NaN;
        }
    }
}
