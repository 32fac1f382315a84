using CR.Managers;
using UnityEngine;

namespace CR
{
    /// <summary>
    /// An event zone of the road: while the player's truck is inside it is the truck's
    /// currentEvent, so the camera frames it (screenZoom around screenPosTransform), and the tool
    /// button starts or stops the truck's tool.
    /// </summary>
    public class RoadworksEvent : MonoBehaviour
    {
        public bool eventEnabled = true;
        public float screenZoom = 10f;
        public Transform screenPosTransform;

        void OnTriggerEnter2D(Collider2D col)
        {
            if (DataRoadworks.PlayerIsCollider(col))
                DataRoadworks.GetCar().currentEvent = this;
        }

        void OnTriggerExit2D(Collider2D col)
        {
            if (!DataRoadworks.PlayerIsCollider(col))
                return;

            WheelJointCarMovement car = DataRoadworks.GetCar();
            if (car.currentEvent == this)
            {
                car.isUsingTool = false;
                car.currentEvent = null;
            }
        }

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
