/*
 * Shows one thought at a time in a speech bubble. Each ShowThought call plays a voice sound, stops
 * any running display coroutine and starts a new one, which sets the text, shows the bubble on top
 * of its siblings and hides it after the chosen time.
 */
using UnityEngine;
using TMPro;
using System.Collections;

public class PlayerThoughts : MonoBehaviour
{
    [Header("UI Компоненты")]
    public GameObject bubbleContainer; 
    public TextMeshProUGUI textComponent;

    [Header("Настройки")]
    public float displayDuration = 2.5f;

    private Coroutine activeCoroutine;

    void Start()
    {
        if (bubbleContainer != null)
        {
            bubbleContainer.SetActive(false);
        }
    }

    /// <summary>
    /// A replaced message is cut off at once; the bubble stays visible and the hide timer restarts
    /// from the new call.
    /// </summary>
    public void ShowThought(string message, float customDuration = -1f)
    {
        if (activeCoroutine != null)
        {
            StopCoroutine(activeCoroutine);
        }
        
        if (AudioManager.Instance != null)
            AudioManager.Instance.PlaySound(SoundID.Player_ThoughtVoice);
            
        activeCoroutine = StartCoroutine(DisplayRoutine(message, customDuration));
    }

    private IEnumerator DisplayRoutine(string message, float customDuration)
    {
        if (textComponent != null && bubbleContainer != null)
        {
            textComponent.text = message;
            
            bubbleContainer.transform.SetAsLastSibling();
            
            bubbleContainer.SetActive(true);

            // Durations of 0 or below, such as the default -1, fall back to displayDuration.
            float timeToWait = customDuration > 0 ? customDuration : displayDuration;
            yield return new WaitForSeconds(timeToWait);

            bubbleContainer.SetActive(false);
        }
    }
}
