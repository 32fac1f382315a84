/*
 * Lets the player trace a letter or number as an ordered chain of connectors, drawing with touch.
 * Initialize builds each connector's line renderers, optional finger particles and feedback, then
 * subscribes to touch. A touch that starts near the active connector's next point begins drawing.
 * Moves add points and periodic spline nodes, redraw the line from the spline, and reset the
 * segment when the finger leaves the collider, turns back or lifts. Reaching a connector's end
 * advances to the next one. After the last one, path durations are shared out by drawn point count
 * and the environment plays its ending animation.
 */
using System.Collections.Generic;
using DG.Tweening;
using SVGImporter;
using UnityEngine;
using UnityEngine.Events;

namespace FENROREX
{
    public class ABCShape : MonoBehaviour, ELLEDEX.Interfaces.ITouchLong
    {
        public string code = "[Add Letter Or Number Code]";
        public ShapeType shapeType = ShapeType.LineRenderer;
        public SVGRenderer letterReference;
        public bool doubleLineRenderer;

        public float minDistanceToDrawPoint = 0.2f;
        /// <summary>
        /// Radius around the active connector's next point; while the finger is inside it,
        /// OnTouchUpdated only tries to complete the connector and adds no points.
        /// </summary>
        public float distanceFromPointToStartNext = 0.5f;
        /// <summary>
        /// A spline node is tried each time numberOfPathPoints is a multiple of this value; with 4,
        /// that is on the 4th, 8th, 12th accepted point. Zero would make the modulo throw.
        /// </summary>
        public int addNodeEveryXPoints = 4;
        public int numberOfPointsBetweenSplineNodes = 2;
        public float distanceToInstantiateInstantiationObject = 1;
        [Range(0f,.5f)]
        public float timeToCheckCollisions = .1f;
        [Range(1,5)]
        public int numberOfNodesToInstantiateNextObject = 1;
        /// <summary>
        /// Total spline duration; SetPathDuration splits it across connectors in proportion to
        /// their drawn points.
        /// </summary>
        public float shapePathDuration = 10;
        /// <summary>
        /// x is the minimum and y the maximum uniform scale for TapAndEffect instances.
        /// </summary>
        public Vector2 shapeMaxMinScale = new Vector2(1,1);

        public ABCConnector[] connectors;
        public ABCConnector currentConnector;
        public bool settingPositions = false;
        public int currentConnectorIndex = 0;
        public int numberOfPathPoints;
        public bool shapeFinished;

        public bool useLetterColorForFeedbackGradient;
        public Gradient feedbackGradient;

        public bool drawSplineSpoints = true;
        public bool drawTouchPositions = true;

        /// <summary>
        /// Static, so every ABCShape shares one list; it holds the last sampled spline positions
        /// and is drawn by the gizmos.
        /// </summary>
        static List<Vector3> splinePoints = new List<Vector3>();

        float m_collisionTimer = 0;
        Vector3 m_lastInstantiationPoint;
        GameObject m_lastInstance;

        ABCEnvironmentSettings m_currentSettings;
        ParticleSystem m_fingerParticles;
        Rigidbody m_particlesRb;

        bool m_setInstantiationObjectSortingOrderSameAsLineRenderer = false;
        SpriteRenderer[] instantiationObjectSpriteRends;

        public float debugSplineTime;

        /// <summary>
        /// Grows by one slot per curve key each time a connector finishes with width tweening on;
        /// the slots for the first and last keys stay null.
        /// </summary>
        private DG.Tweening.Tweener[] m_lineRendTweeners;

        /// <summary>
        /// Must run before touch input arrives: it sets m_currentSettings and currentConnector,
        /// which the touch handlers use, and needs at least one connector. Calling it again resets
        /// progress and rebuilds the line renderers.
        /// </summary>
        public void Initialize(ABCEnvironmentSettings settings) {
            currentConnectorIndex = 0;
            shapeFinished = false;
            numberOfPathPoints = 0;
            m_lastInstantiationPoint = ELLEDEX.Constants.Vectors.Zero;
            m_lastInstance = null;
            m_fingerParticles = null;
            m_particlesRb = null;
            if (splinePoints != null) {
                splinePoints.Clear();
            }
            m_currentSettings = settings;
            letterReference.color = settings.letterColor;
            Camera.main.backgroundColor = settings.backgroundColor;
            SetLetterColor(settings.letterColor);

            shapeType = settings.environmentShape;
            distanceToInstantiateInstantiationObject = settings.instantiationSeparations;
            // Both the instantiation distance and the node interval come from the same setting.
            numberOfNodesToInstantiateNextObject = settings.instantiationSeparations;
            doubleLineRenderer = settings.useSecondaryLineRenderer;
            useLetterColorForFeedbackGradient = settings.useLetterColorForFeedbackGradient;
            feedbackGradient = settings.feedbacksGradient;
            shapeMaxMinScale = settings.instantiationMinMaxScales;

            m_setInstantiationObjectSortingOrderSameAsLineRenderer = settings.setInstantiationObjectSortingOrderSameAsLineRenderer;

            // The particle clone is stopped and cleared so nothing shows until a touch starts a
            // line; gravity is turned off so MovePosition makes it follow the finger.
            if (settings.fingerParticles) {
                m_fingerParticles = Instantiate(settings.fingerParticles) as ParticleSystem;
                m_fingerParticles.transform.SetParent(transform);
                m_fingerParticles.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
                m_particlesRb = m_fingerParticles.GetComponent<Rigidbody>();
                if (m_particlesRb == null) {
                    m_particlesRb = m_fingerParticles.gameObject.AddComponent<Rigidbody>();
                }
                m_particlesRb.useGravity = false;
            }

            LineRenderer lineRend = null;
            if (settings.character != null) {
                // One interpolator slot per connector, filled in the loop below after each
                // connector's Init.
                settings.character.interpolators = new SplineInterpolator[connectors.Length];
            } else {
                Debug.Log("no character for environment!");
            }

            for (int i = 0; i < connectors.Length; i++) {
                if (shapeType == ShapeType.LineRenderer) {
                    // An existing line renderer is destroyed so that re-initializing does not
                    // stack renderers.
                    if (connectors[i].lineRenderer != null) {
                        Destroy(connectors[i].lineRenderer.gameObject);
                    }
                    lineRend = new GameObject("lineRend_" + i).AddComponent<LineRenderer>();
                    lineRend.transform.SetParent(connectors[i].pathParent);
                    lineRend.textureMode = settings.lineTextureMode;
                    lineRend.numCapVertices = settings.lineRendererEndCapVertices;
                    lineRend.sortingLayerName = JALRITO.Constants.SortingLayer.Foreground.ToString();
                    // Each connector gets a band of four sorting orders: connector 0 draws at 4
                    // and connector 1 at 8; its second line sits just below at 3 and 7.
                    lineRend.sortingOrder = (i * 4) + 4;
                    lineRend.colorGradient = settings.lineRendererGradient;
                    lineRend.widthCurve = settings.widthCurve;
                    lineRend.positionCount = 0; //hack to set the count at 0 at the start

                    // The settings asset itself is changed here, so later connectors and later
                    // calls also see the fallback.
                    if(settings.secondaryMaterial == null) { settings.secondaryMaterial = settings.primaryMaterial; }

                    if (!doubleLineRenderer) {
                        // With a single line, the first connector and any connector that needs a
                        // fresh touch use the secondary material; the others use the primary.
                        if (i == 0 || connectors[i].needsReset) {
                            lineRend.material = settings.secondaryMaterial;
                        }
                        else {
                            lineRend.material = settings.primaryMaterial;
                        }
                    }
                    else {
                        lineRend.material = settings.primaryMaterial;
                    }

                    connectors[i].lineRenderer = lineRend;

                    if (doubleLineRenderer) {
                        //second line render that will be behind of the first one
                        lineRend = connectors[i].secondLineRenderer == null ? Instantiate(connectors[i].lineRenderer) : connectors[i].secondLineRenderer;
                        lineRend.transform.SetParent(connectors[i].pathParent);
                        lineRend.name = "secondLineRend_" + i;

                        if (settings.secondLineEndCapVertices >= 0) {
                            lineRend.numCapVertices = settings.secondLineEndCapVertices;
                        }

                        // With secondLineGoesBack the order is i+3 on sorting layer ID 0 instead
                        // of the connector's foreground band.
                        lineRend.sortingOrder = settings.secondLineGoesBack ? i + 3 : (i * 4) + 3;
                        if (settings.secondLineGoesBack) {
                            lineRend.sortingLayerID = 0;
                        }
                        AnimationCurve lineCurve = connectors[i].lineRenderer.widthCurve;
                        // Each width key is raised by secondLineWidthSum, so a key of 0.3 with a
                        // sum of 0.1 becomes 0.4 and the second line outlines the primary.
                        for (int j = 0; j < lineCurve.keys.Length; j++) {
                            Keyframe key = lineCurve.keys[j];
                            key.value += settings.secondLineWidthSum;
                            lineCurve.MoveKey(j, key);
                        }
                        lineRend.colorGradient = settings.secondaryLineRendererGradient;
                        lineRend.widthCurve = lineCurve;
                        lineRend.material = settings.secondaryMaterial;
                        lineRend.positionCount = 0;

                        connectors[i].secondLineRenderer = lineRend;
                    }
                }

                // The second argument marks only the first connector.
                connectors[i].Init(this, i == 0);
                if (settings.character) {
                    settings.character.interpolators[i] = connectors[i].splineController.Interpolator;
                } else {
                    Debug.Log("no character for environment!");
                }
                connectors[i].feedbackController.gradientColor = feedbackGradient;
                connectors[i].feedbackController.SetFeedbackColors(this);
            }

            // Drawing always starts from connector 0, whose start point is highlighted for the
            // player.
            currentConnectorIndex = 0;
            currentConnector = connectors[0];
            currentConnector.feedbackController.PlayFeedback();
            currentConnector.feedbackController.Activate();
            currentConnector.feedbackController.BumpStartPoint();

            ELLEDEX.TouchManager.AddTouchListener(this);
        }

        void OnDestroy() {
            // Unsubscribing here keeps the touch manager from calling a destroyed shape.
            ELLEDEX.TouchManager.RemoveTouchListener(this);

            // The width tweens loop forever (-1 loops), so they are killed here along with this
            // object.
            if (m_lineRendTweeners != null && m_lineRendTweeners.Length > 0) {
                for (int i = 0; i < m_lineRendTweeners.Length; i++) {
                    if (m_lineRendTweeners[i] != null) {
                        m_lineRendTweeners[i].Kill();
                    }
                }
            }
        }

        /// <summary>
        /// Play-mode debug drawing: red for line renderer positions, yellow and white for the
        /// sampled spline points, blue for spline node transforms.
        /// </summary>
        void OnDrawGizmos() {
            if (Application.isPlaying) {
                if (drawTouchPositions && shapeType == ShapeType.LineRenderer) {
                    Gizmos.color = Color.red;
                    for (int i = 0; i < connectors.Length; i++) {
                        int numPositions = connectors[i].GetLineRendererPositionCount();
                        if (numPositions >= 2) {
                            for (int s = 0; s < numPositions; s++) {
                                Gizmos.DrawWireSphere(connectors[i].lineRenderer.GetPosition(s), 0.05f);
                            }
                        }
                    }

                    Gizmos.color = Color.yellow;
                    for (int i = 0, count = splinePoints.Count; i < count; i++) {
                        Gizmos.DrawWireSphere(splinePoints[i], 0.075f);
                    }
                }

                if (drawSplineSpoints && currentConnector != null && currentConnector.splineController != null) {
                    Gizmos.color = Color.blue;
                    for (int i = 0; i < connectors.Length; i++) {
                        for (int j = 0; j < connectors[i].GetSplineNodesCount(); j++) {
                            Gizmos.DrawWireSphere(connectors[i].GetNodeTransform(j).position, 0.15f);
                        }
                    }
                }

                if (Application.isPlaying && splinePoints != null && splinePoints.Count >= 2) {
                    Gizmos.color = Color.white;
                    if (splinePoints != null) {
                        for (int i = 0, count = splinePoints.Count; i < count; i++) {
                            Gizmos.DrawSphere(splinePoints[i], 0.03f);
                        }
                    }
                }
            }
        }

        public void OnTouchBegan(Vector3 worldPos) {
            if (shapeFinished) {
                return;
            }
            // Touches are compared on the z = 0 plane.
            worldPos.z = 0;
            m_collisionTimer = 0;

            // A line can only start within a fixed 0.5 units of the connector's next point; any
            // other touch goes to the environment's props.
            if (Vector2.Distance(worldPos, currentConnector.GetNextPosition()) < .5f) {
                if (m_fingerParticles) {
                    // Clear after Play removes particles left over from an earlier stroke.
                    m_fingerParticles.Play();
                    m_fingerParticles.Clear();
                }

                settingPositions = true;
                currentConnector.StartLine();

                if (shapeType == ShapeType.TapAndEffect) {
                    InstantiateShape(worldPos);
                } else if (m_currentSettings.instantiateAtStartAndEnd) {
                    InstantiateForLineRenderer(worldPos);
                }

                currentConnector.feedbackController.BumpEndPoint();
                // TapAndEffect spacing is measured from where the touch began.
                m_lastInstantiationPoint = worldPos;

            } else if (m_currentSettings) {
                m_currentSettings.PlayPropsTouchAnimationIfTouched(worldPos);
            }
        }

        public void OnTouchUpdated(Vector3 worldPos) {
            // Moves are ignored until OnTouchBegan, or a connector that does not need reset, has
            // set settingPositions.
            if (shapeFinished || !settingPositions) {
                return;
            }
            worldPos.z = 0;

            if (m_fingerParticles != null && m_particlesRb != null) {
                m_particlesRb.MovePosition(worldPos);
            }

            // Each frame takes exactly one of three branches: completing near the next point, a
            // collider check once the timer is due, or adding a point.
            m_collisionTimer += Time.deltaTime;

            //if we are close to end of this path we start the next connection
            if (Vector2.Distance(worldPos, currentConnector.GetNextPosition()) < distanceFromPointToStartNext) {
                // If the connector refuses the connection, nothing else happens this frame, not
                // even a collider check.
                if (currentConnector.PointConnectedToNextPoint(worldPos)) {
                    StartNextConnection(worldPos);
                    // Cleared after StartNextConnection so the node interval restarts on the new
                    // connector.
                    numberOfPathPoints = 0;
                    return;
                }
            }
            else if (m_collisionTimer >= timeToCheckCollisions) {
                // Leaving the collider discards the whole segment and forces the touch to end.
                if (!currentConnector.IsInsideCollider(worldPos)) {
                    Debug.Log("Not inside collider");
                    ResetSegment();
                }
                m_collisionTimer = 0;
            }
            else {
                bool pointAdded = currentConnector.UpdatePoints(worldPos);
                // When the connector does not accept the point, the counters and spline stay
                // unchanged.
                if (!pointAdded) {
                    return;
                }

                numberOfPathPoints++;
                worldPos.z = 0;
                if (shapeType == ShapeType.TapAndEffect) {
                    // TapAndEffect instances are spread at least
                    // distanceToInstantiateInstantiationObject apart.
                    bool instantiate = Vector2.Distance(m_lastInstantiationPoint, worldPos) >= distanceToInstantiateInstantiationObject;
                    if (instantiate) {
                        InstantiateShape(worldPos);                        
                    }
                }

                if (numberOfPathPoints % addNodeEveryXPoints == 0) {
                    // addedSplineNode is cleared on every count that is not a multiple; while it
                    // is set, a multiple adds nothing.
                    if (!currentConnector.addedSplineNode) {
                        currentConnector.AddSplineNode(worldPos);
                        // Decorations follow the node count: with a value of 2 they appear on the
                        // 2nd, 4th and 6th node.
                        if (shapeType == ShapeType.LineRenderer && currentConnector.GetSplineNodesCount() % numberOfNodesToInstantiateNextObject == 0) {
                            InstantiateForLineRenderer(worldPos);
                        }
                        UpdateSplineLine(worldPos);
                        //If we are going backwards we reset this path part.
                        if (!IsGoingForward()) {
                            ResetSegment();
                            return;
                        }
                    }
                } else {
                    currentConnector.addedSplineNode = false;
                }
            }
        }

        /// <summary>
        /// Lifting the finger before a connector is complete discards that segment; the touch has
        /// already ended, so it is not forced to end again.
        /// </summary>
        public void OnTouchEnded(Vector3 worldPos, float velocityXScreen, float velocityYScreen) {
            if (shapeFinished || !settingPositions) {
                return;
            }

            ResetSegment(false);
        }

        public void SetLetterColor(Color color) {
            ConsoleProDebug.LogToFilter("letter still has no color", "NotImplemented");
        }

        /// <summary>
        /// Called when the finger reaches the active connector's end. It closes that connector,
        /// then either hands drawing to the next connector or, after the last one, finishes the
        /// shape.
        /// </summary>
        public void StartNextConnection(Vector3 worldPos) {
            worldPos.z = 0;
            currentConnector.feedbackController.Desactivate();
            currentConnector.feedbackController.StopFeedback();
            // Copied because the lambdas below run later, after currentConnectorIndex has moved
            // on.
            int currentConnectorIndexForCurve = currentConnectorIndex;

            if (shapeType == ShapeType.LineRenderer && m_currentSettings.tweenLineCurve) {
                AnimationCurve curve = connectors[currentConnectorIndexForCurve].lineRenderer.widthCurve;
                int loopMulti = 1;

                // This extends the array and keeps earlier tweens, so OnDestroy kills the tweens
                // of every finished connector.
                int tweenOffset = m_lineRendTweeners == null ? 0 : m_lineRendTweeners.Length;
                System.Array.Resize(ref m_lineRendTweeners, tweenOffset + curve.keys.Length);
                // The first and last keys are skipped, so line ends keep their width. Inner keys
                // alternate +0.25 and -0.25 over 2 seconds with yoyo looping, so neighbouring
                // parts of the line pulse in opposite phase.
                for (int i = 1; i < curve.keys.Length - 1; i++) {
                    // Copied so each lambda keeps its own key index.
                    int index = i;
                    ConsoleProDebug.LogToFilter("Check errors in this tween", "Debug");
                    m_lineRendTweeners[tweenOffset + i] = DOVirtual.Float(curve.keys[i].value, curve.keys[i].value + (.25f * loopMulti), 2, delegate (float value)
                    {
                        //Animates the lines curves the line endings alternating phase
                        Keyframe key = curve.keys[index];
                        key.value = value;
                        curve.MoveKey(index, key);
                        // The edited curve is assigned back because the renderer only takes the
                        // curve on assignment.
                        connectors[currentConnectorIndexForCurve].lineRenderer.widthCurve = curve;
                    }).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
                    loopMulti *= -1;
                }
            }

            // The index advances before currentConnector is replaced, so the end point and the
            // instance below still belong to the finished connector.
            currentConnectorIndex++;

            Vector3 nextInstantiatePoint = currentConnector.connectingPointsInOrder[currentConnector.connectingPointsInOrder.Length - 1].position;
            nextInstantiatePoint.z = 0;
            if (shapeType == ShapeType.TapAndEffect) {
                InstantiateShape(nextInstantiatePoint);
            } else if (m_currentSettings.instantiateAtStartAndEnd) {
                InstantiateForLineRenderer(nextInstantiatePoint);
            }

            if (currentConnectorIndex < connectors.Length) {
                currentConnector = connectors[currentConnectorIndex];
                currentConnector.feedbackController.PlayFeedback();
                currentConnector.feedbackController.Activate();

                // A connector needing reset stops drawing and ends the touch, so the player must
                // lift and start again at its highlighted start point. Otherwise the line
                // continues in the same stroke.
                if (currentConnector.needsReset) {
                    settingPositions = false;
                    currentConnector.feedbackController.BumpStartPoint();
                    ResetSegment();

                    Singleton<ELLEDEX.TouchManager>.Instance.ForceEndLongTouch();
                    if (m_fingerParticles) {
                        m_fingerParticles.Stop(true, ParticleSystemStopBehavior.StopEmitting);
                    }

                } else {
                    currentConnector.feedbackController.BumpEndPoint();
                    currentConnector.StartLine();
                }

                currentConnector.collider.gameObject.SetActive(true);
            } else {
                if (m_fingerParticles) {
                    m_fingerParticles.Stop(true, ParticleSystemStopBehavior.StopEmitting);
                }
                // shapeFinished makes all three touch handlers return at once from now on.
                shapeFinished = true;
                PlayEndingAnimation();
            }
        }

        void PlayEndingAnimation() {
            SetPathDuration();
            Debug.Log("playing ending animation");
            m_currentSettings.AnimateEnding();
        }

        void InstantiateForLineRenderer(Vector3 worldPos) {
            if (m_currentSettings.HasObjectToInstantiate()) {
                // Rotating along the curve reads the second-to-last node, so fewer than two nodes
                // means nothing is spawned.
                if (m_currentSettings.rotateAlongCurve && currentConnector.GetSplineNodesCount() < 2) {
                    return;
                }

                GameObject instance = Instantiate(m_currentSettings.GetObjectToInstantiate());
                instance.transform.position = worldPos;
                if (m_currentSettings.rotateAlongCurve) {
                    instance.transform.rotation = currentConnector.splineController.Interpolator.Nodes[currentConnector.GetSplineNodesCount() - 2].Rot;
                    Vector3 euler = instance.transform.eulerAngles;
                    // When the node's pitch comes out at 90 or 270 degrees, the code replaces the
                    // rotation with a fixed set of angles.
                    if (Mathf.Approximately(euler.x, 90) || Mathf.Approximately(euler.x, 270)) {
                        euler.x = -270;
                        euler.y = -90;
                        euler.z = 180;
                        instance.transform.eulerAngles = euler;
                    }
                }

                // Sprites are put on the line's sorting layer one order above it, so they draw
                // over the line.
                if (m_setInstantiationObjectSortingOrderSameAsLineRenderer) {
                    instantiationObjectSpriteRends = instance.GetComponentsInChildren<SpriteRenderer>();
                    for (int i = 0; i < instantiationObjectSpriteRends.Length; i++) {
                        instantiationObjectSpriteRends[i].sortingLayerID = currentConnector.lineRenderer.sortingLayerID;
                        instantiationObjectSpriteRends[i].sortingOrder = currentConnector.lineRenderer.sortingOrder + 1;
                    }
                    instantiationObjectSpriteRends = null;
                }

                // Parenting under instantiationParent is what lets ResetSegment remove these
                // instances with the segment.
                instance.transform.SetParent(currentConnector.instantiationParent);
            }
        }

        void InstantiateShape(Vector3 worldPos) {
            m_lastInstance = Instantiate(m_currentSettings.GetObjectToInstantiate());
            m_lastInstance.transform.position = worldPos;
            m_lastInstance.transform.eulerAngles = new Vector3(0, 0, ELLEDEX.DataManager.GetRandomRange(0, 360));
            // The scale range is turned into whole percents: with x = 0.5 and y = 1.5 the random
            // draw is between 50 and 150, then divided by 100.
            m_lastInstance.transform.localScale = ELLEDEX.Constants.Vectors.One * (ELLEDEX.DataManager.GetRandomRange((int)(shapeMaxMinScale.x * 100), (int)(shapeMaxMinScale.y * 100)) / 100f);
            m_lastInstance.transform.SetParent(currentConnector.instantiationParent);
            m_lastInstantiationPoint = worldPos;
        }

        /// <summary>
        /// Compares the newest node's distance to the previous node with its distance to the node
        /// before that. Nodes at x = 0, 1, 2 give 1 ≤ 2, so forward; 0, 1, 0.2 give 0.8 &gt; 0.2,
        /// so backward. With fewer than three nodes it returns true.
        /// </summary>
        bool IsGoingForward() {
            int count = currentConnector.GetSplineNodesCount();
            if (count >= 3) {
                Vector2 forwardPosition = currentConnector.GetNodeTransform(count - 1).position;
                Vector2 secondToLastPosition = currentConnector.GetNodeTransform(count - 2).position;
                Vector2 thirdToLastPosition = currentConnector.GetNodeTransform(count - 3).position;
                float distanceBetweenCurrentAndLastPosition = Vector2.Distance(forwardPosition, secondToLastPosition);
                float distanceBetweenCurrentAndThirdToLastPosition = Vector2.Distance(forwardPosition, thirdToLastPosition);

                bool result = distanceBetweenCurrentAndLastPosition <= distanceBetweenCurrentAndThirdToLastPosition;
                if (!result) {
                    Debug.Log("Going Forward = false");
                }

                return result;
            }
            return true;
        }

        /// <summary>
        /// Clears the active connector's drawn data and instances and waits for a new stroke; it
        /// does not move to another connector. forceEndTouch is false when called from
        /// OnTouchEnded.
        /// </summary>
        void ResetSegment(bool forceEndTouch = true) {            
            currentConnector.ResetSegment();

            // Every spawned instance of this segment is destroyed, not only the latest one.
            for (int i = currentConnector.instantiationParent.childCount - 1; i >= 0; i--) {
                ConsoleProDebug.LogToFilter("Add to pooler?", "NotImplemented");
                Destroy(currentConnector.instantiationParent.GetChild(i).gameObject);
            }

            currentConnector.feedbackController.BumpStartPoint();
            numberOfPathPoints = 0;
            m_collisionTimer = 0;
            settingPositions = false;
            if (splinePoints != null) {
                splinePoints.Clear();
            }
            if (m_fingerParticles) {
                m_fingerParticles.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            }

            if (forceEndTouch) {
                Singleton<ELLEDEX.TouchManager>.Instance.ForceEndLongTouch();
            }
        }

        /// <summary>
        /// Splits shapePathDuration by each connector's share of all line renderer points: with 30
        /// and 10 points and 10 seconds, the durations are 7.5 and 2.5.
        /// </summary>
        void SetPathDuration() {
            float countMultiplier = .005f;
            float numLinePoints = 0;
            for (int i = 0; i < connectors.Length; i++) {
                numLinePoints += connectors[i].GetLineRendererPositionCount();
            }
            countMultiplier *= numLinePoints;
            for (int i = 0; i < connectors.Length; i++) {
                float ratio = connectors[i].GetLineRendererPositionCount() / numLinePoints;
                float assignedDuration = ratio * shapePathDuration;
                connectors[i].splineController.Duration = assignedDuration;
            }
        }

        /// <summary>
        /// Rebuilds the active connector's interpolation from its current nodes and copies a fresh
        /// sampling into its line renderers; nothing is drawn until there are two nodes.
        /// </summary>
        void UpdateSplineLine(Vector3 worldPos) {
            int nodeCount = currentConnector.GetSplineNodesCount();
            if (splinePoints == null) {
                splinePoints = new List<Vector3>();
            }

            splinePoints.Clear();
            currentConnector.splineController.Interpolator.InitInterpolation(true);
            if (nodeCount >= 2) {
                // An equal share per connector while drawing; SetPathDuration replaces it with a
                // proportional share at the end.
                currentConnector.splineController.Duration = shapePathDuration / connectors.Length;

                if (shapeType == ShapeType.LineRenderer) {
                    float numIter = numberOfPointsBetweenSplineNodes + 2;  //+2 to account for first and last point. Tiene que haber por lo menos estos dos puntos
                    int totalCount = nodeCount + ((nodeCount - 1) * numberOfPointsBetweenSplineNodes);

                    int splineNodesCount = currentConnector.splineController.Interpolator.Nodes.Count;
                    // Sampling uses twice the interpolator's node count, so 5 nodes ask for 10
                    // positions. The count actually returned sizes the renderers.
                    splinePoints = currentConnector.splineController.Interpolator.GetPositions(2 * splineNodesCount);
                    int totalEstimatedCount = splinePoints.Count;

                    currentConnector.numberOfPoints = totalEstimatedCount;
                    ConsoleProDebug.LogToFilter("set num of points same as splinepoints: " + totalEstimatedCount, "Debug");
                    currentConnector.lineRenderer.positionCount = totalEstimatedCount;
                    // The second line gets identical positions and stays exactly under the first.
                    if (currentConnector.secondLineRenderer != null) {
                        currentConnector.secondLineRenderer.positionCount = totalEstimatedCount;
                    }

                    for (int i = 0; i < totalEstimatedCount; i++) {
                        currentConnector.lineRenderer.SetPosition(i, splinePoints[i]);
                        if (currentConnector.secondLineRenderer != null) {
                            currentConnector.secondLineRenderer.SetPosition(i, splinePoints[i]);
                        }
                    }


                } else if (shapeType == ShapeType.TapAndEffect) {
                }
            }
        }
    }
}
