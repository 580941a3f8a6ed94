// Stand-in for the game's assembly (Assembly-CSharp): the scout character, its data, afflictions, movement, input and network sync.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Photon.Pun;
using UnityEngine;

public class Character : MonoBehaviourPun
{
    /// <summary>Every live character, kept by Awake and OnDestroy.</summary>
    public static List<Character> AllCharacters = new List<Character>();
    /// <summary>Set by RPCEndGame_ForceWin.</summary>
    public static bool gameWonByForce;
    private static Character cachedLocal;

    /// <summary>The character whose view is ours.</summary>
    public static Character localCharacter
    {
        get
        {
            if (cachedLocal != null && cachedLocal.IsLocal) return cachedLocal;
            cachedLocal = null;
            foreach (Character c in AllCharacters)
                if (c != null && c.IsLocal) { cachedLocal = c; break; }
            return cachedLocal;
        }
    }

    public CharacterData data = new CharacterData();
    public CharacterRefs refs = new CharacterRefs();
    public PhotonView view;
    public bool inAirport;
    public bool infiniteStam;
    public bool isBot;
    public bool isBlocked;
    public bool isStuck;
    public Vector3 stuckPoint;
    /// <summary>Velocity added by forces (no physics engine: recorded, not integrated).</summary>
    public Vector3 velocity;
    public Vector3 lastForce;

    private bool warpFlag;
    /// <summary>True for a moment after a warp.</summary>
    public bool warping { get => warpFlag && Time.time - timeLastWarped < 0.5f; set => warpFlag = value; }
    public float timeLastWarped { get; set; } = -1000f;
    /// <summary>The game's player object (inventory) of this character's owner.</summary>
    public Player player { get; set; }

    public Vector3 Center => transform.position + new Vector3(0f, 1f, 0f);
    public bool IsLocal => photonView != null && photonView.IsMine;
    public bool IsPlayerControlled => !isBot && photonView != null && photonView.Owner != null;

    private void Awake()
    {
        view = GetComponent<PhotonView>();
        if (!AllCharacters.Contains(this)) AllCharacters.Add(this);
    }

    private void OnDestroy() => AllCharacters.Remove(this);

    /// <summary>Warps this character for everyone (directly when not in a room).</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void WarpPlayer(Vector3 position, bool poof)
    {
        if (PhotonNetwork.InRoom && photonView != null) photonView.RPC("WarpPlayerRPC", RpcTarget.All, position, poof);
        else WarpPlayerRPC(position, poof);
    }

    /// <summary>Puts the character's centre at the position.</summary>
    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void WarpPlayerRPC(Vector3 position, bool poof)
    {
        transform.position += position - Center;
        warping = true;
        timeLastWarped = Time.time;
        data.fallSeconds = 0f;
        velocity = Vector3.zero;
    }

    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void RPCA_ReviveAtPosition(Vector3 position, bool applyStatus)
    {
        data._dead = false;
        data.passedOut = false;
        data.fullyPassedOut = false;
        if (applyStatus && refs.afflictions != null) Array.Clear(refs.afflictions.currentStatuses, 0, refs.afflictions.currentStatuses.Length);
        transform.position = position;
        timeLastWarped = Time.time;
    }

    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void RPCA_Die() { data._dead = true; data.passedOut = false; data.fullyPassedOut = false; }

    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void RPCA_PassOut() => data.passedOut = true;

    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void RPCA_Stick(Vector3 point) { isStuck = true; stuckPoint = point; }

    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void RPC_SetBlockedState(bool blocked) => isBlocked = blocked;

    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void RPCEndGame_ForceWin() => gameWonByForce = true;

    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void RPCA_AddForceToBodyPart(int bodyPart, Vector3 force) { lastForce = force; velocity = velocity + force; }

    /// <summary>Pushes the character when it lies within radius of the position.</summary>
    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void RPCA_AddForceAtPosition(Vector3 force, Vector3 position, float radius)
    {
        lastForce = force;
        if (Vector3.Distance(Center, position) <= radius) velocity = velocity + force;
    }

    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void RPCA_Fall(float seconds) { data.fallSeconds = seconds; data.isGrounded = false; }
}

public class CharacterData
{
    public bool isMuted;
    public bool isGrounded = true, isClimbing, isRopeClimbing, isVineClimbing, isClimbingAnything, isSprinting;
    public bool isCarried, hasParachute, _dead, passedOut, fullyPassedOut, isInvincible, launchedByCannon, cannibalismPermitted;
    public bool dead => _dead;
    public float timeInAntigrav, lowGravAmount, fallSeconds, slippy;
    public float lastBouncedTime = -1000f, lastFroggedTime = -1000f;
    public int extraJumps;
    public float currentStamina = 1f, extraStamina;
    public object currentClimbHandle;
    public Character carrier, grabbingPlayer, grabbedPlayer, carriedPlayer;
    public Component carrierCondor;
    /// <summary>The item in hand.</summary>
    public Item currentItem { get; set; }
}

public class CharacterRefs
{
    public CharacterAfflictions afflictions;
    public CharacterBalloons balloons = new CharacterBalloons();
    public CharacterVoice voice;
    public Component infiniteStamSphere;
}

public class CharacterBalloons
{
    public int currentBalloonCount { get; set; }
    public bool _isParachuteOpen;
}

/// <summary>Plays a character's voice on its object: hands each buffer to every behaviour there with OnAudioFilterRead, as the engine's audio thread does.</summary>
public class CharacterVoice : MonoBehaviour
{
    public void PlayVoice(float[] samples, int channels)
    {
        // In this stub, each buffer goes straight to every MonoBehaviour on this object and its
        // children that has an OnAudioFilterRead method, even inactive or disabled ones, and the
        // calls run at once on the caller's thread. Unity instead calls OnAudioFilterRead on its
        // audio thread, and only for enabled behaviours on the same GameObject as an AudioSource
        // or AudioListener.
        foreach (MonoBehaviour behaviour in GetComponentsInChildren<MonoBehaviour>(true))
            behaviour.GetType().GetMethod("OnAudioFilterRead", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(float[]), typeof(int) }, null)?.Invoke(behaviour, new object[] { samples, channels });
    }
}

public class Affliction
{
    public enum AfflictionType { Poison, SuperJump, DoubleJump, LowGravity, Float, Wind, InfiniteStamina, SpeedBoost, Warm, Cool }

    public AfflictionType type;
    public float timeLeft;
    public Affliction(AfflictionType type, float timeLeft = 30f) { this.type = type; this.timeLeft = timeLeft; }
    public AfflictionType GetAfflictionType() => type;
}

public class CharacterAfflictions : MonoBehaviourPun
{
    public enum STATUSTYPE { Injury = 0, Hunger = 1, Cold = 2, Poison = 3, Fatigue = 4, Sickness = 5, Stun = 6, Burden = 7, Hot = 8 }

    public Character character;
    public float[] currentStatuses = new float[Enum.GetValues(typeof(STATUSTYPE)).Length];
    public List<Affliction> afflictionList = new List<Affliction>();
    public bool isWebbed, isFlyTrapped, canGetHungry = true, petrified;
    public int thorns;

    private void Awake() { if (character == null) character = GetComponent<Character>(); }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public float GetCurrentStatus(STATUSTYPE statusType) => currentStatuses[(int)statusType];

    /// <summary>Raises a status, capped at 1. Nothing is added to the dead, the invincible, or hunger when it is blocked.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool AddStatus(STATUSTYPE statusType, float amount, bool fromRPC = false)
    {
        if (amount <= 0f || (character != null && (character.data.dead || character.data.isInvincible))) return false;
        if (statusType == STATUSTYPE.Hunger && !canGetHungry) return false;
        currentStatuses[(int)statusType] = Mathf.Clamp01(currentStatuses[(int)statusType] + amount);
        return true;
    }

    public void SubtractStatus(STATUSTYPE statusType, float amount) =>
        currentStatuses[(int)statusType] = Mathf.Clamp01(currentStatuses[(int)statusType] - amount);

    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void RPC_PetrifyInstantly() { petrified = true; if (character != null) character.data._dead = true; }

    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void SyncStatusesRPC(float[] statuses) => Array.Copy(statuses, currentStatuses, Math.Min(statuses.Length, currentStatuses.Length));

    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void SyncAfflictionsRPC(int[] afflictionTypes)
    {
        afflictionList.Clear();
        foreach (int t in afflictionTypes) afflictionList.Add(new Affliction((Affliction.AfflictionType)t));
    }

    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void SyncThornsRPC_Remote(int count) => thorns = count;
}

/// <summary>One movement packet from a character's owner.</summary>
public struct CharacterSyncData
{
    public Vector3 position;
    public Vector3 averageVelocity;
    public bool isGrounded, isClimbing, ropeClimbing, isSprinting;
    public float stammina, extraStammina;
}

public class CharacterSyncer : MonoBehaviourPun
{
    public Character character;
    public CharacterSyncData lastData;

    private void Awake() { if (character == null) character = GetComponent<Character>(); }

    /// <summary>Applies a received packet to the character: position, grounded and climbing state, stamina.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnDataReceived(CharacterSyncData syncData)
    {
        lastData = syncData;
        if (character == null) return;
        character.transform.position = syncData.position;
        CharacterData d = character.data;
        d.isGrounded = syncData.isGrounded;
        d.isClimbing = syncData.isClimbing;
        d.isRopeClimbing = syncData.ropeClimbing;
        d.isClimbingAnything = d.isClimbing || d.isRopeClimbing || d.isVineClimbing;
        d.isSprinting = syncData.isSprinting;
        d.currentStamina = syncData.stammina;
        d.extraStamina = syncData.extraStammina;
    }
}

public class CharacterInput : MonoBehaviour
{
    public Vector2 lookInput;
    public bool jumpWasPressed;
    private Vector3 lastMouse;
    private bool sampled;

    /// <summary>The local scout's input is sampled every frame.</summary>
    private void Update()
    {
        Character character = GetComponent<Character>();
        if (character == null || character.IsLocal) Sample();
    }

    /// <summary>Reads this frame's input: look is the mouse movement since the last sample.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Sample()
    {
        Vector3 mouse = Input.mousePosition;
        lookInput = sampled ? new Vector2(mouse.x - lastMouse.x, mouse.y - lastMouse.y) : Vector2.zero;
        lastMouse = mouse;
        sampled = true;
        jumpWasPressed = Input.GetKeyDown(KeyCode.Space);
    }
}

public class CharacterMovement : MonoBehaviourPun
{
    public Character character;
    public bool crouching, jetpackActive;
    public int jumps;
    public float lastJumpTime = -1000f;
    public Vector3 lastRocketDirection, lastExplosion;

    private void Awake() { if (character == null) character = GetComponent<Character>(); }

    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void RPCA_SetCrouch(bool crouch) => crouching = crouch;

    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void JumpRpc()
    {
        jumps++;
        lastJumpTime = Time.time;
        if (character != null) character.data.isGrounded = false;
    }

    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void JetpackRPC(bool active) => jetpackActive = active;

    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void RocketRPC(Vector3 direction)
    {
        lastRocketDirection = direction;
        if (character != null) character.velocity = character.velocity + direction;
    }

    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void RocketExplodeRPC(Vector3 position) => lastExplosion = position;
}
