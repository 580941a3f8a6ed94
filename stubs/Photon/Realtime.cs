// Stand-in for the network library's room model: ExitGames.Client.Photon.Hashtable and Photon.Realtime (Player, Room, callbacks).
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Photon.Pun;

namespace ExitGames.Client.Photon
{
    /// <summary>Property table: a missing key reads as null, foreach yields DictionaryEntry.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable() { }
        public Hashtable(int capacity) : base(capacity) { }

        public new object this[object key]
        {
            get => key != null && TryGetValue(key, out object value) ? value : null;
            set => base[key] = value;
        }

        public new IEnumerator<DictionaryEntry> GetEnumerator()
        {
            foreach (KeyValuePair<object, object> pair in (Dictionary<object, object>)this)
                yield return new DictionaryEntry(pair.Key, pair.Value);
        }

        public override string ToString()
        {
            var parts = new List<string>();
            foreach (DictionaryEntry e in this) parts.Add("(" + e.Key?.GetType().Name + ")" + e.Key + "=" + e.Value);
            return "{" + string.Join(", ", parts) + "}";
        }
    }
}

namespace Photon.Realtime
{
    using ExitGames.Client.Photon;

    public class WebFlags
    {
        public WebFlags(byte webhookFlags) { WebhookFlags = webhookFlags; }
        public byte WebhookFlags;
    }

    public class AuthenticationValues
    {
        private string userId;

        public AuthenticationValues() { }
        public AuthenticationValues(string userId) { this.userId = userId; }

        public string UserId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return userId; }
            set { userId = value; }
        }
    }

    public interface IInRoomCallbacks
    {
        void OnPlayerEnteredRoom(Player newPlayer);
        void OnPlayerLeftRoom(Player otherPlayer);
        void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged);
        void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps);
        void OnMasterClientSwitched(Player newMasterClient);
    }

    public class Player
    {
        private string nickName = string.Empty;
        private string userId;

        public Player(int actorNumber, string nickName, string userId)
        {
            ActorNumber = actorNumber;
            this.nickName = nickName ?? string.Empty;
            this.userId = userId;
        }

        public int ActorNumber { get; internal set; }
        public bool IsLocal => ReferenceEquals(PhotonNetwork.LocalPlayer, this);
        public bool IsMasterClient => ReferenceEquals(PhotonNetwork.MasterClient, this);
        /// <summary>True once the player has left the room (the host sets it too).</summary>
        public bool IsInactive { get; set; }
        public Hashtable CustomProperties { get; } = new Hashtable();

        public string NickName
        {
            get { return nickName; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Unlike Photon, which also sends the local player's new name to the others in the
                // room, this setter only stores the name; a null value is stored as an empty
                // string.
                if (!string.IsNullOrEmpty(nickName) && nickName == value) return;
                nickName = value ?? string.Empty;
            }
        }

        public string UserId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return userId; }
            internal set { userId = value; }
        }

        /// <summary>Merges the properties (a null value removes the key), then tells every callback target.</summary>
        public bool SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedProperties = null, WebFlags webFlags = null)
        {
            if (propertiesToSet == null || propertiesToSet.Count == 0) return false;
            // Unlike Photon, which sends the change to the server and lets the server compare
            // expectedProperties, this stub compares them with the local CustomProperties, applies
            // the change at once, raises the update itself and ignores webFlags.
            if (expectedProperties != null)
                foreach (DictionaryEntry e in expectedProperties)
                    if (!Equals(CustomProperties[e.Key], e.Value)) return false;
            var changed = new Hashtable();
            foreach (DictionaryEntry e in propertiesToSet)
            {
                if (e.Value == null) CustomProperties.Remove(e.Key);
                else CustomProperties[e.Key] = e.Value;
                changed[e.Key] = e.Value;
            }
            PhotonNetwork.RaisePlayerPropertiesUpdate(this, changed);
            return true;
        }

        public override string ToString() => "#" + ActorNumber.ToString("00") + " '" + nickName + "'";
    }

    public class Room
    {
        public Room(string name) { Name = name; }

        public string Name { get; }
        public Dictionary<int, Player> Players { get; } = new Dictionary<int, Player>();
        public int MasterClientId { get; internal set; }
        public int PlayerCount => Players.Count;

        public Player GetPlayer(int actorNumber) => Players.TryGetValue(actorNumber, out Player p) ? p : null;
        public override string ToString() => "Room '" + Name + "' " + PlayerCount + " players, master " + MasterClientId;
    }
}
