using UnityEngine;
using UnityEngine.Purchasing;

namespace ELLEDEX.Interfaces
{
    /// <summary>
    /// An object the player can tap; returning true lets the touch go on to the long-touch listeners.
    /// </summary>
    public interface ITouchTapOnObject
    {
        bool OnTapOnObject(Vector3 worldPos);
    }

    public interface ITouchDraggable
    {
        Transform Transform();
        bool AllowDrag();
        bool UseRigidbody2D();
        void OnDragBegan();
        void OnDragUpdated();
        void OnDragEnded(float vxScreen, float vyScreen);
    }

    public interface ITouchLong
    {
        void OnTouchBegan(Vector3 worldPos);
        void OnTouchUpdated(Vector3 worldPos);
        void OnTouchEnded(Vector3 worldPos, float vxScreen, float vyScreen);
    }

    /// <summary>
    /// One app's products in the store: OnProductBoughtComplete returns true when the product is this
    /// handler's.
    /// </summary>
    public interface IIapAppHandler
    {
        void AddProductsToBuilder(ConfigurationBuilder builder);
        bool OnProductBoughtComplete(Product product);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
        void OnProductRecuperated();
    }
}
