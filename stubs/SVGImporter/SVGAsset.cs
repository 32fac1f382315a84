// Stand-in for SVG Importer's SVGAsset and layer data (the SVG Importer plug-in is not on this machine): an asset with bounds and coloured layers; the placeholder is a 1×1 unit white shape.
using System.Linq;
using UnityEngine;

namespace SVGImporter
{
    public class SVGAsset : ScriptableObject
    {
        [SerializeField] Bounds _bounds = new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f));
        [SerializeField] internal SVGLayer[] _layers = new SVGLayer[0];

        internal static Object StandInPlaceholder()
        {
            var asset = CreateInstance<SVGAsset>();
            asset._layers = new[] { new SVGLayer { name = "layer", shapes = new[] { new SVGShape { fill = new SVGFill { color = Color.white } } } } };
            return asset;
        }

        public Bounds bounds => _bounds;

        // A copy of the layers a renderer can change (modifiers) without touching the asset.
        internal SVGLayer[] CopyLayers()
            => (_layers ?? new SVGLayer[0]).Select(l => new SVGLayer { name = l.name, shapes = l.shapes == null ? null : (SVGShape[])l.shapes.Clone() }).ToArray();
    }

    [System.Serializable]
    public struct SVGLayer
    {
        public string name;
        public SVGShape[] shapes;
    }

    [System.Serializable]
    public struct SVGShape
    {
        public SVGFill fill;
    }

    [System.Serializable]
    public struct SVGFill
    {
        public Color color;
    }
}
