/*
 * Listens to one scout's voice. ExtraDetectorEngine adds this component to the object that plays
 * the character's voice, so Unity passes every buffer of that voice through OnAudioFilterRead on
 * the audio thread. While Active, the buffers are gathered and cut into 20 ms VoiceBlocks by
 * VoiceAnalysis.ToBlocks and queued in Blocks, which the engine drains on the main thread and hands
 * to the voice detectors. The sound itself is never changed. Unity calls must stay on the main
 * thread, so Update publishes the current WatchClock time and output sample rate for the audio
 * thread to read; block times run on from the previous buffer and are only moved up to the
 * published time when they fall more than 0.25 s behind it, as after the voice stopped playing.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace BadScoutWatcher.Detectors
{
    /// <summary>
    /// Captures a voice's audio as measured blocks for the voice detectors.
    /// </summary>
    public sealed class VoiceTap : MonoBehaviour
    {
        /// <summary>
        /// At most this many blocks (60 s of audio) wait in Blocks. Newer blocks are dropped while
        /// nobody drains the queue, so a stalled engine cannot make it grow without end.
        /// </summary>
        private const int MaxQueued = 3000;

        /// <summary>
        /// Block times further than this behind the published clock, e.g. after the voice stopped
        /// playing for a while, are moved up to it. It stays below the 0.3 s of silence after which
        /// ReplayDetector closes a clip, so a lagging block time never cuts a clip short.
        /// </summary>
        private const double MaxDrift = 0.25;

        /// <summary>
        /// Captures only while true. Set on the main thread, read on the audio thread.
        /// </summary>
        public volatile bool Active;

        /// <summary>
        /// Blocks captured on the audio thread, oldest first, waiting for the main thread.
        /// </summary>
        public readonly ConcurrentQueue<VoiceBlock> Blocks = new ConcurrentQueue<VoiceBlock>();

        /// <summary>
        /// The latest WatchClock.Now seen on the main thread; NaN until Awake has run.
        /// </summary>
        private double _published = double.NaN;
        private volatile int _sampleRate;

        /// <summary>
        /// Audio-thread only: samples not yet making up a whole block, carried to the next buffer,
        /// with the time of their first frame and the layout they were captured in. A NaN start
        /// means the next buffer must be anchored to the published time.
        /// </summary>
        private readonly List<float> _pending = new List<float>();
        private double _pendingStart = double.NaN;
        private int _pendingChannels;
        private int _pendingRate;

        private void Awake()
        {
            Publish();
        }

        private void Update()
        {
            Publish();
        }

        /// <summary>
        /// Hands the main thread's clock and the output sample rate to the audio thread.
        /// </summary>
        private void Publish()
        {
            Interlocked.Exchange(ref _published, WatchClock.Now);
            _sampleRate = AudioSettings.outputSampleRate;
        }

        /// <summary>
        /// Called by Unity on the audio thread with interleaved samples. The data is read, never
        /// written, so what the player hears is unchanged.
        /// </summary>
        private void OnAudioFilterRead(float[] data, int channels)
        {
            if (!Active)
            {
                // Capture that resumes later starts again from the published time.
                _pendingStart = double.NaN;
                return;
            }

            int sampleRate = _sampleRate;
            double published = Interlocked.CompareExchange(ref _published, 0.0, 0.0);
            if (data == null || channels <= 0 || sampleRate <= 0 || double.IsNaN(published))
                return;

            try
            {
                // The first buffer, one after a change of layout, or one after a pause in the sound
                // starts afresh at the published time; otherwise it follows on straight from the
                // samples already held, even while a slow frame leaves the published time behind.
                double pendingEnd = _pendingStart + (double)(_pending.Count / Math.Max(1, _pendingChannels)) / Math.Max(1, _pendingRate);
                if (double.IsNaN(_pendingStart) || channels != _pendingChannels || sampleRate != _pendingRate
                    || pendingEnd < published - MaxDrift)
                {
                    _pending.Clear();
                    _pendingStart = published;
                    _pendingChannels = channels;
                    _pendingRate = sampleRate;
                }

                // Buffers are often shorter than a block (256 frames against 960 at 48000 Hz), so
                // samples are gathered until whole blocks exist; only those are measured and the
                // rest waits for the next buffer. A stray sample past the last whole frame is left
                // out, so the channels stay aligned.
                _pending.AddRange(new ArraySegment<float>(data, 0, data.Length - data.Length % channels));
                int blockFrames = Math.Max(1, (int)Math.Round(sampleRate * VoiceAnalysis.BlockSeconds));
                int wholeFrames = _pending.Count / channels / blockFrames * blockFrames;
                if (wholeFrames == 0)
                    return;

                float[] samples = new float[wholeFrames * channels];
                _pending.CopyTo(0, samples, 0, samples.Length);
                _pending.RemoveRange(0, samples.Length);

                List<VoiceBlock> blocks = VoiceAnalysis.ToBlocks(samples, channels, sampleRate, _pendingStart);
                _pendingStart += (double)wholeFrames / sampleRate;
                foreach (VoiceBlock block in blocks)
                {
                    if (Blocks.Count >= MaxQueued)
                        break;
                    Blocks.Enqueue(block);
                }
            }
            catch
            {
                // An exception must never reach the audio thread's caller; the buffer is skipped.
            }
        }
    }
}
