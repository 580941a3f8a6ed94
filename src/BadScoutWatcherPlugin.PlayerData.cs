/*
 * Declares the per-player state record and the small interface state holders that the rest of the
 * partial plugin class shares. PlayerData holds no logic: it is a mutable set of timers, heights,
 * counters, timestamp queues and flags, one object per watched player, which detection code reads
 * and updates from frame to frame. Every rule about these values therefore lives in the code that
 * writes them. The defaults mark "never happened" or "not yet sampled", so that code can tell a
 * fresh record apart from a real reading.
 */
using BepInEx;
using BepInEx.Configuration;
using Photon.Realtime;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BadScoutWatcher
{
    public partial class BadScoutWatcherPlugin : BaseUnityPlugin, IInRoomCallbacks
    {
        public partial class PlayerData
        {
            public string PlayerId { get; set; } = string.Empty;
            private string playerName = string.Empty;
            public string RawName { get; private set; } = string.Empty;
            /// <summary>
            /// Photon numbers actors from 1, so -1 marks a record not yet tied to anyone in the
            /// room.
            /// </summary>
            public int ActorNumber = -1;
            public int ThreatScore = 0;
            public List<Offense> Offenses = new List<Offense>();
            public List<float> ProofTimes = new List<float>();
            public bool IsTrusted = false;
            public bool IsMuted = false;
            public float LastCheckTime = 0f;
            public float AirborneTimer = 0f;
            public float StationaryUngroundedTimer = 0f;
            /// <summary>
            /// -1 lies before any real game time, so it marks that no airborne phase has started.
            /// </summary>
            public float AirborneStartedAt = -1f;
            public bool AirborneFlagged = false;
            public float AirborneReportAt = 0f;
            public string AirborneBannerText = string.Empty;
            public float AirborneFlagHeight = -1f;
            public float FloorHeightPeak = 0f;
            public float FloorHeightNow = -1f;
            /// <summary>
            /// Starting far in the past means any time elapsed since this moment comes out large,
            /// so the first floor sample is never treated as recent.
            /// </summary>
            public float FloorSampledAt = -999f;
            /// <summary>
            /// NaN compares false with every number, so code must test it with float.IsNaN before
            /// using it as a ground height.
            /// </summary>
            public float GroundRefY = float.NaN;
            /// <summary>
            /// Negative infinity loses to any real height under Math.Max, so the first sample taken
            /// becomes the peak.
            /// </summary>
            public float ClimbPeakY = float.NegativeInfinity;
            public bool AirborneInjuryObserved = false;
            public float AirborneStartY = float.NaN;
            public float AirbornePeakY = float.NegativeInfinity;
            public bool HasLastGroundedPosition = false;
            public bool HasLastObservedPosition = false;
            public bool FlingAirborneSuspected = false;
            public bool AirborneSnapbackActive = false;
            public bool AirborneSnapbackApplied = false;
            public bool AirborneSnapbackWarned = false;
            public float FlingingUntil = -1f;
            public int SuspiciousFrameBuffer = 0;
            /// <summary>
            /// Only the contents change; the queue object itself stays the same for the whole life
            /// of the record.
            /// </summary>
            public readonly Queue<float> RecentSpeeds = new Queue<float>();
            /// <summary>
            /// Like the other -999 times, this keeps the time since the last flag large until a
            /// first flag is recorded.
            /// </summary>
            public float LastVelocityFlagTime = -999f;
            public bool HasLastFramePosition = false;
            public float LastAirborneFlagTime = -999f;
            /// <summary>
            /// The landing fields use the same markers: negative infinity for a peak not yet seen,
            /// NaN for a ground height not yet sampled.
            /// </summary>
            public float LandingPeakY = float.NegativeInfinity;
            public float LandingGroundY = float.NaN;
            public bool HasLandingGroundSample = false;
            public float LandingStartedAt = -1f;
            public float LandingAirborneDuration = 0f;
            public float LandingCandidateHeight = 0f;
            public float LandingCandidatePeakY = float.NegativeInfinity;
            public float LandingCandidateLandingY = float.NaN;
            public float InjuryBeforeLanding = 0f;
            public float LandingMaxInjury = 0f;
            public bool LandingDamageObserved = false;
            public int InjuryEventCount = 0;
            public int InjuryEventsAtLandingStart = 0;
            public float LandingAt = -1f;
            public bool IsAirborneForLanding = false;
            public bool LandingCheckPending = false;
            public bool LandingExempt = false;
            public float LastLandingFlagTime = -999f;
            public int SpawnedItemsCount = 0;
            public int DroppedItemsCount = 0;
            public bool ItemActivityObserved = false;
            public bool InventoryActivityObserved = false;
            public bool InventoryBaselineInitialized = false;
            public bool LocalMovementMonitorLogged = false;
            /// <summary>
            /// These queues hold timestamps, so counting the entries after old ones are removed
            /// gives the number of events in a recent time window.
            /// </summary>
            public readonly Queue<float> ItemSpawnTimes = new Queue<float>();
            public readonly Queue<float> ItemDropTimes = new Queue<float>();
            /// <summary>
            /// Each string key gets its own timestamp queue, so repeats of one kind of item can be
            /// counted apart from all spawns.
            /// </summary>
            public readonly Dictionary<string, Queue<float>> SameItemSpawnTimes = new Dictionary<string, Queue<float>>();
            public readonly Queue<float> InventoryAddTimes = new Queue<float>();
            public readonly Queue<float> UnattributedInventoryTimes = new Queue<float>();
            /// <summary>
            /// Maps an integer id to a time, which lets the same id be recognised if it shows up
            /// again soon after.
            /// </summary>
            public readonly Dictionary<int, float> RecentItemInstanceIds = new Dictionary<int, float>();
            public readonly Dictionary<int, float> RecentItemDropIds = new Dictionary<int, float>();
            public int InventoryAddedItemsCount = 0;
            public float LastItemFloodFlagTime = -999f;
            public float FloodDeleteUntil = -1f;
            public int FloodDeletedCount = 0;
            public readonly Queue<FloodItemRef> RecentFloodItems = new Queue<FloodItemRef>();
            public float LastItemDeleteLogTime = -999f;
            public float LastItemThresholdLogTime = -999f;
            public float LastInventoryThresholdLogTime = -999f;
            public float LastTrustedSuppressionLogTime = -999f;
            public float LastMuteRefreshTime = -999f;
            public float LastDecayTime = 0f;
            public float LastSyncSampleTime = -1f;
            public int LastSpeedSampleFrame = -1;
            public bool IsFlinging = false;
        }

        /// <summary>
        /// Holds references to config entries rather than their values, so reading Effect.Value or
        /// Speed.Value always gives the current setting.
        /// </summary>
        internal sealed class ColorEffectSlot
        {
            public ConfigEntry<string> Effect;
            public ConfigEntry<float> Speed;
            public bool AllowWave;
        }

        private sealed class SlidingTabsState
        {
            /// <summary>
            /// A delegate is stored instead of the entry itself, so the entry is looked up each
            /// time it is needed and may be bound after this object is built.
            /// </summary>
            public SlidingTabsState(Func<ConfigEntry<bool>> modeEntry)
            {
                ModeEntry = modeEntry;
            }

            public readonly Func<ConfigEntry<bool>> ModeEntry;
            /// <summary>
            /// Empty arrays rather than null let code loop over the names and widths before the
            /// first layout fills them.
            /// </summary>
            public string[] Names = Array.Empty<string>();
            public float[] Widths = Array.Empty<float>();
            public float RowHeight = 26f;
            public Vector2 Scroll;
            public Rect Row;
            public bool ListOpen;
            public bool TogglePending;
            public bool ClosePending;
            public bool ModePending;
            /// <summary>
            /// -1 means nothing has been picked from the list yet.
            /// </summary>
            public int Picked = -1;
            public Vector2 ListScroll;
            public Rect Bar;
            public int Active;
        }

        private sealed class ChoiceListState
        {
            public bool Open;
            public bool ClosePending;
            public Vector2 Anchor;
            public float BarTop;
            public float Width;
            public Vector2 Scroll;
            /// <summary>
            /// As in SlidingTabsState, -1 means no choice has been picked.
            /// </summary>
            public int Picked = -1;
        }

        /// <summary>
        /// Being a struct, an OriginalCheck is copied on assignment, so changing a copy leaves the
        /// stored one as it was.
        /// </summary>
        public struct OriginalCheck
        {
            public string Key;
            public string Name;
            public string Description;
            public int DefaultPoints;
        }
    }
}
