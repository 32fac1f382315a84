// Stand-in engine helper: advances playing audio sources and particle systems once a frame (nothing is heard or drawn).
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    internal static class MediaClock
    {
        static readonly List<AudioSource> sources = new List<AudioSource>();
        static readonly List<ParticleSystem> systems = new List<ParticleSystem>();

        static MediaClock()
        {
            Engine.OnUpdate(Advance);
            Engine.OnReset(() => { sources.Clear(); systems.Clear(); });
        }

        internal static void Track(AudioSource source) { if (!sources.Contains(source)) sources.Add(source); }
        internal static void Track(ParticleSystem system) { if (!systems.Contains(system)) systems.Add(system); }

        static void Advance()
        {
            foreach (AudioSource s in sources.ToArray())
                if (!s.Advance(Time.unscaledDeltaTime)) sources.Remove(s);
            foreach (ParticleSystem p in systems.ToArray())
                if (!p.Advance(Time.deltaTime)) systems.Remove(p);
        }
    }
}
