/*
 * Turns captured audio into 20 ms VoiceBlock measurements and watches them for sustained loud or
 * clipped sound. ToBlocks mixes interleaved channels to mono and records each block's RMS level in
 * decibels and its fraction of clipped frames. EarrapeDetector takes those blocks in time order,
 * since its window drops old entries from the front.
 */
using System;
using System.Collections.Generic;

namespace BadScoutWatcher.Detectors
{
    /// <summary>
    /// Splits captured audio into short blocks of loudness and clipping.
    /// </summary>
    public static class VoiceAnalysis
    {
        public const double BlockSeconds = 0.02;
        private const float ClipLevel = 0.98f;

        /// <summary>
        /// Mixes interleaved samples to mono and measures each block.
        /// </summary>
        public static List<VoiceBlock> ToBlocks(float[] samples, int channels, int sampleRate, double startTime)
        {
            List<VoiceBlock> blocks = new List<VoiceBlock>();
            if (samples == null || channels <= 0 || sampleRate <= 0)
            {
                return blocks;
            }
            int frames = samples.Length / channels;
            // Example: 48000 Hz gives 960 frames per block and 44100 Hz gives 882. A trailing
            // partial frame in samples is dropped by the integer division above.
            int blockFrames = Math.Max(1, (int)Math.Round(sampleRate * BlockSeconds));
            int start = 0;
            int index = 0;
            while (start < frames)
            {
                int end = Math.Min(frames, start + blockFrames);
                // A final short block is kept only if it has at least half a block of frames.
                // Example at 960 frames: 540 leftover frames are measured as one block of 540,
                // while 440 are dropped.
                if (end - start < blockFrames / 2)
                {
                    break;
                }
                double sumSquares = 0.0;
                int clipped = 0;
                for (int frame = start; frame < end; frame++)
                {
                    float mono = 0f;
                    bool clip = false;
                    for (int channel = 0; channel < channels; channel++)
                    {
                        float value = samples[frame * channels + channel];
                        mono += value;
                        // A frame counts as clipped if any single channel reaches 0.98 in
                        // magnitude, even when the mono mix is quieter.
                        if (value >= ClipLevel || value <= -ClipLevel)
                        {
                            clip = true;
                        }
                    }
                    mono /= channels;
                    sumSquares += mono * mono;
                    if (clip)
                    {
                        clipped++;
                    }
                }
                int count = end - start;
                // Block times step by exactly BlockSeconds from startTime, whatever the rounded
                // frame count was.
                blocks.Add(new VoiceBlock
                {
                    Time = startTime + index * BlockSeconds,
                    Db = ToDb((float)Math.Sqrt(sumSquares / count)),
                    ClipFraction = (float)clipped / count,
                });
                start += blockFrames;
                index++;
            }
            return blocks;
        }

        /// <summary>
        /// Converts an RMS level to decibels, with silence at -120 dB.
        /// </summary>
        public static float ToDb(float rms)
        {
            // The cut-off matches the curve, since 20 times log10 of 1e-6 is -120. Full scale 1.0
            // gives 0 dB and 0.5 gives about -6 dB.
            return rms <= 1e-06f ? -120f : 20f * (float)Math.Log10(rms);
        }
    }

    /// <summary>
    /// The loudness and clipping of one short block of audio.
    /// </summary>
    public struct VoiceBlock
    {
        public const float ActiveDb = -45f;
        public double Time;
        public float Db;
        public float ClipFraction;

        public bool Active { get { return Db > ActiveDb; } }
    }

    /// <summary>
    /// Clipping or near-full-scale audio for several seconds within a short window.
    /// </summary>
    public sealed class EarrapeDetector : IVoiceDetector
    {
        private readonly int _minBlocks;
        private readonly float _minSeconds;
        private readonly float _weight;
        private readonly double _window;
        private readonly Queue<double> _loud = new Queue<double>();

        /// <summary>
        /// Creates the detector.
        /// </summary>
        public EarrapeDetector(float minLoudSeconds = 2.0f, double windowSeconds = 3.0,
                               float weight = 0.3f)
        {
            _minSeconds = minLoudSeconds;
            // The default 2 s becomes 100 blocks of 20 ms.
            _minBlocks = (int)Math.Round(minLoudSeconds / VoiceAnalysis.BlockSeconds);
            _window = windowSeconds;
            _weight = weight;
        }

        public string Id { get { return DetectorIds.Earrape; } }

        public Hit Observe(VoiceBlock b)
        {
            // A block counts as loud when it clips or comes within 3 dB of full scale.
            if (b.ClipFraction >= 0.02f || b.Db >= -3.0f)
            {
                // Loud means at least 2% of the block's frames clipped, or a level of -3 dB or
                // higher.
                _loud.Enqueue(b.Time);
            }
            // Eviction runs on every block, quiet ones included, so the loud blocks must gather
            // inside the window. With the defaults, 100 loud blocks within 3 s report.
            while (_loud.Count > 0 && b.Time - _loud.Peek() > _window)
            {
                _loud.Dequeue();
            }
            if (_loud.Count < _minBlocks)
            {
                return null;
            }
            // Clearing means continued loudness reports again only after another full set of loud
            // blocks. The reason quotes the configured minimum, not a measured length.
            _loud.Clear();
            return new Hit(Id, _weight,
                string.Format("blasted clipping-loud audio for {0:0} s", _minSeconds),
                string.Format("db={0:0.0} clip={1:0.00}", b.Db, b.ClipFraction), b.Time);
        }

        /// <summary>
        /// Never reports; all detection happens in Observe.
        /// </summary>
        public Hit Tick(double now) { return null; }
    }
}
