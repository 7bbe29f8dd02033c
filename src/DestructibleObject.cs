using UnityEngine;

/// <summary>
/// Breakable prop such as a trash bin: every knife hit knocks, and at zero health it breaks and
/// removes itself.
/// </summary>
public class DestructibleObject : MonoBehaviour
{
    [Header("Прочность")]
    [Tooltip("Сколько урона выдержит объект, прежде чем развалится")]
    public float health = 3f;

    /// <summary>
    /// One knife hit: takes the damage with a knock, and breaks the object at zero health.
    /// </summary>
    public void TakeDamage(float damage)
    {
        health -= damage;
        if (AudioManager.Instance != null)
            AudioManager.Instance.PlaySoundAtPosition(SoundID.Box_Hit, transform.position);

        if (health <= 0f)
        {
            if (AudioManager.Instance != null)
                AudioManager.Instance.PlaySoundAtPosition(SoundID.Box_Break, transform.position);
            Destroy(gameObject);
        }
    }
}
