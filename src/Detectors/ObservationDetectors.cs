/*
 * Holds per-scout movement detectors and a per-sender push counter. FlightDetector and
 * FlingDetector keep a single stream's state in fields with no player key. One instance must
 * therefore see one scout's Samples in time order, and each offers Reset for per-session state.
 * ForceSpamDetector works on RpcFacts instead and keeps a queue of push times for each sender
 * actor. All three return null until a threshold is crossed, then return one Hit.
 */
using System;
using System.Collections.Generic;
using BadScoutWatcher.Detectors;

namespace BadScoutWatcher.Detectors
{
    /// <summary>
    /// One remote player's position and walking or climbing state at one moment.
    /// </summary>
    /// <remarks>PacketGap is the time since this scout's own previous packet.</remarks>
    public struct Sample
    {
        public double Time;
        public float PacketGap;
        public float X, Y, Z;
        public float VX, VY, VZ;
        public bool Grounded;
        public bool Climbing;
        public bool Rope;
        public bool Sprinting;
        public float Stamina;
        public float MaxStamina;
        public float ExtraStamina;
        public float Hunger;
        public float Injury;
        public bool DownOrCarried;
        public bool FlightExempt;
        public bool LandingExempt;
        public bool InRun;
        public bool Warping;
        public float SolidThickness;
        public bool Hanging;
        public bool HungerBlocked;
        public bool StaminaBuffed;
        public bool SpeedBuffed;
        public bool AtCheckpoint;
        public bool JumpExempt;
        public bool OwnJump;
        public float FloorBelow;

        /// <summary>
        /// Counts speed across the ground only; vertical velocity is left out. Example: VX 3 and VZ
        /// 4 give 5.
        /// </summary>
        public float HorizontalSpeed { get { return (float)Math.Sqrt(VX * VX + VZ * VZ); } }
    }

    /// <summary>
    /// A remote player who has been airborne long enough while no walking or climbing state applies.
    /// </summary>
    public sealed class FlightDetector : ISampleDetector
    {
        private readonly float _minSeconds;
        private readonly float _weight;
        /// <summary>
        /// _airborne is the counted flight time since the scout last touched ground or was exempt.
        /// _reported is how many one-second steps past the minimum have already produced a hit.
        /// </summary>
        private double _airborne;
        private int _reported;

        public string Id { get { return DetectorIds.Flight; } }

        /// <summary>
        /// NaN means no sample yet, so the first Clock.Step after creation or Reset returns 0.
        /// </summary>
        private double _last = double.NaN;

        /// <summary>
        /// Creates the detector.
        /// </summary>
        public FlightDetector(float minSeconds = 6.0f, float weight = 0.15f)
        {
            _minSeconds = minSeconds;
            _weight = weight;
        }

        private double _launchedUntil = double.NegativeInfinity;
        private const float LaunchSpeed = 10.0f;
        private const double LaunchSeconds = 5.0;

        public Hit Observe(Sample s)
        {
            // The clock advances before the grounded check. That way the first airborne sample
            // after landing measures from the previous sample, not from the last airborne one.
            double dt = Clock.Step(ref _last, s.Time);
            bool grounded = s.Grounded || s.Climbing || s.Rope || s.Hanging || s.DownOrCarried;
            // Any ground-like state or exemption clears both counters, so each flight starts from
            // zero and can be reported again.
            if (grounded || s.FlightExempt)
            {
                _airborne = 0;
                _reported = 0;
                return null;
            }
            // A fast upward launch gives a few seconds in which airborne time does not count.
            if (s.VY > LaunchSpeed)
            {
                _launchedUntil = s.Time + LaunchSeconds;
            }
            // Time only accrues when the scout is not falling faster than 1 unit per second and
            // the launch window has passed. A faster fall pauses the count without clearing it.
            if (s.VY >= -1.0f && s.Time > _launchedUntil)
            {
                _airborne += dt;
            }
            if (_airborne < _minSeconds)
            {
                return null;
            }

            // Gives one hit per whole second past the minimum. With the default 6 s: at 6.0 s the
            // step is 1 and is reported; at 6.9 s it is still 1 and stays quiet; at 7.0 s it
            // becomes 2 and reports again.
            int step = (int)Math.Floor(_airborne - _minSeconds) + 1;
            if (step <= _reported)
            {
                return null;
            }
            _reported = step;
            return new Hit(Id, _weight,
                string.Format("airborne {0:0} s without falling", Math.Floor(_airborne)),
                string.Format("airborne={0:0.0}s vy={1:0.0}", _airborne, s.VY), s.Time);
        }

        /// <summary>
        /// Clears per-session state.
        /// </summary>
        public void Reset()
        {
            _last = double.NaN;
            _airborne = 0;
            _reported = 0;
            _launchedUntil = double.NegativeInfinity;
        }
    }

    /// <summary>
    /// Large moves between packets that keep reversing direction.
    /// </summary>
    /// <remarks>
    /// Samples after a warp, while down or carried, at a checkpoint, or after a packet
    /// gap longer than the limit break the chain of directions.
    /// </remarks>
    public sealed class FlingDetector : ISampleDetector
    {
        private readonly int _reversals;
        private readonly double _window;
        private readonly float _minDistance;
        private readonly float _maxGap;
        private readonly double _cooldown;
        private readonly float _weight;

        public string Id { get { return DetectorIds.Fling; } }

        private readonly Queue<double> _times = new Queue<double>();
        /// <summary>
        /// _has marks the stored position as valid. _hasDir marks _dx, _dy and _dz as holding the
        /// direction of the last move longer than the minimum distance.
        /// </summary>
        private bool _has;
        private bool _hasDir;
        private float _x, _y, _z;
        private float _dx, _dy, _dz;
        private double _quietUntil = double.NegativeInfinity;

        /// <summary>Creates the detector.</summary>
        public FlingDetector(float minDistance = 25.0f, float maxGap = 0.50f,
                             int reversals = 8, double windowSeconds = 2.0,
                             double cooldownSeconds = 10.0, float weight = 0.6f)
        {
            _minDistance = minDistance;
            _maxGap = maxGap;
            _reversals = reversals;
            _window = windowSeconds;
            _cooldown = cooldownSeconds;
            _weight = weight;
        }

        public Hit Observe(Sample s)
        {
            // The position is stored before any check, so the next delta always runs from this
            // sample, even when this sample breaks the chain.
            bool hadPrev = _has;
            float dx = s.X - _x;
            float dy = s.Y - _y;
            float dz = s.Z - _z;
            _x = s.X;
            _y = s.Y;
            _z = s.Z;
            _has = true;

            // Packet gaps, warps and checkpoint snaps are not counted as moves.
            if (!hadPrev || s.Warping || s.DownOrCarried || s.AtCheckpoint
                || s.PacketGap > _maxGap)
            {
                _hasDir = false;
                return null;
            }

            float distance = (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
            // Short moves neither count nor replace the stored direction. A reversal is therefore
            // measured between consecutive long moves, even with small steps between them.
            if (distance <= _minDistance)
            {
                return null;
            }
            // A negative dot product means the new move points more than 90 degrees away from the
            // previous long move. The direction is still updated during the cooldown, so the first
            // move afterwards compares against the latest one.
            bool reversed = _hasDir && dx * _dx + dy * _dy + dz * _dz < 0.0f;
            _dx = dx;
            _dy = dy;
            _dz = dz;
            _hasDir = true;
            if (!reversed || s.Time < _quietUntil)
            {
                return null;
            }

            _times.Enqueue(s.Time);
            // Example with the defaults: the eighth reversal within 2 s of the oldest kept one
            // reports. A reversal more than 2 s after the oldest drops that oldest entry first.
            while (_times.Count > 0 && s.Time - _times.Peek() > _window)
            {
                _times.Dequeue();
            }
            if (_times.Count < _reversals)
            {
                return null;
            }

            double span = s.Time - _times.Peek();
            int count = _times.Count;
            // After a hit, the next report needs eight fresh reversals and at least 10 s to pass.
            _times.Clear();
            _quietUntil = s.Time + _cooldown;
            return new Hit(Id, _weight,
                string.Format("jittered back and forth {0:0} m, {1} times in {2:0.0} s (fling cheat)",
                              distance, count, span),
                string.Format("distance={0:0.0}m reversals={1} span={2:0.00}s gap={3:0.00}s",
                              distance, count, span, s.PacketGap), s.Time);
        }

        /// <summary>
        /// Clears per-session state.
        /// </summary>
        public void Reset()
        {
            // The stored coordinates are left as they are, but with _has false the next sample's
            // delta is discarded.
            _has = false;
            _hasDir = false;
            _times.Clear();
        }
    }

    public sealed class ForceSpamDetector
    {
        private readonly int _minCount;
        private readonly double _window;
        private readonly float _weight;
        /// <summary>
        /// Keyed by sender actor only, so pushes on different targets add up together. The reason
        /// text names the target of the push that crossed the threshold.
        /// </summary>
        private readonly Dictionary<int, Queue<double>> _bySender = new Dictionary<int, Queue<double>>();

        /// <summary>
        /// Creates the detector.
        /// </summary>
        public ForceSpamDetector(int minCount = 5, double windowSeconds = 2.0, float weight = 0.5f)
        {
            _minCount = minCount;
            _window = windowSeconds;
            _weight = weight;
        }

        public Hit Observe(in RpcFacts f)
        {
            if ((f.Method != "RPCA_AddForceToBodyPart" && f.Method != "RPCA_AddForceAtPosition")
                || !f.TargetIsCharacter || f.SenderActor == f.TargetOwnerActor
                || f.SenderIsHost || f.SenderHoldingRescueHook || f.TargetHeldByCreature)
            {
                return null;
            }

            Queue<double> queue;
            if (!_bySender.TryGetValue(f.SenderActor, out queue))
            {
                queue = new Queue<double>();
                _bySender[f.SenderActor] = queue;
            }
            queue.Enqueue(f.Time);
            // Example with the defaults: pushes at 0.0, 0.5, 1.0, 1.5 and 1.9 s are five within 2
            // s and report. Had the first been at -0.2 s, it would be dropped here, leaving four.
            while (queue.Count > 0 && f.Time - queue.Peek() > _window)
            {
                queue.Dequeue();
            }
            if (queue.Count < _minCount)
            {
                return null;
            }

            int count = queue.Count;
            // Emptying the sender's queue means another hit needs five new pushes; there is no
            // other cooldown.
            queue.Clear();
            return new Hit("ForceSpam", _weight,
                string.Format("shoved {0} {1} times in {2:0} s", f.TargetName, count, _window),
                string.Format("count={0} window={1:0.0}s", count, _window), f.Time);
        }
    }
}
