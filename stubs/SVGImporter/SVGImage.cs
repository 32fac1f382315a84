// Stand-in for SVG Importer's SVGImage (the SVG Importer plug-in is not on this machine): a UI graphic that keeps its SVG asset (colour comes from Graphic); nothing is drawn.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SVGImporter
{
    public class SVGImage : MaskableGraphic, ISVGRenderer
    {
        [SerializeField] SVGAsset _vectorGraphics;

        [System.NonSerialized] readonly List<SVGModifier> modifiers = new List<SVGModifier>();
        [System.NonSerialized] internal SVGLayer[] preparedLayers;

        public SVGAsset vectorGraphics
        {
            get => _vectorGraphics;
            set { _vectorGraphics = value; UpdateRenderer(); }
        }

        public void AddModifier(SVGModifier modifier)
        {
            if (modifier != null && !modifiers.Contains(modifier)) modifiers.Add(modifier);
            UpdateRenderer();
        }

        public void RemoveModifier(SVGModifier modifier)
        {
            modifiers.Remove(modifier);
            UpdateRenderer();
        }

        public void UpdateRenderer() => preparedLayers = SVGModifier.PrepareLayers(_vectorGraphics, modifiers);
    }
}
