using UnityEngine;

namespace BadScoutWatcher.Detectors
{
    /// <summary>
    /// Jump height far beyond a normal jump from ground level.
    /// </summary>
    public sealed class SuperJumpDetector : ISampleDetector
    {
        public string Id { get { return "SuperJump"; } }

        private readonly float _minRise;
        private readonly float _weight;

        private bool _air;
        private bool _done;
        private bool _exempt;
        /// <summary>
        /// Whether any frame of this airtime observed the body's own jump. Other reasons for rising
        /// are not judged.
        /// </summary>
        private bool _ownJump;
        /// <summary>Height of the last frame the body was supported by terrain.</summary>
        private float _lastGroundY = float.NaN;
        private float _takeoffY;
        private float _peakY;

        public SuperJumpDetector(float minRise = 4.0f, float weight = 0.25f)
        {
            _minRise = minRise;
            _weight = weight;
        }

        public Hit Observe(Sample s)
        {
            if (s.DownOrCarried || s.Warping || s.AtCheckpoint || s.PacketGap > 0.5f)
            {
                // Forgetting the ground height means the next airtime after this sample is not
                // judged.
                _air = false;
                _lastGroundY = float.NaN;
                return null;
            }
            // Leaving a ladder, rope or ledge is not a jump from the ground, so the starting height
            // is forgotten.
            if (s.Climbing || s.Rope || s.Hanging)
            {
                _air = false;
                _lastGroundY = float.NaN;
                return null;
            }

            if (s.Grounded)
            {
                _air = false;
                _lastGroundY = s.Y;
                return null;
            }

            if (!_air)
            {
                _air = true;
                _takeoffY = _lastGroundY;
                _peakY = s.Y;
                _exempt = false;
                _ownJump = false;
                // No ground sample preceded this air sample, so the starting height is unknown and
                // the rise cannot be taken from it.
                _done = float.IsNaN(_lastGroundY);
            }
            if (s.Y > _peakY)
                _peakY = s.Y;
            if (s.JumpExempt)
                _exempt = true;
            if (s.OwnJump)
                _ownJump = true;

            // The rise is judged once the body has stopped rising.
            if (!_done && !_exempt && !(s.VY >= 0f))
            {
                _done = true;
                // Example: taking off at 10 m and peaking at 15 m is a rise of 5 m, which is at
                // least 4, so it is reported.
                float rise = _peakY - _takeoffY;
                // The airtime is still marked done, so it is not judged again later.
                if (!_ownJump)
                    return null;
                if (rise < _minRise)
                    return null;

                return new Hit(Id, _weight,
                    string.Format("jumped {0:0} m high from flat ground", rise),
                    string.Format("rise={0:0.0}m", rise),
                    s.Time);
            }

            return null;
        }

        public void Reset()
        {
            // The other flags are set again when the next airtime begins.
            _air = false;
            _lastGroundY = float.NaN;
        }
    }
}
