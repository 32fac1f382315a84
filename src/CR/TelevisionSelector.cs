using UnityEngine;

namespace CR
{
    /// <summary>
    /// A map television of the garage: the map it starts, its screen picture per vehicle and where it
    /// stands on and off screen.
    /// </summary>
    [System.Serializable]
    public class TelevisionSelector
    {
        public GameObject television;
        public Collider2D col;
        /// <summary>
        /// Analytics level name, one per carID.
        /// </summary>
        public string[] firebaseCarEventsNames;
        public int mapID;
        public SpriteRenderer screenSpriteRenderer;
        /// <summary>
        /// Screen picture, one per carID.
        /// </summary>
        public Sprite[] screenSpritePerCarID;

        [HideInInspector]
        public Vector3 startPos, outsidePos;
    }
}
