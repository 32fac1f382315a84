// Stand-in for SVG Importer's SVGRenderer and ISVGRenderer (the SVG Importer plug-in is not on this machine): a scene renderer that keeps its asset, colour, sorting and materials and runs its modifiers over a copy of the layers; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace SVGImporter
{
    public interface ISVGRenderer
    {
        SVGAsset vectorGraphics { get; set; }
        void AddModifier(SVGModifier modifier);
        void RemoveModifier(SVGModifier modifier);
        void UpdateRenderer();
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class SVGRenderer : MonoBehaviour, ISVGRenderer
    {
        [SerializeField] SVGAsset _vectorGraphics;
        [SerializeField] Color _color = Color.white;
        [SerializeField] Material _opaqueMaterial;
        [SerializeField] Material _transparentMaterial;
        [SerializeField] int _sortingOrder;
        [SerializeField] int _sortingLayerID;
        [SerializeField] string _sortingLayerName = "Default";

        [System.NonSerialized] readonly List<SVGModifier> modifiers = new List<SVGModifier>();
        // The layers as last prepared (the asset's, after every enabled modifier); read by tests through Engine.Get.
        [System.NonSerialized] internal SVGLayer[] preparedLayers;

        public SVGAsset vectorGraphics
        {
            get => _vectorGraphics;
            set { _vectorGraphics = value; UpdateRenderer(); }
        }

        public Color color { get => _color; set => _color = value; }

        // The game's changed plug-in takes an array of its own colour pairs (original → new), or null to drop them.
        public void SetColorSubstitution(System.Array colors) => ColorSubstitution = colors;
        // Stand-in-only read-back (not the plug-in's API): the pairs last set.
        public System.Array ColorSubstitution { get; private set; }
        public Material opaqueMaterial { get => _opaqueMaterial; set => _opaqueMaterial = value; }
        public Material transparentMaterial { get => _transparentMaterial; set => _transparentMaterial = value; }

        public MeshRenderer meshRenderer => gameObject != null ? GetComponent<MeshRenderer>() : null;

        // Sorting lives on the MeshRenderer, as in the plug-in; without one the values are kept here.
        public int sortingOrder
        {
            get { MeshRenderer r = meshRenderer; return r != null ? r.sortingOrder : _sortingOrder; }
            set { _sortingOrder = value; MeshRenderer r = meshRenderer; if (r != null) r.sortingOrder = value; }
        }
        public int sortingLayerID
        {
            get { MeshRenderer r = meshRenderer; return r != null ? r.sortingLayerID : _sortingLayerID; }
            set { _sortingLayerID = value; MeshRenderer r = meshRenderer; if (r != null) r.sortingLayerID = value; }
        }
        public string sortingLayerName
        {
            get { MeshRenderer r = meshRenderer; return r != null ? r.sortingLayerName : _sortingLayerName; }
            set { _sortingLayerName = value; MeshRenderer r = meshRenderer; if (r != null) r.sortingLayerName = value; }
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

        // Prepares the layers again and gives the MeshRenderer the asset's bounds (what Renderer.bounds reports).
        public void UpdateRenderer()
        {
            preparedLayers = SVGModifier.PrepareLayers(_vectorGraphics, modifiers);
            MeshRenderer r = meshRenderer;
            if (r != null) r.standInLocalBounds = _vectorGraphics != null ? _vectorGraphics.bounds : (Bounds?)null;
        }

        void OnEnable() => UpdateRenderer();

        // Modifiers may change their settings at any time; the layers are prepared again each frame while any is attached.
        void LateUpdate()
        {
            if (modifiers.Count > 0) UpdateRenderer();
        }
    }
}
