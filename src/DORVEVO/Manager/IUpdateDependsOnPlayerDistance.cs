using UnityEngine;

namespace DORVEVO.Manager
{
    /// <summary>
    /// An object that only animates while the player is near; UpdateOnPlayerDistanceManager switches it
    /// on and off and updates it every frame while it is on.
    /// </summary>
    public interface IUpdateDependsOnPlayerDistance
    {
        Transform Transform();
        bool IsUpdating();
        void SetUpdating(bool update);
        void OnStartUpdating();
        void OnEndedUpdating();
        void OnUpdate();
        float CurrentDistanceFromPlayer();
        void SetCurrentDistance(float distance);
    }
}
