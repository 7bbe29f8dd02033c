/*
 * Plays sounds by SoundID from an inspector-filled registry through a single manager that persists
 * across scene loads. Awake keeps the first instance and builds a pool of child AudioSources plus
 * a lookup dictionary; later instances destroy themselves. Each play method looks up the settings
 * and refuses a looping clip that is already playing. It then takes an idle pooled source, growing
 * the pool when all are busy, and sets position and spatial options. ApplySettingsAndPlay copies
 * volume, randomized pitch, the loop flag and the mixer group. Loading the scene named
 * mainMenuSceneName stops everything and destroys the manager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio; // Необходимо для работы с AudioMixer
using UnityEngine.SceneManagement;

public class AudioManager : MonoBehaviour
{
    [Header("Реестр всех звуков в игре")]
    public List<SoundSettings> soundRegistry;

    [Header("Настройки сцен")]
    [Tooltip("Точное название сцены Главного Меню в Build Settings")]
    public string mainMenuSceneName = "MainMenu";

    [Header("Настройки пула (Оптимизация под Мобилки)")]
    [SerializeField] private int poolSize = 20;
    
    [Header("Настройки Микшера")]
    public AudioMixerGroup defaultMixerGroup;

    /// <summary>
    /// One registry entry describing which clip a SoundID plays and how. pitchVariance is a ± range
    /// applied around pitch on each play. spatialBlend is used only by the positional play methods.
    /// </summary>
    [System.Serializable]
    public struct SoundSettings
    {
        public SoundID id;
        public AudioClip clip;
        [Range(0f, 1f)] public float volume;
        [Range(0.5f, 1.5f)] public float pitch;
        
        [Header("Рандомизация")]
        [Tooltip("0 = питч строго постоянный (для музыки/UI). 0.1 = ощутимый разброс (для шагов/атак)")]
        [Range(0f, 0.3f)] 
        public float pitchVariance;
        
        [Range(0f, 1f)] public float spatialBlend; 
        public bool isLooping;
        public AudioMixerGroup mixerGroup; 
    }

    public static AudioManager Instance { get; private set; }
    /// <summary>
    /// Every source this manager plays through; the duplicate-loop checks, StopSound and
    /// StopAllSounds all scan it.
    /// </summary>
    private List<AudioSource> audioSourcePool;
    private Dictionary<SoundID, SoundSettings> soundDictionary;

    void Awake()
    {
        // A second manager, such as one placed in a later scene, destroys its own GameObject so
        // the persisting instance stays unique.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            InitializePool();
            InitializeDictionary();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void OnEnable()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnDisable()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    /// <summary>
    /// Destroy takes effect after this frame, so StopAllSounds silences the pool at once.
    /// Afterwards Unity's null check on Instance reports null, letting a manager in a later scene
    /// take over.
    /// </summary>
    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == mainMenuSceneName)
        {
            StopAllSounds();
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// playOnAwake is off so each pooled source stays silent until a play method assigns it a clip.
    /// </summary>
    private void InitializePool()
    {
        audioSourcePool = new List<AudioSource>();
        for (int i = 0; i < poolSize; i++)
        {
            GameObject pooledSource = new GameObject($"PooledAudioSource_{i}");
            pooledSource.transform.SetParent(transform);
            AudioSource source = pooledSource.AddComponent<AudioSource>();
            source.playOnAwake = false;
            audioSourcePool.Add(source);
        }
    }

    /// <summary>
    /// When ids repeat, only the first registry entry for that id is kept.
    /// </summary>
    private void InitializeDictionary()
    {
        soundDictionary = new Dictionary<SoundID, SoundSettings>();
        foreach (var s in soundRegistry)
        {
            if (!soundDictionary.ContainsKey(s.id))
                soundDictionary.Add(s.id, s);
        }
    }

    /// <summary>
    /// Returns the first source that is not playing. When all are busy, it adds a new child source
    /// to the pool permanently, so the pool only grows.
    /// </summary>
    private AudioSource GetFreeAudioSource()
    {
        for (int i = 0; i < audioSourcePool.Count; i++)
        {
            if (!audioSourcePool[i].isPlaying)
                return audioSourcePool[i];
        }

        GameObject extraSource = new GameObject("DynamicAudioSource");
        extraSource.transform.SetParent(transform);
        AudioSource newSource = extraSource.AddComponent<AudioSource>();
        audioSourcePool.Add(newSource);
        return newSource;
    }

    public void PlaySound(SoundID id)
    {
        if (!soundDictionary.ContainsKey(id)) return;
        SoundSettings settings = soundDictionary[id];

        // Проверяем, не играет ли уже этот клип (на случай Looping 2D звуков)
        if (settings.isLooping && audioSourcePool != null)
        {
            // Matches by clip, not by id, so two ids sharing a looping clip count as the same
            // loop.
            foreach (AudioSource existingSource in audioSourcePool)
            {
                if (existingSource != null && existingSource.isPlaying && existingSource.clip == settings.clip)
                    return; 
            }
        }

        AudioSource source = GetFreeAudioSource();
        // settings.spatialBlend is ignored here and the source is forced to 2D below, so its
        // position does not affect what is heard.
        source.transform.position = transform.position; 
        source.spatialBlend = 0f; // 2D звук
        ApplySettingsAndPlay(source, settings);
    }

    /// <summary>
    /// Clearing clip and loop as well as stopping means a stopped source can no longer match a
    /// later clip comparison.
    /// </summary>
    public void StopAllSounds()
    {
        if (audioSourcePool != null)
        {
            foreach (AudioSource source in audioSourcePool)
            {
                if (source != null)
                {
                    source.Stop();
                    source.clip = null;
                    source.loop = false;
                }
            }
        }
    }

    /// <summary>
    /// Unlike PlaySound, this check applies to every entry, so a non-looping id is also skipped
    /// while its clip is still playing.
    /// </summary>
    public void PlayUniqueLoop(SoundID id)
    {
        if (!soundDictionary.ContainsKey(id)) return;
        AudioClip reqClip = soundDictionary[id].clip;

        if (audioSourcePool != null)
        {
            foreach (AudioSource source in audioSourcePool)
            {
                if (source != null && source.isPlaying && source.clip == reqClip)
                    return; // Уже играет
            }
        }
        PlaySound(id);
    }

    /// <summary>
    /// Linear rolloff gives full volume within 2 units, falling to silence at 15.
    /// </summary>
    public void PlaySoundAtPosition(SoundID id, Vector3 position)
    {
        if (!soundDictionary.ContainsKey(id)) return;
        SoundSettings settings = soundDictionary[id];

        if (settings.isLooping && audioSourcePool != null)
        {
            foreach (AudioSource existingSource in audioSourcePool)
            {
                if (existingSource != null && existingSource.isPlaying && existingSource.clip == settings.clip)
                    return;
            }
        }

        AudioSource source = GetFreeAudioSource();
        source.transform.position = position; 
        source.spatialBlend = settings.spatialBlend; 
        source.minDistance = 2f;
        source.maxDistance = 15f;
        source.rolloffMode = AudioRolloffMode.Linear;
        ApplySettingsAndPlay(source, settings);
    }

    /// <summary>
    /// Logarithmic rolloff with caller-set distances: volume falls off beyond minDistance, and
    /// maxDistance is where attenuation stops.
    /// </summary>
    public void PlaySoundAtPosition(SoundID id, Vector3 position, float minDistance, float maxDistance)
    {
        if (!soundDictionary.ContainsKey(id)) return;
        SoundSettings settings = soundDictionary[id];

        if (settings.isLooping && audioSourcePool != null)
        {
            foreach (AudioSource existingSource in audioSourcePool)
            {
                if (existingSource != null && existingSource.isPlaying && existingSource.clip == settings.clip)
                    return;
            }
        }

        AudioSource source = GetFreeAudioSource();
        source.transform.position = position; 
        source.spatialBlend = settings.spatialBlend; 
        source.minDistance = minDistance;
        source.maxDistance = maxDistance;
        source.rolloffMode = AudioRolloffMode.Logarithmic;
        ApplySettingsAndPlay(source, settings);
    }

    public void StopSound(SoundID id, bool fade = false)
    {
        if (!soundDictionary.ContainsKey(id)) return;
        AudioClip reqClip = soundDictionary[id].clip;
        
        foreach (var source in audioSourcePool)
        {
            if (source.clip == reqClip && source.isPlaying)
            {
                if (fade) StartCoroutine(FadeOutRoutine(source, 0.5f));
                else source.Stop();
            }
        }
    }

    /// <summary>
    /// Lowers the volume linearly so it reaches zero after about duration seconds; for example, 0.8
    /// over 0.5 s drops 1.6 per second. The original volume is then restored on the stopped source.
    /// </summary>
    private IEnumerator FadeOutRoutine(AudioSource source, float duration)
    {
        float startVolume = source.volume;
        while (source.volume > 0)
        {
            source.volume -= startVolume * Time.deltaTime / duration;
            yield return null;
        }
        source.Stop();
        source.volume = startVolume;
    }

    /// <summary>
    /// A default-constructed struct would have volume and pitch 0, so this helper sets both to 1
    /// and assigns the default mixer group.
    /// </summary>
    [ContextMenu("Добавить пустой звук")]
    private void AddEmptySoundMenu()
    {
        if (soundRegistry == null)
            soundRegistry = new List<SoundSettings>();

        SoundSettings extraSettings = new SoundSettings();
        extraSettings.volume = 1f;
        extraSettings.pitch = 1f;
        extraSettings.mixerGroup = this.defaultMixerGroup;

        soundRegistry.Add(extraSettings);
    }

    private void ApplySettingsAndPlay(AudioSource source, SoundSettings settings)
    {
        source.clip = settings.clip;
        source.volume = settings.volume;

        // Pitch 1 with variance 0.1 yields any pitch from 0.9 to 1.1 on each play; variance 0
        // keeps it fixed.
        float randomPitchShift = Random.Range(-settings.pitchVariance, settings.pitchVariance);
        source.pitch = settings.pitch + randomPitchShift;

        source.loop = settings.isLooping;
        // Entries without their own mixer group fall back to defaultMixerGroup.
        source.outputAudioMixerGroup = settings.mixerGroup != null ? settings.mixerGroup : this.defaultMixerGroup;
        source.Play();
    }
}
