// Stand-in for the game's assembly (Assembly-CSharp): the other owners of network calls (run, world events, grabbing, looks, spawning, scene loads).
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Photon.Pun;
using UnityEngine;

/// <summary>
/// The [PunRPC] methods here record each call where it can be read back: they set a field from the
/// arguments, count a call, set a flag, append a position to a list, or pass values on to
/// RunSettings and MapHandler. RunManager also keeps a static instance, found by search when Awake
/// has not set it, and adds frame time while a run is on.
/// </summary>
public class RunManager : MonoBehaviourPun
{
    private static RunManager instance;
    public static RunManager Instance => instance != null ? instance : instance = (RunManager)FindFirstObjectByType(typeof(RunManager));

    public bool runStarted;
    public float timeSinceRunStarted;

    private void Awake() => instance = this;
    private void Update() { if (runStarted) timeSinceRunStarted += Time.deltaTime; }

    public void StartRun() { runStarted = true; timeSinceRunStarted = 0f; }
    public void EndRun() => runStarted = false;

    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void RPC_SyncTime(float time) => timeSinceRunStarted = time;
}

public class DayNightManager : MonoBehaviourPun
{
    public float timeOfDay;

    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void RPCA_SyncTime(float time) => timeOfDay = time;
}

public class CharacterGrabbing : MonoBehaviourPun
{
    public Character character;
    public int kicks;
    public Vector3 lastKickImpact;

    /// <summary>Whether this run lets scouts kick each other.</summary>
    public bool isKickMode { get; set; }

    private void Awake() { if (character == null) character = GetComponent<Character>(); }

    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void RPCA_Kick() => kicks++;

    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void RPCA_KickImpact(Vector3 position) => lastKickImpact = position;
}

public class CharacterCustomization : MonoBehaviourPun
{
    public bool showsDead, showsPassedOut;
    public int idleIndex;

    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void CharacterDied() => showsDead = true;

    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void CharacterPassedOut() => showsPassedOut = true;

    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void SetCharacterIdle_RPC(int idle) => idleIndex = idle;
}

public class GameUtils : MonoBehaviourPun
{
    public static int ascent;

    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void RPC_SyncAscent(int newAscent) => ascent = newAscent;

    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void RPC_SyncRunSettings(string[] names, int[] values)
    {
        for (int i = 0; i < names.Length && i < values.Length; i++) RunSettings.SetValue(names[i], values[i]);
    }

    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void RPC_WarpToSegment(int segment)
    {
        if (MapHandler.Instance != null) MapHandler.Instance.currentSegment = (Segment)segment;
    }
}

public class PeakSequence : MonoBehaviourPun
{
    public float timer;
    public int ropeViewID;

    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void RPCUpdateTimer(float time) => timer = time;

    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void SetRopeToClients(int viewID) => ropeViewID = viewID;
}

public class EruptionSpawner : MonoBehaviourPun
{
    public List<Vector3> eruptions = new List<Vector3>();

    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void RPCA_SpawnEruption(Vector3 position) => eruptions.Add(position);
}

public class LavaRising : MonoBehaviourPun
{
    public float lavaHeight;

    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void RPC_SyncLava(float height) => lavaHeight = height;
}

public class WindChillZone : MonoBehaviourPun
{
    public bool windActive;
    public Vector3 windDirection;

    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void RPCA_ToggleWind(bool active, Vector3 direction) { windActive = active; windDirection = direction; }
}

public class CharacterSpawner : MonoBehaviourPun
{
    public List<Vector3> spawns = new List<Vector3>();

    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void RPC_NewPlayerSpawn(Vector3 position) => spawns.Add(position);

    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void RPC_MiniRunPlayerSpawn(Vector3 position) => spawns.Add(position);
}

public class AirportCheckInKiosk : MonoBehaviourPun
{
    public string loadingScene;
    public int loadingAscent;

    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void BeginIslandLoadRPC(string sceneName, int ascent) { loadingScene = sceneName; loadingAscent = ascent; }
}

public class GameOverHandler : MonoBehaviourPun
{
    public bool airportLoadStarted;

    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void BeginAirportLoadRPC() => airportLoadStarted = true;
}
