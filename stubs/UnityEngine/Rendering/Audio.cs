// Stand-in for UnityEngine.AudioClip, AudioSource and AudioListener (the Unity engine is not on this machine): no sound; play state and time advanced by frames.
using System;

namespace UnityEngine
{
    public enum AudioDataLoadState { Unloaded = 0, Loading = 1, Loaded = 2, Failed = 3 }

    public sealed class AudioClip : Object
    {
        float lengthValue = 1f;

        AudioClip() { }
        internal AudioClip(string name, float length) { this.name = name; lengthValue = length; }

        // A silent clip of one second, for an address that holds no sound.
        internal static Object StandInPlaceholder() => new AudioClip("", 1f);

        public float length => lengthValue;
        public AudioDataLoadState loadState => AudioDataLoadState.Loaded;
    }

    public sealed class AudioSource : Behaviour
    {
        AudioClip clipValue;
        float volumeValue = 1f, pitchValue = 1f;
        bool loopValue, playOnAwakeValue = true;
        [NonSerialized] float timeValue;
        [NonSerialized] bool playing, paused;

        public AudioClip clip { get => clipValue; set => clipValue = value; }
        public float volume { get => volumeValue; set => volumeValue = Mathf.Clamp01(value); }
        public float pitch { get => pitchValue; set => pitchValue = value; }
        public bool loop { get => loopValue; set => loopValue = value; }
        public bool playOnAwake { get => playOnAwakeValue; set => playOnAwakeValue = value; }
        public bool isPlaying => playing && !paused;

        // Playback position in seconds.
        public float time
        {
            get => timeValue;
            set => timeValue = clipValue == null ? 0f : Mathf.Clamp(value, 0f, clipValue.length);
        }

        public void Play()
        {
            if (clipValue == null || !isActiveAndEnabled) return;
            timeValue = 0f; playing = true; paused = false;
            MediaClock.Track(this);
        }
        public void Stop() { playing = false; paused = false; timeValue = 0f; }
        public void Pause() { if (playing) paused = true; }
        public void UnPause() { if (playing) paused = false; }

        void OnEnable() { if (playOnAwakeValue) Play(); }
        void OnDisable() => Stop();

        // Called once a frame by MediaClock: time runs at the pitch (audio does not follow Time.timeScale); a clip that is not looping stops at its end.
        internal bool Advance(float seconds)
        {
            if (!playing || destroyed || clipValue == null) { playing = false; return false; }
            if (paused) return true;
            timeValue += seconds * pitchValue;
            float length = clipValue.length;
            if (timeValue >= length)
            {
                if (loopValue && length > 0f) timeValue %= length;
                else { Stop(); return false; }
            }
            else if (timeValue < 0f) timeValue = 0f;
            return true;
        }
    }

    public sealed class AudioListener : Behaviour { }
}
