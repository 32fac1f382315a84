/*
 * Gives a numbered point a circle collider and a child object that draws its number as a vector
 * graphic; SetProperties loads that graphic from resources by index.
 */
using UnityEngine;
using SVGImporter;

namespace DORVEVO
{
    [ExecuteInEditMode]
    public class ConnectionsPoint : MonoBehaviour
    {
        public int index;
        public CircleCollider2D circleCol;
        public SVGRenderer number;
        /// <summary>
        /// Because of ExecuteInEditMode this also runs in the editor, so the collider is added as
        /// soon as the point is enabled there.
        /// </summary>
        private void OnEnable()
        {
            circleCol = GetComponent<CircleCollider2D>();
            if (circleCol == null)
            {
                circleCol = gameObject.AddComponent<CircleCollider2D>();
            }
        }
        private void Update()
        {

        }

        public void SetProperties(int indexNumber)
        {
            circleCol = GetComponent<CircleCollider2D>();
            if (circleCol == null)
            {
                circleCol = gameObject.AddComponent<CircleCollider2D>();
            }

            // A child is created only when there is none; otherwise the existing first child is
            // reused whatever its name, and it gets the number renderer.
            if(transform.childCount <= 0)
            {
                GameObject nWobj = new GameObject("number_"+indexNumber);
                nWobj.transform.SetParent(transform);
                nWobj.transform.localPosition = ELLEDEX.Constants.Vectors.Zero;
                nWobj.transform.localScale = ELLEDEX.Constants.Vectors.One;
            }

            number = transform.GetChild(0).GetComponent<SVGRenderer>();
            if (number == null)
            {
                // Added to the first child if it has no renderer yet.
                number = transform.GetChild(0).gameObject.AddComponent<SVGRenderer>();
            }

            // The asset path is the index appended to the folder, so index 3 loads
            // "Textures/Numbers/3".
            number.vectorGraphics = Resources.Load<SVGAsset>("Textures/Numbers/"+indexNumber);
            number.sortingLayerName = Constants.Layers.SortingLayer.Effects.ToString();
        }

    }
}
