/*
 * Carries the player and chest inventories across a scene reload in static fields, which outlive
 * the reload while this component does not. RespawnPlayer stores the current slot arrays and
 * reloads the active scene. The new scene's instance then assigns those arrays back to
 * InventoryManager in Start and refreshes the chest and inventory UIs. ResetCheckpointData clears
 * the stored state, so a new game keeps the scene's own inventory.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class CheckpointManager : MonoBehaviour
{
    public static CheckpointManager Instance { get; private set; }

    private static InventorySlot[] savedPlayerSlots;
    private static InventorySlot[] savedChestSlots;
    private static bool hasSavedData = false;

    void Awake()
    {
        if (Instance == null) Instance = this; else Destroy(gameObject);
    }
    void Start()
    {
        // On a first load hasSavedData is false, so the scene keeps its own inventory.
        if (hasSavedData && InventoryManager.Instance != null)
        {
            InventoryManager.Instance.slots = savedPlayerSlots;
            InventoryManager.Instance.chestSlots = savedChestSlots;
            InventoryManager.Instance.UpdateChestUI();
            InventoryManager.Instance.OnInventoryChanged?.Invoke();

            InventoryDisplayUI displayUI = Object.FindAnyObjectByType<InventoryDisplayUI>();
            if (displayUI != null) displayUI.RefreshInventoryUI();
        }
    }
    public void RespawnPlayer()
    {
        if (InventoryManager.Instance != null)
        {
            // The array references are stored as they are; no element is copied.
            savedPlayerSlots = InventoryManager.Instance.slots;
            savedChestSlots = InventoryManager.Instance.chestSlots;
            hasSavedData = true;
        }
        // Loading a scene does not reset Time.timeScale, so it is set back to 1 here in case it
        // was 0 from a pause.
        Time.timeScale = 1f;
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
    public static void ResetCheckpointData()
    {
        savedPlayerSlots = null;
        savedChestSlots = null;
        hasSavedData = false;
    }
}
