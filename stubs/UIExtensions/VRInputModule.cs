// Stand-in for Unity UI Extensions' VRInputModule (the package is not on this machine): keeps the cursor position and records the pointer calls made to it.
using UnityEngine.StandIn;

namespace UnityEngine.UI.Extensions
{
    public class VRInputModule : MonoBehaviour
    {
        public static Vector3 cursorPosition;

        // Stand-in-only read-back (not the package's API): the objects last given to PointerSubmit, PointerEnter and PointerExit.
        public static GameObject LastSubmitted { get; private set; }
        public static GameObject LastEntered { get; private set; }
        public static GameObject LastExited { get; private set; }

        static VRInputModule() => Engine.OnReset(() => { cursorPosition = Vector3.zero; LastSubmitted = LastEntered = LastExited = null; });

        public static void PointerSubmit(GameObject obj) => LastSubmitted = obj;
        public static void PointerEnter(GameObject obj) => LastEntered = obj;
        public static void PointerExit(GameObject obj) => LastExited = obj;
    }
}
