// Stand-in for the game's assembly (Assembly-CSharp): player lookup and kicks, run settings, map, spawn points, scene props, and a spawn helper for the host example.
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;

public static class PlayerHandler
{
    /// <summary>Actors kicked by the host; they may not rejoin.</summary>
    public static readonly HashSet<int> kickedActors = new HashSet<int>();

    /// <summary>The character owned by that player, or null.</summary>
    public static Character GetPlayerCharacter(Photon.Realtime.Player player)
    {
        if (player == null) return null;
        foreach (Character character in Character.AllCharacters)
        {
            Photon.Realtime.Player owner = character != null && character.photonView != null ? character.photonView.Owner : null;
            if (owner != null && owner.ActorNumber == player.ActorNumber && !character.isBot) return character;
        }
        return null;
    }

    /// <summary>Records the kick; the caller closes that player's connection.</summary>
    public static void Kick(int actorNumber) => kickedActors.Add(actorNumber);
}

public enum SETTINGTYPE { HungerRate = 10000, FallDamage = 10100, KickMode = 10200 }

public static class RunSettings
{
    private static readonly Dictionary<string, int> values = new Dictionary<string, int>();
    private static readonly Dictionary<string, int> defaults = new Dictionary<string, int> { ["HungerRate"] = 1, ["FallDamage"] = 1, ["KickMode"] = 0 };

    /// <summary>The item the grapple mode hands out.</summary>
    public static string GRAPPLE_MODE_ITEM { get; set; } = "RescueHook";

    /// <summary>The lobby's value of a setting; when unset, its default (useDefault) or 0.</summary>
    public static int GetValue(string settingName, bool useDefault)
    {
        if (settingName != null && values.TryGetValue(settingName, out int value)) return value;
        return useDefault && settingName != null && defaults.TryGetValue(settingName, out int fallback) ? fallback : 0;
    }

    public static void SetValue(string settingName, int value) => values[settingName] = value;
}

public enum Segment { Shore, Jungle, Snow, Volcano, Summit }

public class MapHandler : MonoBehaviour
{
    private static MapHandler instance;
    public static MapHandler Instance => instance != null ? instance : instance = (MapHandler)FindFirstObjectByType(typeof(MapHandler));

    public Segment currentSegment;

    private void Awake() => instance = this;
    public Segment GetCurrentSegment() => currentSegment;
}

public class PeakHandler : MonoBehaviour
{
    public bool isPlayingCinematic;
}

public class SpawnPoint : MonoBehaviour
{
    public static List<SpawnPoint> allSpawnPoints = new List<SpawnPoint>();
    private void Awake() => allSpawnPoints.Add(this);
    private void OnDestroy() => allSpawnPoints.Remove(this);
}

public static class HelperFunctions
{
    /// <summary>Layers the terrain is on (the stand-in engine does not model layers: all).</summary>
    public static LayerMask terrainMapMask = new LayerMask { value = ~0 };
}

/// <summary>A field that changes one status of every scout within radius, per second (a fire's warmth removes cold).</summary>
public class StatusZone : MonoBehaviour
{
    public CharacterAfflictions.STATUSTYPE statusType;
    public float amountPerSecond;
    public float radius = 5f;

    private void Update()
    {
        foreach (Character character in Character.AllCharacters)
        {
            CharacterAfflictions afflictions = character != null ? character.refs.afflictions : null;
            if (afflictions == null || Vector3.Distance(character.transform.position, transform.position) > radius) continue;
            float amount = amountPerSecond * Time.deltaTime;
            if (amount > 0f) afflictions.AddStatus(statusType, amount);
            else afflictions.SubtractStatus(statusType, -amount);
        }
    }
}

/// <summary>Bounces a scout that lands on it.</summary>
public class BouncePad : MonoBehaviour
{
    public float bounceSpeed = 20f;

    public void Bounce(Character character)
    {
        character.data.lastBouncedTime = Time.time;
        character.velocity = new Vector3(character.velocity.x, bounceSpeed, character.velocity.z);
    }
}

/// <summary>Shoots a scout out along a direction.</summary>
public class LaunchCannon : MonoBehaviour
{
    public float launchSpeed = 40f;

    public void Launch(Character character, Vector3 direction)
    {
        character.data.launchedByCannon = true;
        character.velocity = direction * launchSpeed;
    }
}

namespace Peak.Network
{
    public static class NetworkingUtilities
    {
        /// <summary>The name this machine's account goes by.</summary>
        public static string LocalUsername = "Scout";
        public static string GetUsername() => LocalUsername;
    }
}

/// <summary>
/// Not part of the game: for the host example, builds what the game's spawner builds for a
/// player (a scout with its parts, and the player's inventory object), each with a PhotonView
/// owned by that player.
/// </summary>
public static class GameWorld
{
    /// <summary>World objects only the host makes; every other spawned prefab is an item.</summary>
    public static readonly HashSet<string> WorldPrefabs = new HashSet<string> { "GhostBall", "PetrifiedScout", "Peak_Eruption", "Peak_Waterfall", "Peak_TornadoSpawner", "Peak_FrameBeacon" };

    /// <summary>The prefab pool: an item prefab comes out as an Item (its id from the item list) with fresh instance data.</summary>
    public static GameObject MakePrefab(string name)
    {
        var go = new GameObject(name);
        if (WorldPrefabs.Contains(name)) return go;
        Item item = go.AddComponent<Item>();
        item.data = new ItemInstanceData();
        item.itemID = ItemDatabase.IdOf(name);
        return go;
    }

    public static Character SpawnCharacter(Photon.Realtime.Player owner, Vector3 position)
    {
        var body = new GameObject("Character [" + owner?.NickName + "]");
        body.transform.position = position;
        PhotonHost.AddView(body, owner);
        Collider collider = body.AddComponent<Collider>();
        collider.center = new Vector3(0f, 1f, 0f);
        collider.size = new Vector3(0.6f, 2f, 0.6f);
        Character character = body.AddComponent<Character>();
        CharacterAfflictions afflictions = body.AddComponent<CharacterAfflictions>();
        afflictions.character = character;
        character.refs.afflictions = afflictions;
        character.refs.voice = body.AddComponent<CharacterVoice>();
        body.AddComponent<CharacterMovement>().character = character;
        body.AddComponent<CharacterItems>().character = character;
        body.AddComponent<CharacterSyncer>().character = character;
        body.AddComponent<CharacterGrabbing>().character = character;
        body.AddComponent<CharacterCustomization>();
        body.AddComponent<CharacterInput>();

        Collider sphere = new GameObject("InfiniteStamSphere").AddComponent<Collider>();
        sphere.isTrigger = true;
        sphere.gameObject.SetActive(false);
        character.refs.infiniteStamSphere = sphere;

        var inventory = new GameObject("Player [" + owner?.NickName + "]");
        PhotonHost.AddView(inventory, owner);
        Player player = inventory.AddComponent<Player>();
        player.character = character;
        character.player = player;
        return character;
    }
}
