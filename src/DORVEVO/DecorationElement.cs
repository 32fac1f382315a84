/*
 * Records a decoration's starting scale when it starts and makes sure it has a
 * HueSpriteController, taking the inspector value first, then one on the same object, then adding
 * a new component.
 */
using UnityEngine;

namespace DORVEVO
{
    public class DecorationElement : MonoBehaviour
    {
        public int id;
        public bool selected;
        public HueSpriteController hueController;
        public Vector3 startingScale;

        public int indexPosition = -1;
        
        void Start()
        {
            startingScale = transform.localScale;
            
            if (hueController == null)
            {
                hueController = GetComponent<HueSpriteController>();
            }
            
            if (hueController == null)
            {
                hueController = gameObject.AddComponent<HueSpriteController>();
            }
            
        }
    }
}
