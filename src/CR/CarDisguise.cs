using CR.Managers;
using UnityEngine;

namespace CR
{
    /// <summary>
    /// A part of a truck that the paintshop dresses: it shows the costume of a paint id and/or takes the
    /// colours of that id's palette (11 or 5 colours, _Color1.. of its renderer, as SwapColour does). The
    /// truck starts with the paint kept in DataRoadworks.
    /// </summary>
    public class CarDisguise : MonoBehaviour
    {
        public bool changeDisguise;
        public bool changeColors11;
        public bool changeColors5;

        /// <summary>
        /// One costume per paint id; the one of the worn id is shown, the others hidden.
        /// </summary>
        public GameObject[] disguises;
        /// <summary>
        /// One palette per paint id.
        /// </summary>
        public SwapColour.colorPalettes[] palettes;

        void Start()
        {
            if (DataRoadworks.Instance == null)
                return;

            if (changeDisguise)
                WearDisguise(DataRoadworks.Instance.disguiseID);
            if (changeColors11 || changeColors5)
                ChangeColors(DataRoadworks.Instance.disguiseID);
        }

        public void WearDisguise(int id)
        {
            for (int i = 0; i < disguises.Length; i++)
            {
                if (disguises[i] != null)
                    disguises[i].SetActive(i == id);
            }
        }

        public void ChangeColors(int id)
        {
            Renderer rend = GetComponent<Renderer>();
            if (rend == null || id < 0 || id >= palettes.Length)
                return;

            Color[] colors = palettes[id].colors;
            int count = Mathf.Min(colors.Length, changeColors11 ? 11 : 5);
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            rend.GetPropertyBlock(block);
            for (int i = 0; i < count; i++)
            {
                block.SetColor("_Color" + (i + 1), colors[i]);
            }
            rend.SetPropertyBlock(block);
        }
    }
}
