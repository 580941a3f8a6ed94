using System;
using System.Collections.Generic;

namespace BadScoutWatcher.Detectors
{
    /// <summary>
    /// Voice chat is running but nobody is talking - a long window of essentially identical microphone
    /// blocks.
    /// </summary>
    public sealed class NotSpeechDetector : IVoiceDetector
    {
        public string Id { get { return "NotSpeech"; } }

        /// <summary>Seconds of audio compared.</summary>
        private readonly double _window;
        /// <summary>Share of the window that must have passed the microphone gate.</summary>
        private readonly float _minActive;
        /// <summary>Largest span of block levels that still counts as nobody talking.</summary>
        private readonly float _maxDepth;
        private readonly float _weight;

        /// <summary>
        /// Every block, active or not, from the last window.
        /// </summary>
        private readonly Queue<VoiceBlock> _blocks = new Queue<VoiceBlock>();
        private double _since = double.NaN;

        public NotSpeechDetector(double windowSeconds = 8.0, float minActive = 0.80f,
            float maxDepthDb = 10f, float weight = 0.3f)
        {
            _window = windowSeconds;
            _minActive = minActive;
            _maxDepth = maxDepthDb;
            _weight = weight;
        }

        public Hit Observe(VoiceBlock b)
        {
            if (double.IsNaN(_since))
                _since = b.Time;

            _blocks.Enqueue(b);
            while (_blocks.Count > 0 && _blocks.Peek().Time < b.Time - _window)
                _blocks.Dequeue();

            if (b.Time - _since < _window - 1e-9)
                return null;

            List<float> depths = new List<float>(_blocks.Count);
            int active = 0;
            foreach (VoiceBlock q in _blocks)
            {
                depths.Add(q.Db);
                if (q.Active) active++;
            }

            // Each block is 20 ms of audio.
            if (active * VoiceAnalysis.BlockSeconds < _minActive * _window)
                return null;

            // Sorting works on the copy in depths. The queue keeps its time order.
            depths.Sort();
            // The spread runs from the 10th to the 90th percentile, so the loudest and quietest
            // tenth are ignored. With 400 blocks it is sorted[359] minus sorted[40].
            float depth = depths[(int)(depths.Count * 0.9) - 1] - depths[(int)(depths.Count * 0.1)];
            if (depth >= _maxDepth)
                return null;

            // Clearing means the next report needs a fresh full window.
            _blocks.Clear();
            _since = b.Time;
            return new Hit(Id, _weight,
                string.Format("{0:0} s of audio with no speech rhythm", _window),
                string.Format("depth={0:0.0}dB", depth),
                b.Time);
        }

        public Hit Tick(double now)
        {
            return null;
        }
    }
}
