/*
 * Carries what a drop slot held from the prefix to the postfix of the Harmony patch on
 * CharacterItems.DropItemFromSlotRPC. The drop empties the slot, so the prefix must read it while
 * the item is still there: whether the slot held anything, and the item's instance data. Harmony
 * hands the same __state to both halves. It is a struct so that the prefix can fill the fields of
 * the ref __state Harmony passes in without creating an object first.
 */
namespace BadScoutWatcher
{
    /// <summary>
    /// The drop slot's contents as seen just before the drop.
    /// </summary>
    public struct AntiCheatDropSlotState
    {
        /// <summary>
        /// The slot held an item, so the drop is a real one worth tracing.
        /// </summary>
        public bool HadItem;

        /// <summary>
        /// The dropped item's instance data, or null when it could not be read.
        /// </summary>
        public ItemInstanceData ItemData;
    }
}
