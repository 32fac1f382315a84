// Stand-in for SVG Importer's SVGModifier (the SVG Importer plug-in is not on this machine): a component that changes the layers of the SVG renderer on its object before they are used.
using System.Collections.Generic;
using UnityEngine;

namespace SVGImporter
{
    public abstract class SVGModifier : MonoBehaviour
    {
        public bool useSelection;
        public List<int> layerSelection = new List<int>();

        [System.NonSerialized] ISVGRenderer svgRenderer;

        protected abstract void PrepareForRendering(SVGLayer[] layers, SVGAsset svgAsset, bool force);

        void OnEnable()
        {
            svgRenderer = GetComponent<ISVGRenderer>();
            svgRenderer?.AddModifier(this);
        }

        void OnDisable()
        {
            svgRenderer?.RemoveModifier(this);
        }

        // A copy of the asset's layers run through every enabled modifier, in the order they registered.
        internal static SVGLayer[] PrepareLayers(SVGAsset asset, List<SVGModifier> modifiers)
        {
            if (asset == null) return null;
            SVGLayer[] layers = asset.CopyLayers();
            foreach (SVGModifier m in modifiers.ToArray())
                if (m != null && m.enabled) m.PrepareForRendering(layers, asset, false);
            return layers;
        }
    }
}
