// Stand-in for UnityEngine.UI's layout group and outline effect as the game calls them (Unity's UI module is not on this machine): values kept, children not moved.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class HorizontalOrVerticalLayoutGroup : UIBehaviour
    {
        public float spacing { get; set; }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class Outline : UIBehaviour { }
}
