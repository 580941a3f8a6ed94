// Stand-in for the network library's PUN layer (Photon.Pun): PhotonNetwork, PhotonView, MonoBehaviourPun, PunRPC.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    [AttributeUsage(AttributeTargets.Method)]
    public class PunRPC : Attribute { }

    public enum RpcTarget { All, Others, MasterClient }

    /// <summary>Project network settings; RpcList maps the byte shortcut (payload key 5) to RPC names.</summary>
    public class ServerSettings
    {
        public List<string> RpcList = new List<string>();
    }

    public class PhotonView : MonoBehaviour
    {
        private int viewId;

        public int ViewID
        {
            get => viewId;
            set
            {
                lock (PhotonNetwork.Views)
                {
                    if (viewId != 0 && PhotonNetwork.Views.TryGetValue(viewId, out PhotonView old) && ReferenceEquals(old, this))
                        PhotonNetwork.Views.Remove(viewId);
                    viewId = value;
                    if (value != 0) PhotonNetwork.Views[value] = this;
                }
            }
        }

        public Player Owner { get; set; }
        /// <summary>
        /// Scene objects with no owner give false here on every client, unlike PUN, where the
        /// master client controls them and gets true.
        /// </summary>
        public bool IsMine => Owner != null && PhotonNetwork.LocalPlayer != null && Owner.ActorNumber == PhotonNetwork.LocalPlayer.ActorNumber;
        /// <summary>Payload key 5 of the instantiate message (null when none).</summary>
        public object[] InstantiationData { get; set; }

        /// <summary>Sends the call; the local copy runs through ExecuteRpc with the local player as sender.</summary>
        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            if (!PhotonNetwork.InRoom)
            {
                Debug.LogError("RPC \"" + methodName + "\" not sent: the client is not in a room.");
                return;
            }
            bool runHere = target == RpcTarget.All || (target == RpcTarget.MasterClient && PhotonNetwork.IsMasterClient);
            // In this stub nothing leaves the client: Others, or MasterClient on a client that is
            // not master, returns without any effect, while PUN sends the call to the other
            // clients.
            if (!runHere) return;
            var rpcData = new Hashtable { [(byte)0] = ViewID, [(byte)3] = methodName };
            if (parameters != null && parameters.Length > 0) rpcData[(byte)4] = parameters;
            PhotonNetwork.ExecuteRpc(rpcData, PhotonNetwork.LocalPlayer);
        }
    }

    public class MonoBehaviourPun : MonoBehaviour
    {
        private PhotonView pvCache;

        public PhotonView photonView
        {
            get
            {
                if (pvCache == null) pvCache = GetComponent<PhotonView>();
                if (pvCache == null) pvCache = GetComponentInParent<PhotonView>();
                return pvCache;
            }
        }
    }

    public static class PhotonNetwork
    {
        internal static readonly Dictionary<int, PhotonView> Views = new Dictionary<int, PhotonView>();
        private static readonly List<object> callbackTargets = new List<object>();
        internal static bool connected;
        internal static int ping;

        public static Player LocalPlayer { get; internal set; }
        public static Room CurrentRoom { get; internal set; }
        public static AuthenticationValues AuthValues { get; set; }
        public static ServerSettings PhotonServerSettings { get; } = new ServerSettings();

        public static bool IsConnected => connected;
        public static bool InRoom => connected && CurrentRoom != null;
        public static Player MasterClient => CurrentRoom?.GetPlayer(CurrentRoom.MasterClientId);
        public static bool IsMasterClient => InRoom && LocalPlayer != null && ReferenceEquals(MasterClient, LocalPlayer);

        /// <summary>The room's players sorted by actor number (empty outside a room).</summary>
        public static Player[] PlayerList =>
            CurrentRoom == null ? new Player[0] : CurrentRoom.Players.Values.OrderBy(p => p.ActorNumber).ToArray();

        /// <summary>
        /// Returns whatever PhotonHost.SetPing last stored, 0 until it is set, instead of a
        /// measured roundtrip time.
        /// </summary>
        public static int GetPing() => ping;

        public static void AddCallbackTarget(object target)
        {
            if (target == null) return;
            lock (callbackTargets) if (!callbackTargets.Contains(target)) callbackTargets.Add(target);
        }

        public static void RemoveCallbackTarget(object target)
        {
            lock (callbackTargets) callbackTargets.Remove(target);
        }

        internal static void ForEachTarget(Action<IInRoomCallbacks> call)
        {
            object[] targets;
            lock (callbackTargets) targets = callbackTargets.ToArray();
            foreach (object target in targets)
                if (target is IInRoomCallbacks cb) call(cb);
        }

        internal static void RaisePlayerPropertiesUpdate(Player player, Hashtable changed)
        {
            if (CurrentRoom != null && CurrentRoom.GetPlayer(player.ActorNumber) == player)
                ForEachTarget(cb => cb.OnPlayerPropertiesUpdate(player, changed));
        }

        /// <summary>Only the master client may close another player's connection: that player leaves the room.</summary>
        public static bool CloseConnection(Player kickPlayer)
        {
            if (!InRoom) return false;
            if (!IsMasterClient)
            {
                Debug.LogError("CloseConnection: Only the masterclient can kick another player.");
                return false;
            }
            if (kickPlayer == null || kickPlayer.IsLocal || CurrentRoom.GetPlayer(kickPlayer.ActorNumber) == null) return false;
            // The player is removed at once through PhotonHost, whereas PUN only sends a request
            // that the kicked client carries out by disconnecting.
            PhotonHost.RemovePlayer(kickPlayer.ActorNumber);
            return true;
        }

        /// <summary>Leaving cleans up every object the players instantiated; outside a room the local player has no actor number.</summary>
        public static bool LeaveRoom(bool becomeInactive = true)
        {
            // becomeInactive is ignored and the room is cleared at once with no callbacks, unlike
            // PUN, which leaves through the server and reports it later with OnLeftRoom.
            if (CurrentRoom == null) return false;
            CurrentRoom = null;
            DestroyPlayerObjects(0);
            LocalPlayer.ActorNumber = -1;
            return true;
        }

        /// <summary>Destroys the objects this actor instantiated (view ids actor * 1000 + n), every player's for actor 0.</summary>
        internal static void DestroyPlayerObjects(int actor)
        {
            List<PhotonView> views;
            lock (Views) views = Views.Values.Where(v => v != null && v.ViewID >= 1000 && (actor == 0 || v.ViewID / 1000 == actor)).ToList();
            foreach (PhotonView view in views) Destroy(view.gameObject);
        }

        /// <summary>Destroys the networked object for everyone.</summary>
        public static void Destroy(GameObject targetGo)
        {
            if (targetGo == null) return;
            // There is no ownership check here, so any client can destroy any networked object,
            // whereas PUN refuses unless the client owns it or is the master client.
            lock (Views)
                foreach (int id in Views.Where(v => v.Value == null || v.Value.gameObject == targetGo).Select(v => v.Key).ToList())
                    Views.Remove(id);
            UnityEngine.Object.Destroy(targetGo);
        }

        internal static PhotonView GetPhotonView(int viewId)
        {
            lock (Views)
                if (Views.TryGetValue(viewId, out PhotonView view) && view != null) return view;
            foreach (PhotonView view in UnityEngine.Object.FindObjectsByType<PhotonView>(FindObjectsSortMode.None))
                if (view != null && view.ViewID == viewId) return view;
            return null;
        }

        /// <summary>
        /// An incoming RPC: key 0 view id, key 3 method name or key 5 index into RpcList, key 4
        /// object[] arguments. Runs the [PunRPC] method of that name on the view's components.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ExecuteRpc(Hashtable rpcData, Player sender)
        {
            if (rpcData == null || !(rpcData[(byte)0] is int viewId))
            {
                Debug.LogError("Malformed RPC; this should never occur. Content: " + rpcData);
                return;
            }
            string methodName = rpcData[(byte)3] as string;
            if (rpcData[(byte)5] is byte index)
                methodName = index < PhotonServerSettings.RpcList.Count ? PhotonServerSettings.RpcList[index] : null;
            if (string.IsNullOrEmpty(methodName))
            {
                Debug.LogError("Malformed RPC; no method name. Content: " + rpcData);
                return;
            }
            object[] args = rpcData[(byte)4] as object[] ?? new object[0];

            PhotonView view = GetPhotonView(viewId);
            if (view == null)
            {
                Debug.LogWarning("Received RPC \"" + methodName + "\" for viewID " + viewId + " but this PhotonView does not exist! Was remote PV. Remote called by " + sender);
                return;
            }

            int found = 0;
            foreach (MonoBehaviour behaviour in view.gameObject.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (behaviour == null || behaviour.gameObject != view.gameObject) continue;
                MethodInfo method = FindRpcMethod(behaviour.GetType(), methodName, args);
                if (method == null) continue;
                found++;
                try { method.Invoke(behaviour, args); }
                catch (TargetInvocationException e) { Debug.LogError(e.InnerException ?? e); }
            }
            if (found == 0)
                Debug.LogError("PhotonView with ID " + viewId + " has no (non-static) method \"" + methodName + "\" marked with [PunRPC] that takes " + args.Length + " fitting argument(s).");
        }

        private static MethodInfo FindRpcMethod(Type type, string name, object[] args)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || !m.IsDefined(typeof(PunRPC), true)) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length != args.Length) continue;
                    bool fits = true;
                    for (int i = 0; i < ps.Length && fits; i++)
                    {
                        Type pt = ps[i].ParameterType;
                        fits = args[i] == null ? !pt.IsValueType || Nullable.GetUnderlyingType(pt) != null : pt.IsInstanceOfType(args[i]);
                    }
                    if (fits) return m;
                }
            return null;
        }

        /// <summary>
        /// An incoming instantiate: key 0 prefab name, key 7 view id (allocated when absent), key 5
        /// object[] data. Creates the object (PhotonHost.PrefabFactory, else an empty GameObject
        /// named after the prefab) with a PhotonView owned by the creator.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static GameObject NetworkInstantiate(Hashtable networkEvent, Player creator)
        {
            string prefabName = networkEvent?[(byte)0] as string;
            if (string.IsNullOrEmpty(prefabName))
            {
                Debug.LogError("NetworkInstantiate: no prefab name in " + networkEvent);
                return null;
            }
            GameObject go = PhotonHost.PrefabFactory != null ? PhotonHost.PrefabFactory(prefabName) : null;
            if (go == null) go = new GameObject(prefabName);
            PhotonView view = go.GetComponent<PhotonView>();
            if (view == null) view = go.AddComponent<PhotonView>();
            view.Owner = creator;
            view.InstantiationData = networkEvent[(byte)5] as object[];
            view.ViewID = networkEvent[(byte)7] is int id && id > 0 ? id : PhotonHost.AllocateViewId(creator != null ? creator.ActorNumber : 0);
            return go;
        }
    }
}
