using System;
using System.Collections.Generic;

namespace BadScoutWatcher.Detectors
{
    /// <summary>
    /// The player spoke a clip and then said the same clip again with almost the same level shape -
    /// playing a recording back instead of anyone talking.
    /// </summary>
    public sealed class ReplayDetector : IVoiceDetector
    {
        public string Id { get { return "Replay"; } }

        /// <summary>Points each clip's level is resampled to. Fixed, so any two clips compare.</summary>
        private const int Points = 64;

        /// <summary>Seconds of silence that part one clip from the next.</summary>
        private const double SilenceGap = 0.3;

        private readonly double _minSeconds;
        /// <summary>Longest clip that is kept and compared.</summary>
        private readonly double _maxSeconds;
        private readonly float _minCorr;
        /// <summary>How far clip lengths may differ, as a fraction.</summary>
        private readonly float _lengthTolerance;
        private readonly float _weight;
        private readonly int _historySize;

        /// <summary>
        /// A remembered clip: its normalised level shape, its length, and how many times it has
        /// been heard.
        /// </summary>
        private sealed class Print
        {
            public float[] Shape;
            public double Seconds;
            public int Plays;
        }
        private readonly List<Print> _history = new List<Print>();

        /// <summary>
        /// Levels of the open clip, including the trailing quiet blocks. _quiet counts only those
        /// trailing blocks, because an active block sets it back to 0.
        /// </summary>
        private readonly List<float> _run = new List<float>();
        private int _quiet;
        private double _lastBlock = double.NaN;

        public ReplayDetector(double minSeconds = 1.5, double maxSeconds = 10.0,
            float minCorr = 0.95f, float lengthTolerance = 0.05f, int historySize = 20, float weight = 0.5f)
        {
            _minSeconds = minSeconds;
            _maxSeconds = maxSeconds;
            _minCorr = minCorr;
            _lengthTolerance = lengthTolerance;
            _historySize = historySize;
            _weight = weight;
        }

        public Hit Observe(VoiceBlock b)
        {
            Hit hit = null;

            // A long gap with speech still open means the clip never reached the silence that would
            // have closed it, so close it as of the last block.
            if (_run.Count > 0 && b.Time - _lastBlock > SilenceGap)
                hit = Close(_lastBlock);
            // This is updated on every block, active or not, so both the gap test and Tick measure
            // from the latest block.
            _lastBlock = b.Time;

            if (b.Active)
            {
                _run.Add(b.Db);
                _quiet = 0;
                return hit;
            }
            if (_run.Count == 0)
                return hit;

            // Quiet blocks stay in the run, so a pause shorter than SilenceGap remains part of the
            // clip.
            _run.Add(b.Db);
            _quiet++;
            // Each block is 20 ms of audio.
            if (_quiet * VoiceAnalysis.BlockSeconds < SilenceGap)
                return hit;

            Hit closed = Close(b.Time);
            // One block can close two clips: the stale one, by the gap, and this one. Only one hit
            // is returned, and this block's clip takes precedence.
            return closed ?? hit;
        }

        public Hit Tick(double now)
        {
            // Tick closes an open clip once blocks stop arriving for longer than SilenceGap.
            if (_run.Count == 0 || now - _lastBlock <= SilenceGap)
                return null;
            return Close(now);
        }

        private Hit Close(double time)
        {
            // The trailing quiet blocks are dropped, so the clip ends at its last active block.
            // Quiet blocks inside the clip are kept.
            int sounding = _run.Count - _quiet;
            List<float> values = _run.GetRange(0, Math.Max(0, sounding));
            _run.Clear();
            _quiet = 0;

            // Example: 100 blocks make 2.0 s, which falls inside the default 1.5 to 10 s range.
            double seconds = values.Count * VoiceAnalysis.BlockSeconds;
            if (seconds < _minSeconds || seconds > _maxSeconds)
                return null;

            float[] shape = Shape(values);
            if (shape == null)
                return null;

            foreach (Print previous in _history)
            {
                // Clips of different lengths cannot be the same clip played back.
                if (Math.Abs(previous.Seconds - seconds) > _lengthTolerance * Math.Max(previous.Seconds, seconds))
                    continue;
                float corr = Correlation(previous.Shape, shape);
                if (corr < _minCorr)
                    continue;

                // The first history entry that matches takes the play. A matched clip is not added
                // to the history again.
                previous.Plays++;
                return new Hit(Id, _weight,
                    string.Format("played the same {0:0.0} s clip again ({1}x)", seconds, previous.Plays),
                    string.Format("corr={0:0.000} seconds={1:0.00}", corr, seconds),
                    time);
            }

            _history.Add(new Print { Shape = shape, Seconds = seconds, Plays = 1 });
            // The oldest clip is dropped once there are more than _historySize (20 by default).
            if (_history.Count > _historySize)
                _history.RemoveAt(0);
            return null;
        }

        /// <summary>Level over time, indexed on the clip's own length and normalised so volume drops out.</summary>
        private static float[] Shape(List<float> values)
        {
            float[] shape = new float[Points];
            for (int i = 0; i < Points; i++)
            {
                // Linear resampling onto 64 points. With 100 values, point 1 sits at 99/63 ≈
                // 1.571, between values 1 and 2, and point 63 sits exactly on value 99.
                double at = i * (values.Count - 1) / (double)(Points - 1);
                int lo = (int)at;
                int hi = Math.Min(lo + 1, values.Count - 1);
                shape[i] = (float)(values[lo] + (values[hi] - values[lo]) * (at - lo));
            }

            double mean = 0;
            foreach (float v in shape)
                mean += v;
            mean /= Points;

            double var = 0;
            foreach (float v in shape)
                var += (v - mean) * (v - mean);
            double sd = Math.Sqrt(var / Points);
            // A clip this flat is neither matched nor remembered.
            if (sd < 1.0)
                return null; // nothing to match on

            for (int i = 0; i < Points; i++)
                shape[i] = (float)((shape[i] - mean) / sd);
            return shape;
        }

        private static float Correlation(float[] a, float[] b)
        {
            double sum = 0;
            for (int i = 0; i < Points; i++)
                sum += a[i] * b[i];
            // Both shapes are scaled to mean 0 and population standard deviation 1, so this mean
            // of products is their correlation, between -1 and 1.
            return (float)(sum / Points);
        }
    }
}
