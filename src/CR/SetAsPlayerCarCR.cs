/*
 * Registers this object's WheelJointCarMovement as the player car with DataRoadworks, either right
 * away or once its singleton initializes.
 */
using UnityEngine;
using CR.Managers;

namespace CR
{
    public class SetAsPlayerCarCR : MonoBehaviour
    {

        void Awake()
        {
            if (DataRoadworks.Instance != null)
            {
                SetThisAsPlayerCar();
            }
            else
            {
                // Deferred until the singleton reports it is ready.
                DataRoadworks.OnInitializedSingleton += SetThisAsPlayerCar;
            }
        }


        void SetThisAsPlayerCar()
        {
            DataRoadworks.Instance.SetPlayerCar(GetComponent<WheelJointCarMovement>());
        }

    }

}
