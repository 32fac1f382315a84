// Stand-in for UnityEngine.Resources (the Unity engine is not on this machine): loads through the stand-in's asset store.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path) => Assets.Resolve(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Assets.Resolve(path, typeof(T));
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }
}
