/*
 * Reports when the microphone blocks marked active within a sliding time window add up to at least
 * a set share of that window. Judging waits until a full window has passed since the first block
 * or the last report. A report empties the queue and restarts that wait.
 */
using System.Collections.Generic;

namespace BadScoutWatcher.Detectors
{
    /// <summary>
    /// The microphone has never paused for much of a long window. The share of active blocks
    /// over the window is what is compared.
    /// </summary>
    public sealed class NonstopDetector : IVoiceDetector
    {
        public string Id { get { return "Nonstop"; } }

        private readonly double _window;
        private readonly float _minActive;
        private readonly float _weight;
        /// <summary>
        /// Holds only the times of active blocks, so the queue's count stands for the active time
        /// inside the window.
        /// </summary>
        private readonly Queue<double> _active = new Queue<double>();
        private double _since = double.NaN;

        public NonstopDetector(double windowSeconds = 30.0, float minActive = 0.90f, float weight = 0.25f)
        {
            _window = windowSeconds;
            _minActive = minActive;
            _weight = weight;
        }

        public Hit Observe(VoiceBlock b)
        {
            if (double.IsNaN(_since))
                _since = b.Time;
            if (b.Active)
                _active.Enqueue(b.Time);
            while (_active.Count > 0 && _active.Peek() < b.Time - _window)
                _active.Dequeue();

            // The 1e-9 absorbs rounding, so a block that arrives exactly one window after _since
            // is still judged.
            if (b.Time - _since < _window - 1e-9)
                return null;
            // Each block is 20 ms of audio.
            double active = _active.Count * VoiceAnalysis.BlockSeconds;
            // With the defaults, the window needs 0.90 × 30 = 27 s of active blocks before it is
            // reported.
            if (active < _minActive * _window)
                return null;

            _active.Clear();
            _since = b.Time;
            return new Hit(Id, _weight,
                string.Format("mic never paused for {0:0} s", _window),
                string.Format("active={0:0.0}s", active),
                b.Time);
        }

        /// <summary>
        /// Does nothing; reports come only from Observe.
        /// </summary>
        public Hit Tick(double now)
        {
            return null;
        }
    }
}
