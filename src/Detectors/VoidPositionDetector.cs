namespace BadScoutWatcher.Detectors
{
    /// <summary>
    /// The body's position stays far below the map while its mode is otherwise ordinary, continuously.
    /// </summary>
    public sealed class VoidPositionDetector : ISampleDetector
    {
        public string Id { get { return "VoidPosition"; } }

        /// <summary>Height below which the body counts as under the map.</summary>
        private const float BelowMap = -1000f;
        /// <summary>How long the position must stay there before it counts as being there.</summary>
        private const double HoldSeconds = 2.0;

        /// <summary>Set once a checkpoint, a warp or being down or carried explains this visit.</summary>
        private bool _excused;
        private bool _reported;
        /// <summary>
        /// Negative infinity means the hold has not started. Reset puts this value back.
        /// </summary>
        private double _since = double.NegativeInfinity;

        public Hit Observe(Sample s)
        {
            // Coming back above the line clears the excuse and the report, so the next visit is
            // judged fresh.
            if (s.Y >= BelowMap)
            {
                Reset();
                return null;
            }
            // The excuse lasts for the rest of the visit, even after the checkpoint, warp or carry
            // has ended.
            if (s.AtCheckpoint || s.Warping || s.DownOrCarried)
                _excused = true;
            if (_excused || _reported)
                return null;
            if (double.IsNegativeInfinity(_since))
                _since = s.Time;
            if (s.Time - _since < HoldSeconds)
                return null;
            // At most one report per visit below the map.
            _reported = true;
            return new Hit(Id, 0.6f,
                string.Format("is {0:0} m below the map (position hidden in the void)", -s.Y),
                string.Format("y={0:0.0}", s.Y),
                s.Time);
        }

        public void Reset()
        {
            _since = double.NegativeInfinity;
            _excused = _reported = false;
        }
    }
}
