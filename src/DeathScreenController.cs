/*
 * Plays a death screen after a delay. After delayBeforeFade seconds it shows the panel and grows a
 * darkening oval over fadeDuration. It then shows the death text and, 0.7 s later, the buttons.
 * Start hides the panel, so nothing shows until StartDeathSequence runs. RestartLevel reloads the
 * current scene by build index, and ReturnToMenu loads the "MainMenu" scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class DeathScreenController : MonoBehaviour
{
    [Header("UI Элементы экрана смерти")]
    public GameObject deathCanvasPanel;
    public Image darknessOval;
    public TextMeshProUGUI deathText;
    public GameObject buttonsGroup;

    [Header("Настройки таймингов и размеров")]
    public float delayBeforeFade = 3f;
    public float fadeDuration = 2.5f;
    [Tooltip("Максимальный размер, до которого раздувается пятно тьмы, чтобы закрыть экран")]
    public float maxOvalScale = 15f;

    void Start()
    {
        if (deathCanvasPanel != null)
        {
            deathCanvasPanel.SetActive(false);
        }
    }

    public void StartDeathSequence()
    {
        // Each call starts its own coroutine, so calling it twice runs two overlapping sequences.
        StartCoroutine(DeathSequenceRoutine());
    }

    private IEnumerator DeathSequenceRoutine()
    {
        // WaitForSeconds counts scaled time, so this delay does not advance while Time.timeScale
        // is 0.
        yield return new WaitForSeconds(delayBeforeFade);

        if (deathCanvasPanel != null)
        {
            deathCanvasPanel.SetActive(true);
            // The buttons stay hidden until the oval and text finish.
            buttonsGroup.SetActive(false);

            if (deathText != null) deathText.gameObject.SetActive(false);

            if (darknessOval != null)
            {
                Color c = darknessOval.color;
                c.a = 0f;
                darknessOval.color = c;

                darknessOval.transform.localScale = Vector3.zero;

                float elapsed = 0f;
                while (elapsed < fadeDuration)
                {
                    elapsed += Time.deltaTime;
                    // Example with the defaults (2.5 s, scale 15): at 1.25 s progress is 0.5,
                    // giving alpha 0.5 and scale 7.5. Lerp clamps progress, so the last frame ends
                    // at alpha 1 and full scale.
                    float progress = elapsed / fadeDuration;

                    c.a = Mathf.Lerp(0f, 1f, progress);
                    darknessOval.color = c;

                    darknessOval.transform.localScale = Vector3.Lerp(Vector3.zero, new Vector3(maxOvalScale, maxOvalScale, maxOvalScale), progress);

                    yield return null;
                }
            }

            if (deathText != null)
            {
                deathText.gameObject.SetActive(true);
                deathText.text = "Растворился в темноте";
            }

            yield return new WaitForSeconds(0.7f);

            if (buttonsGroup != null)
            {
                buttonsGroup.SetActive(true);
            }
        }
    }

    public void RestartLevel()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void ReturnToMenu()
    {
        SceneManager.LoadScene("MainMenu");
    }
}
