// Stand-in for UnityEngine.AnimationCurve (the Unity engine is not on this machine).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve
    {
        private Keyframe[] m_Curve;

        public AnimationCurve()
        {
            m_Curve = new Keyframe[0];
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        // Reading gives a copy: changing it does not change the curve until assigned back.
        public Keyframe[] keys
        {
            get => (Keyframe[])m_Curve.Clone();
            set
            {
                m_Curve = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                Array.Sort(m_Curve, (a, b) => a.time.CompareTo(b.time));
            }
        }

        public int length => m_Curve.Length;

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(
                new Keyframe(timeStart, valueStart, 0f, tangent),
                new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            return new AnimationCurve(
                new Keyframe(timeStart, valueStart, 0f, 0f),
                new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }

        // Replaces the key at index and returns its new index. As in Unity, if another key already
        // sits at key.time, the moved key keeps its old time.
        public int MoveKey(int index, Keyframe key)
        {
            var list = new List<Keyframe>(m_Curve);
            float oldTime = list[index].time;
            list.RemoveAt(index);
            if (list.Exists(k => k.time == key.time)) key.time = oldTime;

            int position = 0;
            while (position < list.Count && list[position].time < key.time) position++;
            list.Insert(position, key);
            m_Curve = list.ToArray();
            return position;
        }

        // Cubic Hermite between neighbouring keys; clamped to the end values outside the keys.
        public float Evaluate(float time)
        {
            int n = m_Curve.Length;
            if (n == 0) return 0f;
            if (time <= m_Curve[0].time) return m_Curve[0].value;
            if (time >= m_Curve[n - 1].time) return m_Curve[n - 1].value;

            int i = 0;
            while (time > m_Curve[i + 1].time) i++;
            Keyframe k0 = m_Curve[i];
            Keyframe k1 = m_Curve[i + 1];

            // An infinite tangent makes the curve a step.
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;

            float dt = k1.time - k0.time;
            float t = (time - k0.time) / dt;
            float t2 = t * t, t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * k0.value
                 + (t3 - 2f * t2 + t) * dt * k0.outTangent
                 + (-2f * t3 + 3f * t2) * k1.value
                 + (t3 - t2) * dt * k1.inTangent;
        }
    }
}
