namespace CR.Interfaces
{
    /// <summary>
    /// An object that TouchManagerCR finds under a finger (on the touched collider, its parents or its
    /// children) and tells when the touch begins, holds at each physics step and ends.
    /// </summary>
    public interface IInteractable
    {
        bool IsInteractable { get; set; }
        void OnTouchBegan();
        void OnTouchFixedUpdate();
        void OnTouchEnded();
    }
}
