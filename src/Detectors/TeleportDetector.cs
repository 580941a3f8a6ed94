using System;

namespace BadScoutWatcher.Detectors
{
    /// <summary>
    /// A body moved far further between two updates than it can by walking: moves longer than the
    /// threshold are caught, shorter ones are not. Updates arriving after a long packet gap are
    /// not judged.
    /// </summary>
    public sealed class TeleportDetector : ISampleDetector
    {
        public string Id { get { return "Teleport"; } }

        private readonly float _minDistance;
        private readonly float _maxGap;
        private readonly float _weight;

        private bool _has;
        private float _x, _y, _z;

        public TeleportDetector(float minDistance = 25f, float maxGap = 0.5f, float weight = 0.35f)
        {
            _minDistance = minDistance;
            _maxGap = maxGap;
            _weight = weight;
        }

        /// <summary>Moves held back since the last report because they came within a second of it.</summary>
        private int _since;
        private double _lastHit = double.NegativeInfinity;

        public Hit Observe(Sample s)
        {
            // The position is stored before the filters, so the next move is measured from this
            // sample even when this one is skipped.
            bool had = _has;
            float dx = s.X - _x, dy = s.Y - _y, dz = s.Z - _z;
            _x = s.X;
            _y = s.Y;
            _z = s.Z;
            _has = true;

            // The first sample after Reset only records where the body is.
            if (!had || s.Warping || s.DownOrCarried || s.AtCheckpoint || s.PacketGap > _maxGap)
                return null;

            float dist = (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
            if (dist <= _minDistance)
                return null;

            // Moves within a second of the last report are counted into the next one.
            if (s.Time - _lastHit < 1.0)
            {
                _since++;
                return null;
            }

            string more = _since > 0 ? string.Format(" (+{0} more since the last one)", _since) : "";
            string values = string.Format("distance={0:0.0}m gap={1:0.00}s", dist, s.PacketGap)
                + (_since > 0 ? string.Format(" unreported={0}", _since) : "");
            // The held-back count goes out with this report and then starts again from 0.
            _lastHit = s.Time;
            _since = 0;
            return new Hit(Id, _weight,
                string.Format("jumped {0:0} m in one update{1}", dist, more),
                values, s.Time);
        }

        public void Reset()
        {
            _has = false;
            _since = 0;
            _lastHit = double.NegativeInfinity;
        }
    }
}
