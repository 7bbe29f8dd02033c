/*
 * Holds one pending action for an on-screen interaction button. ShowActionButton stores a callback
 * and hint text and shows the button, HideActionButton clears the callback and hides the button,
 * and OnActionButtonTapped runs whatever callback is stored. Each Show replaces the previous
 * callback, so the last caller decides what a tap does.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class MobileInteractionHUD : MonoBehaviour
{
    public static MobileInteractionHUD Instance { get; private set; }

    [Header("UI Элементы")]
    public GameObject actionButtonGameObject;
    public TMP_Text promptText;

    private Action currentAction;

    void Awake()
    {
        if (Instance == null) Instance = this;
        else Destroy(gameObject);
    }

    public void ShowActionButton(Action actionToPerform, string textHint)
    {
        currentAction = actionToPerform;
        if (actionButtonGameObject != null) actionButtonGameObject.SetActive(true);
        if (promptText != null) promptText.text = textHint;
    }

    public void HideActionButton()
    {
        // Only the callback and button are cleared; the prompt text keeps its last value.
        currentAction = null;
        if (actionButtonGameObject != null) actionButtonGameObject.SetActive(false);
    }

    public void OnActionButtonTapped()
    {
        // A tap with no stored action does nothing.
        currentAction?.Invoke();
    }
}
