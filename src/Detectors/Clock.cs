namespace BadScoutWatcher.Detectors
{
    /// <summary>
    /// Turns timestamps into times between observations.
    /// </summary>
    /// <remarks>
    /// A backwards step, or one longer than the allowed maximum, counts as no time.
    /// </remarks>
    public static class Clock
    {
        /// <summary>
        /// Returns the time since the last observation and advances it.
        /// </summary>
        public static double Step(ref double last, double now, double maxDt = 0.5)
        {
            // A NaN last means there is no earlier observation. The first call returns 0 and only
            // records now.
            double previous = last;
            last = now;
            if (double.IsNaN(previous))
            {
                return 0.0;
            }
            double dt = now - previous;
            // For example, with last 10.0 and the default maxDt of 0.5, a now of 10.3 gives 0.3,
            // while 11.0 or 9.9 gives 0.
            return dt < 0.0 || dt > maxDt ? 0.0 : dt;
        }
    }
}
