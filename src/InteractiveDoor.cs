/*
 * Unlocks the door on the first TryOpenDoor call and plays the unlock sound there; later calls
 * find it unlocked and do nothing.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class InteractiveDoor : MonoBehaviour
{
    public bool isLocked = true;

    public void TryOpenDoor()
    {
        if (isLocked)
        {
            isLocked = false;
            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.PlaySoundAtPosition(SoundID.Door_Unlock, transform.position);
            }
            Debug.Log("Дверь успешно отперта!");
        }
    }
}
