/*
 * Flags a body whose sample reports at least a set thickness of solid terrain. Each sample is
 * judged on its own, and nothing is remembered between calls.
 */
namespace BadScoutWatcher.Detectors
{
    /// <summary>
    /// The body is embedded in solid terrain while the game is ordinary. Experimental.
    /// </summary>
    public sealed class NoclipDetector : ISampleDetector
    {
        public string Id { get { return "Noclip"; } }

        private readonly float _minThickness;
        private readonly float _weight;

        public NoclipDetector(float minThickness = 0.6f, float weight = 0.3f)
        {
            _minThickness = minThickness;
            _weight = weight;
        }

        public Hit Observe(Sample s)
        {
            // Thickness equal to the minimum counts, so at the default a sample reading 0.6 m is
            // reported. With no hold or cooldown, each qualifying sample returns its own Hit.
            if (s.Warping || s.DownOrCarried || s.SolidThickness < _minThickness)
                return null;
            return new Hit(Id, _weight,
                string.Format("moved through solid terrain ({0:0.0} m)", s.SolidThickness),
                string.Format("solid={0:0.00}m", s.SolidThickness),
                s.Time);
        }

        /// <summary>
        /// Empty because the detector keeps no state.
        /// </summary>
        public void Reset()
        {
        }
    }
}
