// Stand-in for the engine's audio: AudioClip, AudioSource, and UnityEngine.Audio's AudioMixer and
// AudioMixerGroup. Nothing is heard; a source counts as playing until its clip's length has passed in real
// time, and the host can list what plays. Not the engine.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public float spatialBlend;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        public AudioRolloffMode rolloffMode;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        private bool started;
        private double endsAt;
        private readonly List<(AudioClip clip, double endsAt)> oneShots = new List<(AudioClip, double)>();

        bool ClipPlaying => started && clip != null && (loop || Time.unscaledNow < endsAt);
        public bool isPlaying => ClipPlaying || oneShots.Any(s => Time.unscaledNow < s.endsAt);

        public void Play()
        {
            started = true;
            endsAt = Time.unscaledNow + (clip != null ? clip.length : 0f);
        }

        public void Stop() => started = false;

        public void PlayOneShot(AudioClip oneShot) => oneShots.Add((oneShot, Time.unscaledNow + oneShot.length));

        internal IEnumerable<string> Playing() =>
            (ClipPlaying ? new[] { clip.name } : new string[0])
                .Concat(oneShots.Where(s => Time.unscaledNow < s.endsAt).Select(s => s.clip.name));
    }

    public static partial class EngineHost
    {
        /// <summary>Names of the clips that active sources are playing now.</summary>
        public static List<string> PlayingClips() =>
            Find<AudioSource>(false).Where(s => s.enabled).SelectMany(s => s.Playing()).ToList();
    }
}

namespace UnityEngine.Audio
{
    public sealed class AudioMixerGroup : Object { }

    public sealed class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
    }
}
