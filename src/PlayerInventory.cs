/*
 * Keeps up to two pickup objects in fixed slots and keeps the inventory HUD in step with them.
 * TryAdd fills the lowest empty slot and tells the pickup its slot index. TryUse removes an item
 * only when its use succeeds. DoSaveRestore gives back the saved pickups once, through
 * PickupManager.
 */
using System;
using UnityEngine;

public class PlayerInventory
{
    /// <summary>
    /// Becomes true after a restore, or when the save has no inventory list. It stays false while a
    /// manager, save or HUD is missing, so a later call tries again.
    /// </summary>
    public bool DoneSaveRestore { get; private set; }

    public const int SLOT_COUNT = 2;

    GameObject[] _slots;

    public PlayerInventory()
    {
        _slots = new GameObject[SLOT_COUNT];
    }

    public bool TryAdd(GameObject pickup)
    {
        // Example: with slot 0 full and slot 1 empty, the pickup goes into slot 1 and records 1.
        // With both slots full, the method returns false and changes nothing.
        for (int i = 0; i < SLOT_COUNT; i++)
        {
            if (_slots[i] == null)
            {
                _slots[i] = pickup;
                PlayerInventoryHUD.Instance.SetSlot(i, pickup);
                pickup.GetComponent<Pickup>().InventorySlot = i;
                return true;
            }
        }

        return false;
    }

    public bool AnyFreeSlots()
    {
        for (int i = 0; i < SLOT_COUNT; i++)
        {
            if (_slots[i] == null)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// slot must be 0 or 1; any other value throws IndexOutOfRangeException from the array.
    /// </summary>
    public void TryUse(int slot, Transform playerTransform)
    {
        if (_slots[slot] != null)
        {
            Pickup pickup = _slots[slot].GetComponent<Pickup>();

            Debug.Log("PlayerInventory TryUse " + pickup.ID);

            // The object is destroyed and the slot and HUD cleared only when DoUse returns true; a
            // failed use keeps the item.
            if (pickup.DoUse(playerTransform))
            {
                StatManager.Instance.RegisterItemUsed(pickup.ID);

                UnityEngine.Object.Destroy(_slots[slot]);
                _slots[slot] = null;
                PlayerInventoryHUD.Instance.SetSlot(slot, null);
            }
        }
    }

    public Pickup GetSlot (int slot)
    {
        if (_slots[slot] != null)
        {
            return _slots[slot].GetComponent<Pickup>();
        }

        return null;
    }

    public void DoSaveRestore()
    {
        if (DoneSaveRestore)
        {
            return;
        }

        Debug.Log("trying inventory restore");

        // These early returns leave DoneSaveRestore false, so the restore is tried again once the
        // singletons and save exist.
        if (PickupManager.Instance == null)
        {
            return;
        }

        if (SaveManager.Save == null)
        {
            return;
        }

        if (PlayerInventoryHUD.Instance == null)
        {
            return;
        }

        if (SaveManager.Save.Inventory == null)
        {
            Debug.Log("Old save has no inventory list to restore");
            DoneSaveRestore = true;
            return;
        }

        if (SaveManager.Save.Inventory.m_inventory == null)
        {
            Debug.Log("Old save has no inventory list to restore");
            DoneSaveRestore = true;
            return;
        }

        Debug.Log("Restoring inventory - " + SaveManager.Save.Inventory.m_inventory.Count + " items");

        foreach (PickupID id in SaveManager.Save.Inventory.m_inventory)
        {
            Debug.Log ("Trying to restore " + id);
            // Items come back through GivePlayerPickup rather than being written into _slots here,
            // so where they land depends on that method.
            PickupManager.Instance.GivePlayerPickup(id);
        }

        DoneSaveRestore = true;
    }
}
