// Stand-in for the game's assembly (Assembly-CSharp): items, item data, inventory slots, the player's inventory and dropping.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Photon.Pun;
using UnityEngine;

/// <summary>Item names by item id (the game's item list; the stand-in lists a name when it first makes an item of it).</summary>
public static class ItemDatabase
{
    public static readonly Dictionary<ushort, string> Names = new Dictionary<ushort, string>();
    public static string NameOf(ushort itemID) => Names.TryGetValue(itemID, out string name) ? name : "Item" + itemID;

    /// <summary>The id of that item name; a new name gets the next id.</summary>
    public static ushort IdOf(string name)
    {
        foreach (KeyValuePair<ushort, string> entry in Names)
            if (entry.Value == name) return entry.Key;
        Names[(ushort)Names.Count] = name;
        return (ushort)(Names.Count - 1);
    }
}

public enum DataEntryKey : byte { None = 0, Uses = 1, Fuel = 2, Cooked = 3, Color = 4, Charge = 5, Freshness = 6, Backpack = 7 }

public abstract class DataEntryValue { }

public class BackpackData : DataEntryValue
{
    public ItemSlot[] itemSlots = { new ItemSlot(0), new ItemSlot(1), new ItemSlot(2), new ItemSlot(3) };
}

public class ItemInstanceData
{
    public Guid guid;
    public Dictionary<DataEntryKey, DataEntryValue> data = new Dictionary<DataEntryKey, DataEntryValue>();

    public ItemInstanceData() : this(Guid.NewGuid()) { }
    public ItemInstanceData(Guid guid) { this.guid = guid; }

    public bool TryGetDataEntry<T>(DataEntryKey key, out T value) where T : DataEntryValue
    {
        value = data.TryGetValue(key, out DataEntryValue entry) ? entry as T : null;
        return value != null;
    }

    public void SetDataEntry(DataEntryKey key, DataEntryValue value) => data[key] = value;
}

public class ItemSlot
{
    public const ushort NoItem = ushort.MaxValue;
    public byte itemSlotID;
    public ushort itemID = NoItem;
    public ItemInstanceData data { get; set; }

    public ItemSlot(byte slotID) { itemSlotID = slotID; }
    public bool IsEmpty() => itemID == NoItem;
    public string GetPrefabName() => IsEmpty() ? string.Empty : ItemDatabase.NameOf(itemID);
    public void SetItem(ushort id, ItemInstanceData instanceData) { itemID = id; data = instanceData; }
    public void EmptyOut() { itemID = NoItem; data = null; }
}

public class BackpackSlot : ItemSlot
{
    public BackpackSlot(byte slotID) : base(slotID) { }
}

public class Item : MonoBehaviourPun
{
    public ushort itemID;
    public ItemInstanceData data;
    public PhotonView view;
    public Character lastThrownCharacter;
    public bool gliderHold;

    private void Awake() => view = GetComponent<PhotonView>();
    private void Start() { if (view == null) view = GetComponent<PhotonView>(); }

    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void SetItemInstanceDataRPC(ItemInstanceData instanceData) => data = instanceData;
}

/// <summary>A hook that pulls another scout toward its holder while isPulling.</summary>
public class RescueHook : Item
{
    public Character pulledCharacter;
    public bool isPulling;
}

public class SpawnItemInHand : MonoBehaviour
{
    public Item item;
}

/// <summary>The game's player object: one per connected player, holding the inventory.</summary>
public class Player : MonoBehaviourPun
{
    public Character character;
    public ItemSlot[] itemSlots = { new ItemSlot(0), new ItemSlot(1), new ItemSlot(2) };
    public ItemSlot tempFullSlot = new ItemSlot(250);
    public BackpackSlot backpackSlot = new BackpackSlot(3);
    public PhotonView view;
    public bool kicked;

    private void Awake() => view = GetComponent<PhotonView>();

    public ItemSlot GetItemSlot(byte slotID)
    {
        if (slotID < itemSlots.Length) return itemSlots[slotID];
        if (slotID == backpackSlot.itemSlotID) return backpackSlot;
        return slotID == tempFullSlot.itemSlotID ? tempFullSlot : null;
    }

    /// <summary>Puts the item in the first free slot; false when every slot is taken.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool AddItem(ushort itemID, ItemInstanceData instanceData, out ItemSlot slot)
    {
        foreach (ItemSlot free in itemSlots)
        {
            if (!free.IsEmpty()) continue;
            free.SetItem(itemID, instanceData ?? new ItemInstanceData());
            slot = free;
            return true;
        }
        slot = null;
        return false;
    }

    /// <summary>The synced slots (item slots, then the backpack), 18 bytes each: item id, then guid.</summary>
    public byte[] SerializeInventory()
    {
        var bytes = new List<byte>();
        foreach (ItemSlot slot in SyncedSlots())
        {
            bytes.AddRange(BitConverter.GetBytes(slot.itemID));
            bytes.AddRange((slot.IsEmpty() || slot.data == null ? Guid.Empty : slot.data.guid).ToByteArray());
        }
        return bytes.ToArray();
    }

    /// <summary>Takes the sender's inventory; our own is only overwritten when forced.</summary>
    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void SyncInventoryRPC(byte[] inventory, bool forceSync)
    {
        if (view != null && view.IsMine && !forceSync) return;
        ApplyInventory(inventory);
    }

    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void RPC_SetInventory(byte[] inventory) => ApplyInventory(inventory);

    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void RPCRemoveItemFromSlot(byte slotID) => GetItemSlot(slotID)?.EmptyOut();

    /// <summary>The host kicked this player: the owner leaves the room.</summary>
    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void RPC_GetKicked()
    {
        kicked = true;
        if (view != null && view.IsMine && PhotonNetwork.InRoom) PhotonNetwork.LeaveRoom();
    }

    private IEnumerable<ItemSlot> SyncedSlots()
    {
        foreach (ItemSlot slot in itemSlots) yield return slot;
        yield return backpackSlot;
    }

    private void ApplyInventory(byte[] inventory)
    {
        int at = 0;
        foreach (ItemSlot slot in SyncedSlots())
        {
            if (inventory == null || at + 18 > inventory.Length) break;
            ushort id = BitConverter.ToUInt16(inventory, at);
            var guid = new Guid(new ReadOnlySpan<byte>(inventory, at + 2, 16));
            at += 18;
            if (id == ItemSlot.NoItem) slot.EmptyOut();
            else if (slot.itemID != id || slot.data == null || slot.data.guid != guid) slot.SetItem(id, new ItemInstanceData(guid));
        }
    }
}

public class CharacterItems : MonoBehaviourPun
{
    public Character character;
    /// <summary>Items this character dropped, oldest first.</summary>
    public List<Item> droppedItems = new List<Item>();
    public byte equippedSlot = byte.MaxValue;
    public bool holdingInitialized;
    public int carriedItems;

    private void Awake() { if (character == null) character = GetComponent<Character>(); }

    /// <summary>Drops the item in hand (or the slot's item) at the position and empties the slot.</summary>
    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void DropItemRpc(float throwCharge, byte slotID, Vector3 spawnPosition, Vector3 velocity, Quaternion rotation, ItemInstanceData itemInstanceData)
    {
        ItemSlot slot = character?.player?.GetItemSlot(slotID);
        Item item = character?.data.currentItem;
        if (item == null) item = NewItem(slot != null && !slot.IsEmpty() ? slot.itemID : (ushort)0);
        item.transform.position = spawnPosition;
        if (itemInstanceData != null) item.data = itemInstanceData;
        item.lastThrownCharacter = character;
        droppedItems.Add(item);
        if (character != null) character.data.currentItem = null;
        slot?.EmptyOut();
    }

    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void DropItemFromSlotRPC(byte slotID, Vector3 spawnPosition)
    {
        ItemSlot slot = character?.player?.GetItemSlot(slotID);
        if (slot == null || slot.IsEmpty()) return;
        Item item = NewItem(slot.itemID);
        item.data = slot.data;
        item.transform.position = spawnPosition;
        droppedItems.Add(item);
        slot.EmptyOut();
    }

    /// <summary>Asks the host to put a new item of that name in this character's hand.</summary>
    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void RPC_SpawnItemInHandMaster(string itemName)
    {
        if (PhotonNetwork.InRoom && !PhotonNetwork.IsMasterClient) return;
        Item item = GameWorld.MakePrefab(itemName).GetComponent<Item>();
        if (character != null) character.data.currentItem = item;
    }

    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void EquipSlotRpc(byte slotID) => equippedSlot = slotID;

    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void RPC_InitHoldingItem(byte slotID) { equippedSlot = slotID; holdingInitialized = true; }

    /// <summary>Recounts what the character carries.</summary>
    [PunRPC, MethodImpl(MethodImplOptions.NoInlining)]
    public void RefreshAllCharacterCarryWeightRPC()
    {
        carriedItems = 0;
        Player owner = character?.player;
        if (owner == null) return;
        foreach (ItemSlot slot in owner.itemSlots) if (!slot.IsEmpty()) carriedItems++;
        if (!owner.backpackSlot.IsEmpty()) carriedItems++;
    }

    /// <summary>The dropped item: a network object of the dropper's, as a spawn makes it.</summary>
    private Item NewItem(ushort itemID)
    {
        Item item = GameWorld.MakePrefab(ItemDatabase.NameOf(itemID)).GetComponent<Item>();
        PhotonHost.AddView(item.gameObject, photonView.Owner);
        return item;
    }
}

namespace Peak
{
    /// <summary>Marks an item that warps whoever it hits when thrown.</summary>
    public class WarpOnThrow : MonoBehaviour { }
}
