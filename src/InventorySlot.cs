/*
 * Holds one stack, an item and its count, which Clear empties.
 */
using UnityEngine;

[System.Serializable]
public class InventorySlot
{
    public ItemData item;   
    public int amount;

    public void Clear()
    {
        item = null;
        amount = 0;
    }
}
