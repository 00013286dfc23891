// A plain stand-in of UnityEngine (for running the game without Unity): audio property bags, no sound output.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
    }

    /// <summary>Play logs the clip's name; isPlaying lasts until Stop or the clip's end (unscaled time) unless it loops.</summary>
    public class AudioSource : Behaviour
    {
        [NonSerialized] bool _playing;
        [NonSerialized] double _endTime;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public int priority { get; set; } = 128;
        public float spatialBlend { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        public bool isPlaying => _playing && (loop || Time.unscaledTime < _endTime);

        public void Play() => PlayDelayed(0f);
        public void PlayDelayed(float delay)
        {
            // Unity logs a warning when a disabled source is played; this stub returns without a
            // message.
            if (clip == null || !isActiveAndEnabled) return;
            Debug.Log($"Audio: {clip.name}");
            _playing = true;
            _endTime = Time.unscaledTime + delay + clip.length / Math.Max(Math.Abs(pitch), 0.01f);
        }
        public void Stop() => _playing = false;
        internal override void OnBecameDead() => _playing = false;
    }
}

namespace UnityEngine.Audio
{
    /// <summary>Exposed parameters are stored.</summary>
    public class AudioMixer : Object
    {
        [NonSerialized] readonly Dictionary<string, float> _values = new Dictionary<string, float>();
        /// <summary>
        /// Any name is stored and true is returned; Unity returns false for a name that is not an
        /// exposed parameter of the mixer.
        /// </summary>
        public bool SetFloat(string name, float value) { _values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => _values.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; set; }
    }
}
