using CR.Managers;
using UnityEngine;

namespace CR
{
    /// <summary>
    /// An event zone of the road: while enabled it frames the camera (screenZoom around
    /// screenPosTransform) and starts or stops the truck's tool.
    /// </summary>
    public class RoadworksEvent : MonoBehaviour
    {
        public bool eventEnabled = true;
        public float screenZoom = 10f;
        public Transform screenPosTransform;

        public void ToolStart()
        {
            DataRoadworks.GetCar().isUsingTool = true;
        }

        public void ToolInitiateStop()
        {
            DataRoadworks.GetCar().isUsingTool = false;
        }
    }
}
