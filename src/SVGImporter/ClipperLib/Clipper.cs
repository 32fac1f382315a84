/*
 * Declares the data types used while clipping polygons: a tree that collects output polygon nodes,
 * and small records for edge intersections, local minima, scanbeams, output points and joins.
 * LocalMinima, Scanbeam and OutPt link to one another through Next, and OutPt also through Prev,
 * so they form chains instead of collections.
 */
using System.Collections.Generic;

namespace SVGImporter.ClipperLib {
    /// <summary>
    /// Total counts m_AllPolys, while GetFirst reads m_Childs, so the two can differ.
    /// </summary>
    public class PolyTree : PolyNode
    {
        internal List<PolyNode> m_AllPolys = new List<PolyNode>();

        public PolyTree() { }
        ~PolyTree() { Clear(); }

        public void Clear()
        {
            // Entries are set to null before the list is cleared; the finalizer runs Clear as
            // well.
            for (int i = 0; i < m_AllPolys.Count; i++)
                m_AllPolys[i] = null;
            m_AllPolys.Clear();
            m_Childs.Clear();
        }

        /// <summary>
        /// Returns null on an empty tree instead of throwing.
        /// </summary>
        public PolyNode GetFirst()
        {
            if (m_Childs.Count > 0)
                return m_Childs[0];
            else
                return null;
        }

        public int Total { get { return m_AllPolys.Count; } }
    }

    public class IntersectNode
    {
        internal TEdge Edge1;
        internal TEdge Edge2;
        internal IntPoint Pt;
    }

    internal class LocalMinima
    {
        internal long Y;
        internal TEdge LeftBound;
        internal TEdge RightBound;
        internal LocalMinima Next;
    }

    internal class Scanbeam
    {
        internal long Y;
        internal Scanbeam Next;
    }

    internal class OutPt
    {
        internal int Idx;
        internal IntPoint Pt;
        internal OutPt Next;
        internal OutPt Prev;
    }

    internal class Join
    {
        internal OutPt OutPt1;
        internal OutPt OutPt2;
        internal IntPoint OffPt;
    }

    
}//end ClipperLib namespace
