/*
 * Tests the WD_MoreSlots plug-in with xUnit against the stubs. The static constructor writes the
 * config and creates the plug-in once, so DesiredSlotCount is 7 in every test. InventoryWithItems
 * builds a fresh inventory for each test. KeepItemsOnDeath and SplitInventoryBar are shared across
 * tests, so each test that depends on one sets it first.
 */
using System.IO;
using System.Reflection;
using Fusion;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MoreSlotsTests
{
    /// <summary>
    /// Must match the path the BaseUnityPlugin stub builds from the plug-in's GUID, or the plug-in
    /// binds defaults.
    /// </summary>
    private const string ConfigPath = "BepInEx/config/WD_MoreSlots.cfg";

    static MoreSlotsTests()
    {
        Directory.CreateDirectory("BepInEx/config");
        // WriteAllText replaces an earlier run's file, so the keys left out are appended with
        // their defaults again.
        File.WriteAllText(ConfigPath, "[Settings]\nDesiredSlotCount = 7\n");
        new GameObject().AddComponent<WD_MoreSlots>();
    }

    private static PlayerInventory InventoryWithItems(bool dead = false)
    {
        var player = new GameObject().AddComponent<FPP_Player>();
        // _isDead is private, so reflection sets it.
        typeof(FPP_Player).GetField("_isDead", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(player, dead);
        player.Runner = new NetworkRunner();
        player.characterController = player.gameObject.AddComponent<CharacterController>();
        var inventory = new GameObject().AddComponent<PlayerInventory>();
        inventory.player = player;
        var prefab = new GameObject();
        prefab.AddComponent<NetworkObject>();
        prefab.AddComponent<Pickupable>();
        prefab.AddComponent<Rigidbody>();
        var item = new Item { itemDropPrefab = prefab };
        inventory.SpawnItemSlots();
        // Slot 0 holds two items, with 0.25 and "b" on top, and slot 1 holds one: three in all.
        inventory.itemSlots[0].AssignItem(item, 0.5f, "a");
        inventory.itemSlots[0].AssignItem(item, 0.25f, "b");
        inventory.itemSlots[1].AssignItem(item, 1f, "c");
        return inventory;
    }

    [Fact]
    public void LoadReadsTheConfigFileAndWritesMissingKeysWithDefaults()
    {
        Assert.Equal(7, WD_MoreSlots.DesiredSlotCount.Value);
        // The Bind stub writes a missing key as key = default, and false formats as False.
        Assert.Contains("KeepItemsOnDeath = False", File.ReadAllText(ConfigPath));
    }

    [Fact]
    public void CheckSlotsGivesDesiredSlotsAndKeepsALivingPlayersItems()
    {
        PlayerInventory inventory = InventoryWithItems();
        inventory.CheckSlots();
        Assert.Equal(7, inventory.itemSlots.Count);
        Assert.Equal(2, inventory.itemSlots[0].amount);
        Assert.Equal(new[] { 0.5f, 0.25f }, inventory.itemSlots[0].damagesPerItem);
        Assert.Equal(new[] { "c" }, inventory.itemSlots[1].customPropertyPerItem);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void CheckSlotsLeavesADeadPlayersNewSlotsEmptyUnlessKept(bool keep)
    {
        WD_MoreSlots.KeepItemsOnDeath.Value = keep;
        PlayerInventory inventory = InventoryWithItems(true);
        inventory.CheckSlots();
        // Only slot 0 is checked: its item survives a dead player's CheckSlots just when keep is
        // true.
        Assert.Equal(keep, inventory.itemSlots[0].assignedItem != null);
    }

    [Theory]
    [InlineData(false, 3, 0)]
    [InlineData(true, 0, 2)]
    public void DropAllItemsDropsEveryItemUnlessKept(bool keep, int dropped, int left)
    {
        WD_MoreSlots.KeepItemsOnDeath.Value = keep;
        PlayerInventory inventory = InventoryWithItems();
        inventory.DropAllItems();
        var spawned = inventory.player.Runner.Spawned;
        // Without keep, all three items are spawned and slot 0 empties; with keep, nothing spawns
        // and slot 0 still holds two.
        Assert.Equal(dropped, spawned.Count);
        Assert.Equal(left, inventory.itemSlots[0].amount);
        if (!keep)
        {
            // The first drop is slot 0's top item; Vector3 has no Equals override here, so
            // equality is exact per field.
            var pickup = spawned[0].GetComponent<Pickupable>();
            Assert.Equal((0.25f, "b"), (pickup.damage, pickup.customProperty));
            Assert.Equal(new Vector3(0f, 0.25f, 0.25f), pickup.transform.position);
        }
    }

    [Fact]
    public void DropAllItemsWithNoPlayerDropsNothing()
    {
        WD_MoreSlots.KeepItemsOnDeath.Value = false;
        PlayerInventory inventory = InventoryWithItems();
        inventory.player = null;
        inventory.DropAllItems();
        Assert.Equal(2, inventory.itemSlots[0].amount);
    }

    [Theory]
    [InlineData(true, -69f, 45f, -46f, -5f)]
    [InlineData(false, 0f, 0f, 0f, 0f)]
    public void SpawnItemSlotsLaysOutTwoCentredRowsOnlyWhenSplit(bool split, float x0, float y0, float x1, float y1)
    {
        WD_MoreSlots.SplitInventoryBar.Value = split;
        PlayerInventory inventory = InventoryWithItems();
        inventory.gameObject.AddComponent<HorizontalLayoutGroup>();
        inventory.CheckSlots();
        // DestroyImmediate removes the layout group from the stub's list, so GetComponent returns
        // null.
        Assert.Equal(split, inventory.GetComponent<HorizontalLayoutGroup>() == null);
        Assert.Equal(new Vector3(x0, y0, 0f), inventory.itemSlots[0].transform.localPosition);
        // Without a split, the stub's positions stay at zero.
        Assert.Equal(new Vector3(x1, y1, 0f), inventory.itemSlots[4].transform.localPosition);
    }
}
