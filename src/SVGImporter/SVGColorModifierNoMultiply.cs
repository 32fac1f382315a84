/*
 * An SVG modifier that overwrites the fill color of each shape in the rendered layers with a
 * single color, replacing rather than tinting the existing fill. When useSelection is set, only
 * layers whose index is in layerSelection are changed. Layers with a null shapes array are skipped
 * in both branches.
 */
using UnityEngine;

namespace SVGImporter
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(ISVGRenderer))]
    [AddComponentMenu("Rendering/SVG Modifiers/Color Modifier", 22)]
    /// <summary>
    /// Change layers fill color.
    /// </summary>
    public class SVGColorModifierNoMultiply : SVGModifier
    {
        public Color color = Color.white;
        protected override void PrepareForRendering(SVGLayer[] layers, SVGAsset svgAsset, bool force)
        {
            if (layers == null)
                return;
            int nLayers = layers.Length;
            if (!useSelection)
            {
                for (int i = 0; i < nLayers; i++)
                {
                    if (layers[i].shapes == null)
                        continue;

                    int nShapes = layers[i].shapes.Length;
                    for (int j = 0; j < nShapes; j++)
                        layers[i].shapes[j].fill.color = color;
                }
            }
            else
            {
                for (int i = 0; i < nLayers; i++)
                {
                    if (layers[i].shapes == null)
                        continue;

                    // The selection holds layer indices, matched against position i in this array.
                    if (!layerSelection.Contains(i))
                        continue;

                    int nShapes = layers[i].shapes.Length;
                    for (int j = 0; j < nShapes; j++)
                        layers[i].shapes[j].fill.color = color;

                }
            }
        }
    }
}
