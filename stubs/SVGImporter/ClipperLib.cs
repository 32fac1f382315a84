// Stand-in for the base types of SVG Importer's bundled Clipper library (the plug-in is not on this machine); the game's src/SVGImporter/ClipperLib/Clipper.cs declares the rest.
using System.Collections.Generic;

namespace SVGImporter.ClipperLib
{
    public struct IntPoint
    {
        public long X;
        public long Y;
        public IntPoint(long x, long y) { X = x; Y = y; }
    }

    public class TEdge
    {
        public IntPoint Bot;
        public IntPoint Curr;
        public IntPoint Top;
    }

    public class PolyNode
    {
        protected internal PolyNode m_Parent;
        protected internal List<PolyNode> m_Childs = new List<PolyNode>();

        public PolyNode Parent => m_Parent;
        public List<PolyNode> Childs => m_Childs;
        public int ChildCount => m_Childs.Count;
    }
}
