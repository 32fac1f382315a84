// Stand-in for UnityEngine.Animator and RuntimeAnimatorController (the Unity engine is not on this machine): keeps the controller, speed and the state last played.
namespace UnityEngine
{
    public class RuntimeAnimatorController : Object { }

    public sealed class Animator : Behaviour
    {
        RuntimeAnimatorController controller;
        float speedValue = 1f;
        internal int stateHash;
        internal int stateLayer;
        internal float stateNormalizedTime;

        public RuntimeAnimatorController runtimeAnimatorController { get => controller; set => controller = value; }
        public float speed { get => speedValue; set => speedValue = value; }

        // A stable id for a state or parameter name (FNV-1a of the name).
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name ?? "") { h ^= c; h *= 16777619; }
                return (int)h;
            }
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            stateHash = stateNameHash;
            stateLayer = layer;
            if (!float.IsNegativeInfinity(normalizedTime)) stateNormalizedTime = normalizedTime;
        }
    }
}
