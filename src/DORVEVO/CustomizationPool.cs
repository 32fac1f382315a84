/*
 * Holds one color swatch: Init paints the SpriteRenderer on the swatch collider's GameObject with
 * color. Without a collider it logs an error and leaves the color unset.
 */
using UnityEngine;

namespace DORVEVO{
    [System.Serializable]
    public class CustomizationPool
    {
        public string name;
        public Transform parent;
        public BoxCollider2D collider2D;
        public Color color = Color.white;
        private SpriteRenderer rend;

        public void Init()
        {
            if(collider2D == null)
            {
                Debug.LogError("please assign a colider for custumization color");
                return;
            }
            rend = collider2D.GetComponent<SpriteRenderer>();
            rend.color = color;
        }
    }
}
