/*
 * A BepInEx plugin that binds three settings and uses Harmony to change how the game's
 * PlayerInventory sizes, lays out and drops its slots. Before each slot check, the slot count is
 * overwritten with the configured value and the slots are rebuilt. The saved stacks are then
 * copied back unless the player is dead and keeping items is off. Rebuilding the slots also runs
 * the layout postfix, which can place them in two centred rows. Every patch reads the static
 * config entries, so Awake must bind them before any patched method runs.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BepInEx;
using BepInEx.Configuration;
using Fusion;
using HarmonyLib;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Main entry point for the WD_MORESLOTS mod. Loads configuration entries and applies Harmony patches.
/// </summary>
[BepInPlugin("WD_MoreSlots", "WD_MoreSlots By WD_FennoRel", "1.7.0")]
public class WD_MoreSlots : BaseUnityPlugin
{
    /// <summary>
    /// Number of inventory slots available to the player.
    /// </summary>
    public static ConfigEntry<int> DesiredSlotCount;

    /// <summary>
    /// If true, splits the inventory bar into two rows.
    /// </summary>
    public static ConfigEntry<bool> SplitInventoryBar;

    /// <summary>
    /// If true, the player keeps items after death.
    /// </summary>
    public static ConfigEntry<bool> KeepItemsOnDeath;

    /// <summary>
    /// Called when the plugin is loaded. Binds configuration entries and applies Harmony patches.
    /// </summary>
    private void Awake()
    {
        // These defaults apply when the config file lacks an entry: 10 slots, a single row, and
        // items dropped on death.
        DesiredSlotCount = Config.Bind("Settings", "DesiredSlotCount", 10,  "Number of inventory slots available to the player.");
        SplitInventoryBar = Config.Bind("Settings", "SplitInventoryBar", false, "If true, splits the inventory bar into two rows." );
        KeepItemsOnDeath = Config.Bind("Settings", "KeepItemsOnDeath", false, "If true, the player keeps items after death.");

        // Each patch class is applied through its own class processor, and all three use the same
        // Harmony id.
        new Harmony("WD_MoreSlots").CreateClassProcessor(typeof(MoreSlotsPatch)).Patch();
        new Harmony("WD_MoreSlots").CreateClassProcessor(typeof(DropAllItemsPatch)).Patch();
        new Harmony("WD_MoreSlots").CreateClassProcessor(typeof(InventoryLayoutPatch)).Patch();
        Logger.LogInfo($"[WD_MoreSlots] Loaded with {DesiredSlotCount.Value} slots. Split: {SplitInventoryBar.Value}. Keep items on death: {KeepItemsOnDeath.Value}");
    }
}

/// <summary>
/// Patches PlayerInventory.CheckSlots to adjust slot count while preserving existing items.
/// </summary>
[HarmonyPatch(typeof(PlayerInventory), "CheckSlots")]
public static class MoreSlotsPatch
{
    /// <summary>
    /// Prefix executed before CheckSlots. Saves current items, spawns desired slots, and restores items.
    /// </summary>
    private static void Prefix(PlayerInventory __instance)
    {
        // availableSlots is non-public, so it is set by reflection; if the field is not found, the
        // game's own count is left unchanged without any error.
        var availableSlotsField = typeof(PlayerInventory).GetField("availableSlots", BindingFlags.NonPublic | BindingFlags.Instance);
        if (availableSlotsField != null)
        {
            availableSlotsField.SetValue(__instance, WD_MoreSlots.DesiredSlotCount.Value);
        }

        // The dead flag is read from the private _isDead field of whatever object player holds; if
        // player or either field is missing, the player counts as alive, so items are restored.
        var playerField = typeof(PlayerInventory).GetField("player", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        object playerInstance = playerField?.GetValue(__instance);
        var isDeadField = playerInstance?.GetType().GetField("_isDead", BindingFlags.NonPublic | BindingFlags.Instance);
        bool isPlayerDead = false;
        if (isDeadField != null && playerInstance != null)
        {
            isPlayerDead = (bool)isDeadField.GetValue(playerInstance);
        }

        // Store current items
        var oldItems = new List<(Item item, float amount, List<float> damage, List<string> property)>();
        // Empty slots get placeholder entries, so index i in oldItems always matches slot i; the
        // damage and property lists are copied into new lists before the rebuild.
        foreach (var slot in __instance.itemSlots)
        {
            if (slot != null && slot.assignedItem != null)
            {
                oldItems.Add((slot.assignedItem, slot.amount, new List<float>(slot.damagesPerItem), new List<string>(slot.customPropertyPerItem)));
            }
            else
            {
                oldItems.Add((null, 0, new List<float>(), new List<string>()));
            }
        }

        // The rebuild uses the availableSlots value set above, and its Harmony postfix applies the
        // two-row layout.
        __instance.SpawnItemSlots();

        if (!isPlayerDead || WD_MoreSlots.KeepItemsOnDeath.Value)
        {
            // Only the first min(saved, new) slots are restored, so when shrinking from 12 to 10,
            // the stacks saved for slots 10 and 11 are not put back.
            for (int i = 0; i < Mathf.Min(oldItems.Count, __instance.itemSlots.Count); i++)
            {
                var oldItem = oldItems[i];
                if (oldItem.item != null)
                {
                    ItemSlot newSlot = __instance.itemSlots[i];
                    // AssignItem starts the slot with an amount of 0, then the saved amount,
                    // damage list and property list overwrite it; the amount is rounded, so 2.6
                    // becomes 3.
                    newSlot.AssignItem(oldItem.item, 0, "");
                    newSlot.amount = Mathf.RoundToInt(oldItem.amount);
                    newSlot.damagesPerItem = oldItem.damage;
                    newSlot.customPropertyPerItem = oldItem.property;
                    newSlot.RefreshAmount();
                }
            }
        }
        
        // Refresh all slots
        foreach (var slot in __instance.itemSlots)
        {
            // All slots are refreshed, including empty ones and every slot when restoring was
            // skipped because the player died.
            slot.RefreshAmount();
        }
    }
}

/// <summary>
/// Replaces DropAllItems entirely, since its prefix returns false on every path and Harmony then
/// skips the original method.
/// </summary>
[HarmonyPatch(typeof(PlayerInventory), "DropAllItems")]
public static class DropAllItemsPatch
{
    private static bool Prefix(PlayerInventory __instance)
    {
        // With keep-on-death on, nothing is spawned and every slot keeps its stack.
        if (WD_MoreSlots.KeepItemsOnDeath.Value)
        {
            return false;
        }

        FPP_Player player = __instance.player;
        if (player == null || __instance.itemSlots == null)
        {
            return false;
        }

        for (int i = 0; i < __instance.itemSlots.Count; i++)
        {
            ItemSlot slot = __instance.itemSlots[i];
            if (slot.assignedItem != null)
            {
                // Spawns one pickup per pass until the slot has no item or a non-positive amount,
                // with RemoveFromSlot ending each pass.
                while (slot.assignedItem != null && slot.amount > 0)
                {
                    GameObject itemDropPrefab = slot.assignedItem.itemDropPrefab;
                    // Each drop spawns 0.25 units ahead of the character controller and 0.25 units
                    // above it.
                    Vector3 position = player.characterController.transform.position + player.characterController.transform.forward * 0.25f + new Vector3(0f, 0.25f, 0f);
                    NetworkObject networkObject = player.Runner.Spawn(itemDropPrefab, position, Quaternion.identity);
                    networkObject.transform.eulerAngles = networkObject.transform.eulerAngles + slot.assignedItem.placementExtraRotation;
                    Pickupable pickup = networkObject.GetComponent<Pickupable>();
                    // Damage and property are read before RemoveFromSlot, so the pickup carries
                    // the values of the unit being removed.
                    __instance.SetDroppedValues(pickup, slot.ReturnCurrentDamage(), slot.ReturnCurrentProperty());
                    pickup.SpawnMarker();
                    // This is an impulse of strength 5 from the spawn point, with radius 5 and an
                    // upward modifier of 1.
                    networkObject.GetComponent<Rigidbody>().AddExplosionForce(5f, position, 5f, 1f, ForceMode.Impulse);
                    slot.RemoveFromSlot();
                }
            }
        }

        __instance.ActivateCurrentSlot();
        return false;
    }
}

/// <summary>
/// Optional postfix that arranges inventory slots into two rows when <see cref="WD_MoreSlots.SplitInventoryBar"/> is enabled.
/// </summary>
[HarmonyPatch(typeof(PlayerInventory), "SpawnItemSlots")]
public static class InventoryLayoutPatch
{
    private static void Postfix(PlayerInventory __instance)
    {
        // With the split off, the slots keep whatever layout the game gave them.
        if (!WD_MoreSlots.SplitInventoryBar.Value)
        {
            return;
        }

        var itemSlots = __instance.itemSlots;
        if (itemSlots == null || itemSlots.Count == 0)
        {
            return;
        }

        float slotOffset = 46f;
        float rowOffset = 50f;
        float yStart = 45f;

        Transform parent = itemSlots[0]?.transform?.parent;
        if (parent == null)
        {
            return;
        }

        // The layout components are removed at once so they cannot override the local positions
        // set below.
        var h = parent.GetComponent<HorizontalLayoutGroup>();
        if (h != null) UnityEngine.Object.DestroyImmediate(h);
        var g = parent.GetComponent<GridLayoutGroup>();
        if (g != null) UnityEngine.Object.DestroyImmediate(g);
        var c = parent.GetComponent<ContentSizeFitter>();
        if (c != null) UnityEngine.Object.DestroyImmediate(c);

        int total = itemSlots.Count;
        // For example, 7 slots give 4 on top and 3 below: the top row starts at x -69 with y 45,
        // and the bottom row starts at x -46 with y -5.
        int perRow = Mathf.CeilToInt(total / 2f);

        int row0Count = perRow;
        int row1Count = total - row0Count;

        float row0Width = (row0Count - 1) * slotOffset;
        float row1Width = (row1Count - 1) * slotOffset;

        float row0xStart = -row0Width / 2f;
        float row1xStart = -row1Width / 2f;

        for (int i = 0; i < total; i++)
        {
            ItemSlot slot = itemSlots[i];
            // Null slots still take up their index, so the slots after them keep their places.
            if (slot == null)
            {
                continue;
            }

            int row = i < perRow ? 0 : 1;
            int indexInRow = i < perRow ? i : i - perRow;
            float xStart = row == 0 ? row0xStart : row1xStart;

            float yOffset = yStart - row * rowOffset;
            float xOffset = xStart + indexInRow * slotOffset;

            slot.transform.localPosition = new Vector3(xOffset, yOffset, 0f);
        }
    }
}
