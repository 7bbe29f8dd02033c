/*
 * Opens the given URL with Application.OpenURL, or logs a warning when the string is null or
 * empty.
 */
using UnityEngine;

public class LinkOpener : MonoBehaviour
{
    public void OpenURL(string url)
    {
        if (!string.IsNullOrEmpty(url))
        {
            Application.OpenURL(url);
        }
        else
        {
            Debug.LogWarning("Ссылка не указана!");
        }
    }
}
