/*
 * Demonstrates the plug-in against the stubs. It builds a player, an inventory and a drop prefab,
 * and fills slots 0 and 2. It then calls CheckSlots and prints every slot, and finally calls
 * DropAllItems and prints each object the runner spawned and the items left.
 */
using System;
using System.Linq;
using Fusion;
using UnityEngine;

// The host's part: the loader creates the plug-in, the game a player.
new GameObject().AddComponent<WD_MoreSlots>();
var player = new GameObject().AddComponent<FPP_Player>();
player.Runner = new NetworkRunner();
player.characterController = player.gameObject.AddComponent<CharacterController>();
player.transform.position = new Vector3(2f, 0f, 3f);
var inventory = new GameObject().AddComponent<PlayerInventory>();
inventory.player = player;
var prefab = new GameObject();
// The runner stub copies these component types onto each drop, which lets the loop below read a
// Pickupable from every spawned object.
prefab.AddComponent<NetworkObject>();
prefab.AddComponent<Pickupable>();
prefab.AddComponent<Rigidbody>();
var item = new Item { itemDropPrefab = prefab };

inventory.SpawnItemSlots();
inventory.itemSlots[0].AssignItem(item, 0.5f, "rusty");
inventory.itemSlots[0].AssignItem(item, 0f, "new");
inventory.itemSlots[2].AssignItem(item, 1f, "broken");
inventory.CheckSlots();
Console.WriteLine($"{inventory.itemSlots.Count} slots:");
foreach (ItemSlot slot in inventory.itemSlots)
{
    Console.WriteLine($"  at {slot.transform.localPosition}: {slot.amount} item(s) [{string.Join(", ", slot.customPropertyPerItem)}]");
}

inventory.DropAllItems();
foreach (NetworkObject dropped in player.Runner.Spawned)
{
    var pickup = dropped.GetComponent<Pickupable>();
    Console.WriteLine($"Dropped at {dropped.transform.position}: damage {pickup.damage}, property {pickup.customProperty}");
}
Console.WriteLine($"Items left in the slots: {inventory.itemSlots.Sum(s => s.amount)}");
