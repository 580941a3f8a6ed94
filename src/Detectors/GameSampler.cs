/*
 * Gathers the game state the detectors judge for one character update and packs it into a Sample.
 * Build reads the character, its data, refs and afflictions through GameFields and PeakContext,
 * and folds many conditions into exemption flags such as down or carried, falling, launched and
 * warped. It runs the costlier floor raycasts and solid-thickness check only when the caller asks
 * for them. It also writes fall timing, the status-sum history and the last position back into the
 * per-character ExtraPlayerState, so calls for one character must come in time order.
 */
using System;
using System.Reflection;
using BepInEx.Bootstrap;
using UnityEngine;

namespace BadScoutWatcher.Detectors;

/// <summary>
/// Builds a detection sample from the game objects every detector needs. Resolution
/// is lazy and uncached-friendly (reflection or field read per access), so the sampler
/// follows objects the game recreates during play rather than binding to a snapshot.
/// </summary>
internal static class GameSampler
{
    /// <summary>
    /// These indices go through Enum.ToObject on the game's status enum, so each must match an
    /// underlying value of that enum.
    /// </summary>
    private const int StatusInjury = 0;
    private const int StatusHunger = 1;
    private const int StatusCold = 2;
    private const int StatusHot = 8;

    /// <summary>
    /// Shared by both raycast helpers; each ray reports at most 24 hits, and any further hits are
    /// dropped.
    /// </summary>
    private static readonly RaycastHit[] HitBuffer = new RaycastHit[24];

    // Floor is checked from a few points inside the foot footprint: standing on an edge
    // puts up to half the body out beyond the support, so a single center-only check
    // can miss the floor.
    private static readonly Vector3[] FloorOffsets =
    {
        Vector3.zero,
        new Vector3(0.6f, 0f, 0f), new Vector3(-0.6f, 0f, 0f),
        new Vector3(0f, 0f, 0.6f), new Vector3(0f, 0f, -0.6f),
    };

    /// <summary>
    /// statusMethod and statusEnum are filled together on the first successful ReadStatus and
    /// reused for every later afflictions object.
    /// </summary>
    private static MethodInfo statusMethod;
    private static Type statusEnum;
    /// <summary>
    /// int.MinValue means "not looked up yet"; after the first lookup this holds the game's mask or
    /// 0, and a failed lookup is not retried.
    /// </summary>
    private static int terrainMask = int.MinValue;

    public static Sample Build(
        Character character, ExtraPlayerState st, CharacterSyncData packet,
        bool grounded, bool flightExempt, Component tracked, double now, float gap,
        bool wantFloor, bool wantSolid, bool wantLanding, int injuryEvents)
    {
        object data = character.data;
        object refs = GameFields.Get(character, "refs");
        object afflictions = GameFields.Get(refs, "afflictions");

        bool webbed = GameFields.Bool(afflictions, "isWebbed") || GameFields.Bool(afflictions, "isFlyTrapped");
        var pos = character.transform.position;
        var velocity = ReadVelocity(packet);

        // fallSeconds counts as a real fall only while it keeps changing: if it sits at 0.4 and
        // last changed at now=10, fell is true until now reaches 13 and false after that.
        float fallSeconds = GameFields.Float(data, "fallSeconds");
        if (Mathf.Abs(fallSeconds - st.LastFallSeconds) > 0.0001f) st.FallChangedAt = now;
        st.LastFallSeconds = fallSeconds;
        bool fell = fallSeconds > 0.05f && now - st.FallChangedAt < 3.0;

        // Any one of these conditions marks the sample as down or carried, which also turns off
        // the floor and solid checks further down.
        bool exempt =
            PeakContext.IsDownOrCarried(character) ||
            PeakContext.BeingHauled(character) ||
            GameFields.Bool(data, "dead") ||
            GameFields.Bool(data, "passedOut") ||
            GameFields.Bool(data, "fullyPassedOut") ||
            GameFields.Bool(data, "isCarried") ||
            GameFields.Has(data, "carrier") ||
            GameFields.Has(data, "carrierCondor") ||
            GameFields.Has(data, "grabbingPlayer") ||
            GameFields.Has(data, "grabbedPlayer") ||
            webbed || fell;

        bool warping = GameFields.Bool(character, "warping");
        float timeLastWarped = GameFields.Float(character, "timeLastWarped", -999f);
        // Two clocks are mixed here: the caller's now for the teleport event and Unity's Time.time
        // for the game's own warp timestamp. A missing timeLastWarped reads as -999, which keeps
        // this window closed.
        bool atCheckpoint = now - st.LastTeleportEventAt < 4.0 || Time.time - timeLastWarped < 4f;

        // The -999 defaults make the elapsed time large, so a missing field never counts as a
        // recent bounce or frog.
        float sinceBounce = Time.time - GameFields.Float(data, "lastBouncedTime", -999f);
        float sinceFrog = Time.time - GameFields.Float(data, "lastFroggedTime", -999f);
        bool propel = GameFields.Bool(data, "launchedByCannon") || sinceBounce < 3f || sinceFrog < 3f;
        bool effExempt = flightExempt || PeakContext.FlightExempt(character);
        bool jumpExempt =
            effExempt || propel ||
            GameFields.Float(data, "extraJumps") > 0f ||
            GameFields.Float(data, "lowGravAmount") > 0f ||
            atCheckpoint || PeakContext.JumpExempt(character) ||
            PeakContext.NearBouncer(character.Center, 3f);

        float hunger = ReadStatus(afflictions, StatusHunger);
        float injury = ReadStatus(afflictions, StatusInjury);
        // This must run before hungerBlocked reads StatusSyncProven, so movement seen in this very
        // sample already counts.
        TrackStatusSync(afflictions, st, now, hunger);
        // Hunger stays blocked until the sync is proven and canGetHungry is true, and a missing
        // canGetHungry field reads as true.
        bool hungerBlocked =
            !(st.StatusSyncProven && GameFields.Bool(afflictions, "canGetHungry", true)) ||
            PeakContext.HungerBlocked(character);

        bool climbing =
            GameFields.Bool(data, "isVineClimbing") ||
            GameFields.Bool(data, "isClimbingAnything") ||
            PeakContext.Hanging(character);

        bool inAirport = GameFields.Bool(character, "inAirport");
        // LandingExempt starts as true and is only recomputed in the landing branch. Injury adds
        // 0.1 per injury event, so a status of 0.2 with 3 events gives 0.5.
        var sample = new Sample
        {
            Time = now,
            PacketGap = gap,
            X = pos.x, Y = pos.y, Z = pos.z,
            VX = velocity.x, VY = velocity.y, VZ = velocity.z,
            Grounded = grounded,
            Climbing = packet.isClimbing,
            Rope = packet.ropeClimbing,
            Sprinting = packet.isSprinting,
            Stamina = packet.stammina,
            MaxStamina = 1f,
            ExtraStamina = packet.extraStammina,
            Hunger = hunger,
            Injury = injury + injuryEvents * 0.1f,
            DownOrCarried = exempt,
            FlightExempt = effExempt,
            LandingExempt = true,
            InRun = !inAirport && !GameFields.Bool(data, "dead") && PeakContext.InRun(),
            Warping = warping,
            SolidThickness = 0f,
            Hanging = climbing,
            HungerBlocked = hungerBlocked,
        };

        // The infinite-stamina sphere only counts while its component is alive and its GameObject
        // is active in the hierarchy.
        sample.StaminaBuffed =
            PeakContext.StaminaBuffed(character) ||
            GameFields.Bool(character, "infiniteStam") ||
            (GameFields.Get(refs, "infiniteStamSphere") is Component stamSphere && GameFields.Alive(stamSphere) && stamSphere.gameObject.activeInHierarchy);

        // A downward speed of more than 3 units per second, or a live fall, also marks the sample
        // as speed-buffed.
        sample.SpeedBuffed =
            PeakContext.SpeedBuffed(character) ||
            PeakContext.NearCannon(character.Center, 15f) ||
            propel ||
            velocity.y < -3f || fell ||
            GameFields.Float(data, "slippy") > 0f;
        sample.AtCheckpoint = atCheckpoint;
        sample.JumpExempt = jumpExempt;
        sample.OwnJump = now - st.LastJumpRpcAt < 2.0;
        sample.FloorBelow = 0f;

        // When wantLanding is false or tracked is null, LandingExempt keeps its default of true.
        if (wantLanding && tracked != null)
            sample.LandingExempt = effExempt || PeakContext.LandingExempt(character) || BadScoutWatcherPlugin.IsLandingExempt(tracked);

        if (wantFloor && grounded && !exempt && !warping)
            sample.FloorBelow = FloorBelow(character);

        // The previous position is needed to form a segment to the current one. The packet gap
        // must be at most 0.3 so that segment spans only a short interval.
        if (wantSolid && !exempt && !warping && !atCheckpoint && gap <= 0.3f && st.HasLastPosition)
            sample.SolidThickness = PeakContext.SolidThickness(st.LastPosition, pos, TerrainMask());

        // The position is stored on every call, even when the solid check is skipped, so the next
        // segment starts from this sample.
        st.LastPosition = pos;
        st.HasLastPosition = true;
        return sample;
    }

    /// <summary>
    /// Reads the packet's averageVelocity, either as a Vector3 or field by field.
    /// </summary>
    public static Vector3 ReadVelocity(CharacterSyncData packet)
    {
        var avg = GameFields.Get(packet, "averageVelocity");
        // When averageVelocity is not a Vector3, each axis is read by name through
        // GameFields.Float.
        Vector3 velocity = avg is Vector3 direct ? direct : new Vector3(GameFields.Float(avg, "x"), GameFields.Float(avg, "y"), GameFields.Float(avg, "z"));
        return velocity;
    }

    /// <summary>
    /// Reads a status value through Afflictions.GetCurrentStatus.
    ///
    /// The enum is discovered once via the method's parameter type, never by a hardcoded
    /// assembly and type name. Any failure here reads as 0.
    /// </summary>
    public static float ReadStatus(object afflictions, int index)
    {
        // Dead or missing afflictions give 0 before any reflection runs.
        if (!GameFields.Alive(afflictions)) return 0f;
        try
        {
            if (statusMethod == null)
            {
                var method = afflictions.GetType().GetMethod("GetCurrentStatus", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                // Nothing is cached on this early return, so the lookup is tried again on the next
                // call.
                if (method == null || method.GetParameters().Length != 1) return 0f;
                statusMethod = method;
                statusEnum = method.GetParameters()[0].ParameterType;
            }

            object status = Enum.ToObject(statusEnum, index);
            // A result that is not a float, such as null, reads as 0.
            return statusMethod.Invoke(afflictions, new object[] { status }) is float f ? f : 0f;
        }
        catch
        {
            return 0f;
        }
    }

    public static float ReadHot(object afflictions) => ReadStatus(afflictions, StatusHot);
    public static float ReadCold(object afflictions) => ReadStatus(afflictions, StatusCold);

    /// <summary>
    /// Tracks whether the synced affliction packet carries enough detail to judge: once
    /// the sum of the synced status values visibly moves, the sync counts as proven.
    /// </summary>
    private static void TrackStatusSync(object afflictions, ExtraPlayerState st, double now, float hunger)
    {
        float otherSum = 0f;
        // The sum covers every entry of currentStatuses, so a change in any single status is
        // enough to prove the sync.
        if (GameFields.Get(afflictions, "currentStatuses") is float[] statuses)
            for (int i = 0; i < statuses.Length; i++) otherSum += statuses[i];

        // The first sample per character starts at NaN and never counts as movement.
        if (!float.IsNaN(st.LastOtherStatusSum) && Mathf.Abs(otherSum - st.LastOtherStatusSum) > 0.0005f)
            st.StatusSyncProven = true;

        st.LastOtherStatusSum = otherSum;
    }

    /// <summary>
    /// Height above the ground under a character, from a few points inside its foot
    /// footprint. -1 if nothing is hit.
    /// </summary>
    internal static float HeightAboveFloor(Character character)
    {
        try
        {
            Vector3 origin = character.Center;
            float best = float.MaxValue;
            // One downward ray of up to 60 units is cast from the center and from each of the four
            // offsets, and the nearest hit across all five rays is kept.
            for (int o = 0; o < FloorOffsets.Length; o++)
            {
                int count = Physics.RaycastNonAlloc(origin + FloorOffsets[o], Vector3.down, HitBuffer, 60f, ~0, QueryTriggerInteraction.Ignore);
                for (int i = 0; i < count; i++)
                {
                    var hitCollider = HitBuffer[i].collider;
                    if (hitCollider == null) continue;
                    // Colliders that belong to this same character are skipped, so the body never
                    // counts as its own floor.
                    if (hitCollider.GetComponentInParent<Character>() == character) continue;
                    if (HitBuffer[i].distance < best) best = HitBuffer[i].distance;
                }
            }
            // One unit is subtracted from the nearest hit and the result is clamped at 0: a hit at
            // 1.4 gives 0.4 and a hit at 0.8 gives 0.
            return best == float.MaxValue ? -1f : Mathf.Max(0f, best - 1f);
        }
        catch
        {
            return -1f;
        }
    }

    /// <summary>
    /// Uses the same raycast scan as HeightAboveFloor, but a miss or an exception gives 0 instead
    /// of -1.
    /// </summary>
    private static float FloorBelow(Character character)
    {
        try
        {
            Vector3 origin = character.Center;
            float best = float.MaxValue;
            for (int o = 0; o < FloorOffsets.Length; o++)
            {
                int count = Physics.RaycastNonAlloc(origin + FloorOffsets[o], Vector3.down, HitBuffer, 60f, ~0, QueryTriggerInteraction.Ignore);
                for (int i = 0; i < count; i++)
                {
                    var hitCollider = HitBuffer[i].collider;
                    if (hitCollider == null) continue;
                    if (hitCollider.GetComponentInParent<Character>() == character) continue;
                    if (HitBuffer[i].distance < best) best = HitBuffer[i].distance;
                }
            }
            if (best == float.MaxValue) return 0f;
            return Mathf.Max(0f, best - 1f);
        }
        catch
        {
            return 0f;
        }
    }

    /// <summary>
    /// Terrain mask from the game's own HelperFunctions, looked up once.
    /// </summary>
    private static int TerrainMask()
    {
        if (terrainMask != int.MinValue) return terrainMask;
        terrainMask = 0;
        try
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static;
            // A field named terrainMapMask is tried first, and the property of that name only when
            // the field read gives null.
            object mask = typeof(HelperFunctions).GetField("terrainMapMask", flags)?.GetValue(null);
            mask ??= typeof(HelperFunctions).GetProperty("terrainMapMask", flags)?.GetValue(null);
            // Both LayerMask and plain int values are accepted; any other type leaves the mask at
            // 0.
            if (mask is LayerMask layerMask) terrainMask = layerMask.value;
            else if (mask is int i) terrainMask = i;
        }
        catch
        {
        }
        return terrainMask;
    }
}
