/*
 * Records a stroke that the player draws between the ordered connecting points of a shape.
 * Accepted points go into one or two LineRenderers and into spline nodes under a SplineController.
 * Init must run first: it finds the spline, the feedback controller and the collider under
 * pathParent, creates the instances parent and resets the segment. StartLine seeds the stroke at
 * the first connecting point. UpdatePoints then appends spaced points, and
 * PointConnectedToNextPoint advances currentIndex until the last point, where EndConnection snaps
 * the final point and turns the collider off.
 */
using UnityEngine;

namespace FENROREX
{
    [System.Serializable]
    public class ABCConnector
    {
        /// <summary>
        /// Root that Init searches for the SplineController, the feedback controller, the
        /// Collider2D and the LineRenderer; Init logs an error when it is null.
        /// </summary>
        public Transform pathParent;

        [Tooltip("only start point and end point for the moment")]
        public Transform[] connectingPointsInOrder;
        public bool needsReset;

        public float animationDuration = 10;
        /// <summary>
        /// Number of drawn points. Init and ResetSegment set it to 0, StartLine sets it to 2, and
        /// each accepted or final point adds one.
        /// </summary>
        public int numberOfPoints;
        [HideInInspector]
        public Transform instantiationParent;
        [HideInInspector]
        public LineRenderer lineRenderer;
        [HideInInspector]
        public LineRenderer secondLineRenderer;
        public SplineController splineController;
        [HideInInspector]
        public ABCShapeFeedbackController feedbackController;
        [HideInInspector]
        public Collider2D collider;
        [HideInInspector]
        public bool addedSplineNode;
        /// <summary>
        /// Index into connectingPointsInOrder of the point the stroke is heading for.
        /// </summary>
        [HideInInspector]
        public int currentIndex;
        /// <summary>
        /// Set only by EndConnection for LineRenderer shapes; while true, ResetSegment does
        /// nothing.
        /// </summary>
        [HideInInspector]
        public bool lineFinished;
        
        private Collider2D m_hitCollider;

        /// <summary>
        /// Stays at the enum's default value when Init receives no shape.
        /// </summary>
        private ShapeType m_shapeType;
        private ABCShape m_abcShape;
        /// <summary>
        /// Last accepted point, used for the minimum spacing check.
        /// </summary>
        private Vector3 m_lastPos;
        
        /// <summary>
        /// The collider's GameObject ends up enabled only when isFirstElement is true.
        /// </summary>
        public void Init(ABCShape abcShape, bool isFirstElement)
        {
            if (pathParent == null)
            {
                Debug.LogError("Please assign parent path for connector element");
            }

            lineFinished = false;
            splineController = pathParent.GetComponentInChildren<SplineController>();
            feedbackController = pathParent.GetComponentInChildren<ABCShapeFeedbackController>();
            collider = pathParent.GetComponentInChildren<Collider2D>();
            
            if (instantiationParent == null)
            {
                instantiationParent = new GameObject("instances").transform;
                instantiationParent.SetParent(pathParent);
                instantiationParent.SetAsLastSibling();
            }

            // The spline follows its tangent, plays once and is not closed into a loop.
            splineController.OrientationMode = eOrientationMode.TANGENT;
            splineController.WrapMode = eWrapMode.ONCE;
            splineController.AutoClose = false;
            
            feedbackController.Desactivate();

            m_abcShape = abcShape;
            
            if (m_abcShape)
            {
                m_shapeType = m_abcShape.shapeType;
            }

            numberOfPoints = 0;

            if (m_shapeType == ShapeType.LineRenderer)
            {
                lineRenderer = pathParent.GetComponentInChildren<LineRenderer>();
                
                if (lineRenderer)
                {
                    lineRenderer.useWorldSpace = true;
                    lineRenderer.positionCount = numberOfPoints;
                }
                else
                {
                    Debug.LogError("Please Assign a line renderer!");
                }

                if (secondLineRenderer)
                {
                    secondLineRenderer.useWorldSpace = true;
                    secondLineRenderer.positionCount = numberOfPoints;
                }
            }

            // PositionStartAndEndCircles needs at least two connecting points and otherwise leaves
            // the circles where they are.
            feedbackController.PositionStartAndEndCircles(this);
            
            // lineFinished was just cleared, so this runs fully: it empties the renderers and
            // spline and steps currentIndex back by one, clamped at 0.
            ResetSegment();

            collider.gameObject.SetActive(isFirstElement);
        }

        /// <summary>
        /// Seeds the renderers with two identical positions at the start point, giving a
        /// zero-length segment for later points to extend. The z value is forced to 0.
        /// </summary>
        public void StartLine()
        {
            Vector3 worldPos = connectingPointsInOrder[0].transform.position;
            worldPos.z = 0;

            if (m_shapeType == ShapeType.LineRenderer)
            {
                // Runs only when fewer than two positions exist, so a stroke already in progress
                // is not cut back.
                if (lineRenderer.positionCount < 2)
                {
                    int newSize = 2;
                    lineRenderer.positionCount = newSize;
                    numberOfPoints = newSize;

                    if (newSize <= 2)
                    {
                        lineRenderer.SetPositions(new[]{worldPos, worldPos});
                    }

                    if (secondLineRenderer)
                    {
                        secondLineRenderer.positionCount = newSize;

                        if (newSize <= 2)
                        {
                            secondLineRenderer.SetPositions(new[]{worldPos, worldPos});
                        }
                    }
                }
            }
            
            // A spline node is added for every shape type, not only for LineRenderer shapes.
            AddSplineNode(worldPos);
            m_lastPos = worldPos;
        }

        /// <summary>
        /// Creates an empty child under SplineRoot named from the child count (for example, the
        /// third child becomes "node_3"), registers it and rebuilds the spline with SetupSpline.
        /// </summary>
        public void AddSplineNode(Vector3 pos)
        {
            GameObject go = new GameObject();
            go.transform.position = pos;
            go.transform.SetParent(splineController.SplineRoot.transform);
            go.transform.SetAsLastSibling();
            go.name = "node_" + go.transform.parent.childCount.ToString();
            
            splineController.AddTransformPoint(go.transform);

            splineController.SetupSpline();
            addedSplineNode = true;
        }

        public bool UpdatePoints(Vector3 worldPos)
        {
            // Spacing is measured in XY only. Example: with minDistanceToDrawPoint 0.2, a last
            // point of (0,0) and a new point of (0.1,0.1), the distance is about 0.141, so the
            // point is rejected.
            if (Vector2.Distance(worldPos, m_lastPos) < m_abcShape.minDistanceToDrawPoint)
            {
                return false;
            }
            
            worldPos.z = connectingPointsInOrder[0].transform.position.z;

            numberOfPoints++;
            
            ConsoleProDebug.LogToFilter("number of points: " + numberOfPoints, "Debug");

            if (m_shapeType == ShapeType.LineRenderer)
            {
                if(lineRenderer)
                {
                    // A count of 0 means StartLine has not seeded the stroke since the last reset.
                    if (lineRenderer.positionCount <= 0)
                    {
                        return false;
                    }
                
                    // The renderer is resized to numberOfPoints, after the two points StartLine
                    // placed.
                    lineRenderer.positionCount = numberOfPoints;
                    // Example: after StartLine the count is 2. The first accepted point raises
                    // numberOfPoints to 3 and is written at index 2.
                    lineRenderer.SetPosition(lineRenderer.positionCount - 1, worldPos);
                }

                if (secondLineRenderer)
                {
                    secondLineRenderer.positionCount = numberOfPoints;
                    secondLineRenderer.SetPosition(lineRenderer.positionCount - 1, worldPos);
                }
            }

            m_lastPos = worldPos;
            
            return true;
        }
        
        public void ResetSegment()
        {
            if (lineFinished)
            {
                return;
            }
            
            numberOfPoints = 0;

            if (m_shapeType == ShapeType.LineRenderer)
            {
                lineRenderer.positionCount = numberOfPoints;

                if (secondLineRenderer)
                {
                    secondLineRenderer.positionCount = numberOfPoints;
                }
            }

            // Example: index 2 becomes 1, and index 0 stays at 0.
            currentIndex = Mathf.Max(0, currentIndex - 1);

            if (splineController != null)
            {
                splineController.ClearPoints();
                splineController.Interpolator.Reset();
            }
        }

        /// <summary>
        /// Example with two connecting points: the first call moves currentIndex from 0 to 1 and
        /// returns false. The next call finds 1 &gt;= 1, finishes the stroke and returns true.
        /// </summary>
        public bool PointConnectedToNextPoint(Vector3 pos)
        {
            if (currentIndex >= connectingPointsInOrder.Length - 1)
            {
                EndConnection(pos);
                return true;
            }
            currentIndex++;
            return false;
        }

        public void EndConnection(Vector3 worldPos)
        {
            numberOfPoints++;
            
            // The final point snaps to the connecting point rather than to the touch position. Its
            // z is matched to the first rendered point.
            Vector3 pos = connectingPointsInOrder[currentIndex].position;

            if (m_shapeType == ShapeType.LineRenderer)
            {
                pos.z = lineRenderer.GetPosition(0).z;
                
                lineRenderer.positionCount = numberOfPoints;
                lineRenderer.SetPosition(lineRenderer.positionCount - 1, pos);
                
                if (secondLineRenderer)
                {
                    secondLineRenderer.positionCount = numberOfPoints;
                    secondLineRenderer.SetPosition(secondLineRenderer.positionCount - 1, pos);
                }

                lineFinished = true;
            }

            AddSplineNode(pos);
            // Once the collider is off, IsInsideCollider can no longer match it.
            collider.gameObject.SetActive(false);
        }

        public bool IsInsideCollider(Vector3 worldPos)
        {
            // OverlapPoint returns a single collider, so the result is true only when that
            // collider is this connector's own.
            m_hitCollider = Physics2D.OverlapPoint(worldPos);
            return m_hitCollider != null && m_hitCollider == collider;
        }

        public Vector3 GetNextPosition()
        {
            return connectingPointsInOrder[currentIndex].position;
        }
        
        public int GetLineRendererPositionCount()
        {
            if (lineRenderer)
            {
                return lineRenderer.positionCount;
            }
            // -1 marks a missing renderer, which keeps it apart from an empty renderer's 0.
            return -1;
        }

        public Vector3 GetLastLineRendererPos()
        {
            if (lineRenderer)
            {
                return lineRenderer.GetPosition(GetLineRendererPositionCount() - 1);
            }
            return ELLEDEX.Constants.Vectors.Zero;
        }

        public int GetSplineNodesCount()
        {
            if (splineController != null && splineController.SplineRoot != null)
            {
                // Counts the GameObjects parented under SplineRoot, which include the nodes made
                // by AddSplineNode.
                return splineController.SplineRoot.transform.childCount;
            }
            return 0;
        }
        
        public SplineInterpolator.SplineNode GetLastNode()
        {
            // Requires at least one node in the interpolator.
            return splineController.Interpolator.Nodes[splineController.Interpolator.Nodes.Count - 1];
        }
        
        public Transform GetNodeTransform(int index)
        {
            if (GetSplineNodesCount() > index)
            {
                return splineController.SplineRoot.transform.GetChild(index);
            }
            return null;
        }
    }
}
