// Stand-in for UnityEngine.ParticleSystem and ParticleSystemRenderer (the Unity engine is not on this machine): no particles; play state, main-module values and time by frames.
using System;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public sealed class ParticleSystemRenderer : Renderer
    {
        internal override string DefaultMaterialName => "Default-ParticleSystem";
    }

    [RequireComponent(typeof(ParticleSystemRenderer))]
    public sealed class ParticleSystem : Component
    {
        // Unity's defaults for a new system: 5 s, looping, plays when its object wakes.
        float durationValue = 5f, simulationSpeedValue = 1f, startLifetimeValue = 5f;
        bool loopValue = true, playOnAwakeValue = true;
        Color startColorValue = Color.white;
        [NonSerialized] bool playing, paused;
        [NonSerialized] float timeValue;

        // A colour, or a gradient's colours, as the main module takes them.
        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        // A constant, or a curve's largest value, as the main module takes them.
        public struct MinMaxCurve
        {
            public float constantMax;
            public MinMaxCurve(float constant) { constantMax = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        // A view onto the system's values, as in Unity: setting a member changes the system.
        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }

            public MinMaxGradient startColor { get => system.startColorValue; set => system.startColorValue = value.color; }
            public float simulationSpeed { get => system.simulationSpeedValue; set => system.simulationSpeedValue = value; }
            public MinMaxCurve startLifetime { get => system.startLifetimeValue; set => system.startLifetimeValue = value.constantMax; }
            public float duration { get => system.durationValue; set => system.durationValue = value; }
            public bool loop { get => system.loopValue; set => system.loopValue = value; }
            public bool playOnAwake { get => system.playOnAwakeValue; set => system.playOnAwakeValue = value; }
        }

        public MainModule main => new MainModule(this);
        public bool isPlaying => playing && !paused;

        void Awake() { if (playOnAwakeValue) Play(false); }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                if (!p.gameObject.activeInHierarchy) continue;
                if (!p.playing) p.timeValue = 0f;   // a paused system resumes, a playing one goes on
                p.playing = true; p.paused = false;
                MediaClock.Track(p);
            }
        }
        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (ParticleSystem p in Systems(withChildren)) { p.playing = false; p.paused = false; p.timeValue = 0f; }
        }
        public void Pause(bool withChildren = true)
        {
            foreach (ParticleSystem p in Systems(withChildren)) if (p.playing) p.paused = true;
        }
        // Removes the particles alive now (there are none to draw); playing goes on.
        public void Clear(bool withChildren = true) { }

        ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        // Called once a frame by MediaClock: a system that is not looping stops after its duration.
        internal bool Advance(float seconds)
        {
            if (!playing || destroyed) return false;
            if (paused || !gameObject.activeInHierarchy) return true;
            timeValue += seconds * simulationSpeedValue;
            if (timeValue >= durationValue)
            {
                if (loopValue && durationValue > 0f) timeValue %= durationValue;
                else { playing = false; timeValue = 0f; return false; }
            }
            return true;
        }
    }
}
