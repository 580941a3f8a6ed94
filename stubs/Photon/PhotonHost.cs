// Stand-in only, not part of the network library: what the network and the server do, driven by the host example.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    /// <summary>
    /// For the host example: what the network and the server do. Joins a room, lets remote players
    /// come, go and change properties, switches the master client and delivers remote players'
    /// RPCs and instantiate messages through the same entry points real traffic uses. Each call
    /// leaves PhotonNetwork's state consistent and raises the room callbacks the server would.
    /// </summary>
    public static class PhotonHost
    {
        private static int nextActor = 1;
        private static readonly Dictionary<int, int> nextViewIndex = new Dictionary<int, int>();

        /// <summary>Builds the object for an instantiate message by prefab name; null falls back to an empty GameObject.</summary>
        public static Func<string, GameObject> PrefabFactory { get; set; }

        /// <summary>
        /// Creates the room and the local player and joins. With asMaster the local player is
        /// actor 1 and master client; otherwise a remote master (actor 1) is created first.
        /// </summary>
        public static Room JoinRoom(string roomName, string localNick, string localUserId, bool asMaster,
            string masterNick = "Host", string masterUserId = "host-user")
        {
            if (PhotonNetwork.CurrentRoom != null) PhotonNetwork.LeaveRoom();
            PhotonNetwork.connected = true;
            var room = new Room(roomName);
            nextActor = 1;
            if (!asMaster)
            {
                var master = new Player(nextActor++, masterNick, masterUserId);
                room.Players[master.ActorNumber] = master;
                room.MasterClientId = master.ActorNumber;
            }
            var local = new Player(nextActor++, string.Empty, localUserId);
            room.Players[local.ActorNumber] = local;
            if (asMaster) room.MasterClientId = local.ActorNumber;
            PhotonNetwork.AuthValues = new AuthenticationValues(localUserId);
            PhotonNetwork.LocalPlayer = local;
            PhotonNetwork.CurrentRoom = room;
            local.NickName = localNick; // through the setter, as the game names its player
            return room;
        }

        /// <summary>A remote player joins with the next actor number: OnPlayerEnteredRoom.</summary>
        public static Player AddRemotePlayer(string nick, string userId)
        {
            Room room = RequireRoom();
            var player = new Player(nextActor++, nick, userId);
            room.Players[player.ActorNumber] = player;
            PhotonNetwork.ForEachTarget(cb => cb.OnPlayerEnteredRoom(player));
            return player;
        }

        /// <summary>
        /// A player leaves (or is closed by the master): OnPlayerLeftRoom, then the objects they
        /// instantiated are destroyed and, when it was the master, the lowest remaining actor
        /// becomes master (OnMasterClientSwitched). Removing the local player leaves the room.
        /// </summary>
        public static void RemovePlayer(int actor)
        {
            Room room = RequireRoom();
            Player player = room.GetPlayer(actor) ?? throw new ArgumentException("No player with actor number " + actor);
            if (player.IsLocal)
            {
                PhotonNetwork.LeaveRoom();
                return;
            }
            room.Players.Remove(actor);
            player.IsInactive = true;
            PhotonNetwork.ForEachTarget(cb => cb.OnPlayerLeftRoom(player));
            PhotonNetwork.DestroyPlayerObjects(actor);
            if (room.MasterClientId == actor && room.Players.Count > 0 && PhotonNetwork.CurrentRoom == room)
                SetMaster(room.Players.Keys.Min());
        }

        /// <summary>The server hands the master client role to this actor: OnMasterClientSwitched.</summary>
        public static void SetMaster(int actor)
        {
            Room room = RequireRoom();
            Player master = room.GetPlayer(actor) ?? throw new ArgumentException("No player with actor number " + actor);
            room.MasterClientId = actor;
            PhotonNetwork.ForEachTarget(cb => cb.OnMasterClientSwitched(master));
        }

        /// <summary>A player's properties change (null value removes a key): OnPlayerPropertiesUpdate.</summary>
        public static void SetPlayerProperties(int actor, Hashtable properties)
        {
            Player player = GetPlayer(actor) ?? throw new ArgumentException("No player with actor number " + actor);
            player.SetCustomProperties(properties);
        }

        public static void SetPing(int milliseconds) => PhotonNetwork.ping = milliseconds;

        public static void LeaveRoom() => PhotonNetwork.LeaveRoom();

        public static Player GetPlayer(int actor) => PhotonNetwork.CurrentRoom?.GetPlayer(actor);

        /// <summary>A raw RPC message from this actor (null sender when the actor is not in the room).</summary>
        public static void ReceiveRpc(int senderActor, Hashtable rpcData) => PhotonNetwork.ExecuteRpc(rpcData, GetPlayer(senderActor));

        /// <summary>An RPC from this actor on the view, by method name (key 3) or by its byte index in the RPC list (key 5).</summary>
        public static void ReceiveRpc(int senderActor, int viewId, object method, params object[] args)
        {
            var rpcData = new Hashtable { [(byte)0] = viewId, [method is byte ? (byte)5 : (byte)3] = method };
            if (args != null && args.Length > 0) rpcData[(byte)4] = args;
            ReceiveRpc(senderActor, rpcData);
        }

        /// <summary>A raw instantiate message from this actor; returns the created object.</summary>
        public static GameObject ReceiveInstantiate(int senderActor, Hashtable networkEvent) =>
            PhotonNetwork.NetworkInstantiate(networkEvent, GetPlayer(senderActor));

        /// <summary>This actor instantiates a prefab by name; returns the created object.</summary>
        public static GameObject ReceiveInstantiate(int senderActor, string prefabName) =>
            ReceiveInstantiate(senderActor, new Hashtable { [(byte)0] = prefabName });

        /// <summary>Gives the object a PhotonView owned by the player, with a fresh view id (a scene object's when asked).</summary>
        public static PhotonView AddView(GameObject go, Player owner, bool sceneObject = false)
        {
            PhotonView view = go.GetComponent<PhotonView>();
            if (view == null) view = go.AddComponent<PhotonView>();
            view.Owner = owner;
            view.ViewID = AllocateViewId(owner != null && !sceneObject ? owner.ActorNumber : 0);
            return view;
        }

        /// <summary>Next free view id of this actor: actor * 1000 + n (0 for scene objects).</summary>
        public static int AllocateViewId(int actor)
        {
            lock (nextViewIndex)
            {
                nextViewIndex.TryGetValue(actor, out int n);
                int id;
                do { id = actor * 1000 + (++n); } while (PhotonNetwork.GetPhotonView(id) != null);
                nextViewIndex[actor] = n;
                return id;
            }
        }

        private static Room RequireRoom() =>
            PhotonNetwork.CurrentRoom ?? throw new InvalidOperationException("Not in a room: call PhotonHost.JoinRoom first.");
    }
}
