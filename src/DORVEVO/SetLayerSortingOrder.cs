/*
 * On Start, applies a sorting layer and a sorting order to the required MeshRenderer.
 */
using UnityEngine;

namespace DORVEVO
{
    [RequireComponent(typeof(MeshRenderer))]
    public class SetLayerSortingOrder : MonoBehaviour
    {
        public JALRITO.Constants.SortingLayer sortingLayer;
        public int sortingOrder;

        void Start()
        {
            MeshRenderer meshRend = GetComponent<MeshRenderer>();
            // The enum member's name is used as the layer name, so it must match a sorting layer
            // defined in the project.
            meshRend.sortingLayerName = sortingLayer.ToString();
            meshRend.sortingOrder = sortingOrder;
        }
    }
}
