// Stand-in for the game's own classes that the mod patches and calls.
using System.Collections.Generic;
using Fusion;
using UnityEngine;

public class Item
{
    public GameObject itemDropPrefab;
    public Vector3 placementExtraRotation;
}

public class FPP_Player : NetworkBehaviour
{
    public CharacterController characterController;
    private bool _isDead;
}

public class Pickupable : NetworkBehaviour
{
    public float damage;
    public string customProperty;

    public void SpawnMarker()
    {
    }
}

public class ItemSlot : MonoBehaviour
{
    public Item assignedItem;
    public int amount;
    public List<float> damagesPerItem = new List<float>();
    public List<string> customPropertyPerItem = new List<string>();

    public void AssignItem(Item item, float damage, string property)
    {
        assignedItem = item;
        amount++;
        damagesPerItem.Add(damage);
        customPropertyPerItem.Add(property);
    }

    public void RemoveFromSlot()
    {
        amount--;
        damagesPerItem.RemoveAt(amount);
        customPropertyPerItem.RemoveAt(amount);
        if (amount == 0)
        {
            assignedItem = null;
        }
    }

    public float ReturnCurrentDamage() => damagesPerItem[amount - 1];

    public string ReturnCurrentProperty() => customPropertyPerItem[amount - 1];

    public void RefreshAmount()
    {
    }
}

public class PlayerInventory : MonoBehaviour
{
    public FPP_Player player;
    public List<ItemSlot> itemSlots = new List<ItemSlot>();
    private int availableSlots = 4;

    public void SpawnItemSlots()
    {
        itemSlots = new List<ItemSlot>();
        for (int i = 0; i < availableSlots; i++)
        {
            ItemSlot slot = new GameObject().AddComponent<ItemSlot>();
            slot.transform.parent = transform;
            itemSlots.Add(slot);
        }
    }

    public void CheckSlots()
    {
    }

    public void DropAllItems()
    {
    }

    public void SetDroppedValues(Pickupable pickup, float damage, string property)
    {
        pickup.damage = damage;
        pickup.customProperty = property;
    }

    public void ActivateCurrentSlot()
    {
    }
}
