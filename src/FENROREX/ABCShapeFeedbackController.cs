/*
 * Shows a trail of follower sprites running from a start circle to an end circle, along a Bezier
 * curve or a straight line, and pulses either circle. Awake gathers the followers under
 * followersParent, adds Bezier follower components if needed and makes every follower sprite
 * invisible. Update watches playingFeedback. A change to true spaces the followers evenly along
 * the path, and while it stays true UpdateFeedback moves them each frame and tints them from
 * gradientColor by their progress. Callers drive playback through PlayFeedback, StopFeedback and
 * Desactivate. Each Bump method first stops the other circle's pulse.
 */
using BezierCurves;
using DG.Tweening;
using UnityEngine;

namespace FENROREX
{
    public class ABCShapeFeedbackController : MonoBehaviour
    {
        [Header("References")]
        public Transform feedbackParent;
        /// <summary>
        /// Each direct child is one follower. Index i in transforms, renderers and followers must
        /// refer to the same child.
        /// </summary>
        public Transform followersParent;
        public SpriteRenderer startCircle;
        public SpriteRenderer endCircle;
        /// <summary>
        /// Picks the Bezier path over the straight line between the circles.
        /// </summary>
        public bool useBezier;
        public BezierCurve3D bezierCurve;
        /// <summary>
        /// Sampled at progress 0 to 1 to tint the followers; its first key's color also tints both
        /// circles.
        /// </summary>
        public Gradient gradientColor;
        
        [Header("Read only")]
        public bool playingFeedback;
        
        [Header("Params")]
        public float tickSpeed = 1;

        public Vector3 worldUpVector = Vector3.up;
        public bool active = true;

        private FollowBezierCurveBasic[] followers;
        private Transform[] transforms;
        private SpriteRenderer[] renderers;
        private bool m_lastActive = true;
        private bool m_lastPlayingFeedback;
        private float m_tPos;
        private float m_distance;
        private Vector3 m_pos = new Vector3();
        /// <summary>
        /// Recorded in Awake so the StopBump methods can undo the looping scale tween.
        /// </summary>
        private float m_startCircleStartingScale;
        private float m_endCircleStartingScale;
        /// <summary>
        /// Alpha is 1 while a circle is bumped and 0.66 while it rests.
        /// </summary>
        private Color m_circlesColor;
        /// <summary>
        /// Keeps Update idle until Awake has finished.
        /// </summary>
        private bool m_init;

        private void Awake()
        {
            // GetComponentsInChildren also finds renderers on followersParent itself and on deeper
            // descendants, while transforms holds only direct children, so the two counts can
            // differ.
            renderers = followersParent.GetComponentsInChildren<SpriteRenderer>();
            transforms = new Transform[followersParent.childCount];

            for (int i = 0; i < transforms.Length; i++)
            {
                transforms[i] = followersParent.GetChild(i);
            }

            if (useBezier)
            {
                if (bezierCurve != null)
                {
                    // Existing components are reused when their count matches the children.
                    // Otherwise the array is rebuilt per child, adding a component bound to
                    // bezierCurve where one is missing.
                    followers = followersParent.GetComponentsInChildren<FollowBezierCurveBasic>();

                    if (followers.Length != transforms.Length)
                    {
                        followers = new FollowBezierCurveBasic[transforms.Length];
                    
                        for (int i = 0; i < transforms.Length; i++)
                        {
                            followers[i] = transforms[i].GetComponent<FollowBezierCurveBasic>();

                            if (followers[i] == null)
                            {
                                followers[i] = transforms[i].gameObject.AddComponent<FollowBezierCurveBasic>();
                                followers[i].bezier = bezierCurve;
                            }
                        }
                    }
                }
            }

            // Circles draw on the foreground layer. Followers stay invisible on the
            // near-background layer until UpdateFeedback tints them.
            startCircle.sortingLayerName = JALRITO.Constants.SortingLayer.Foreground.ToString();
            endCircle.sortingLayerName = JALRITO.Constants.SortingLayer.Foreground.ToString();

            for (int i = 0; i < renderers.Length; i++)
            {
                renderers[i].sortingLayerName = JALRITO.Constants.SortingLayer.NearBackground.ToString();
                renderers[i].color = ELLEDEX.Constants.Colors.Invisible;
            }
            
            if (transforms.Length != renderers.Length)
            {
                Debug.LogError("make sure all followers have a sprite renderer");
            }
            
            // Setting the stored values to the opposite of the current ones makes the first Update
            // see a change and call StartFeedback or EndFeedback.
            m_lastActive = !active;
            m_lastPlayingFeedback = !playingFeedback;
            // Only the x scale is stored, and the StopBump methods restore it on all three axes.
            m_startCircleStartingScale = startCircle.transform.localScale.x;
            m_endCircleStartingScale = endCircle.transform.localScale.x;

            m_init = true;
        }

        private void Update()
        {
            if (!m_init)
            {
                return;
            }

            if (m_lastPlayingFeedback != playingFeedback)
            {
                if (playingFeedback)
                {
                    StartFeedback();
                }
                else
                {
                    EndFeedback(); 
                }
                m_lastPlayingFeedback = playingFeedback;
            }
            else if (playingFeedback)
            {
                UpdateFeedback();
            }
        }

        public void PositionStartAndEndCircles(ABCConnector connector)
        {
            if (connector.connectingPointsInOrder.Length >= 2)
            {
                startCircle.transform.position = connector.connectingPointsInOrder[0].position;
                endCircle.transform.position = connector.connectingPointsInOrder[connector.connectingPointsInOrder.Length - 1].position;
            }
        }
        
        /// <summary>
        /// Does nothing without a shape that has a letterReference. When the flag is set, every
        /// color key takes the letter's color while keeping its time and the gradient's alpha keys.
        /// </summary>
        public void SetFeedbackColors(ABCShape shape)
        {
            if (shape && shape.letterReference)
            {
                if (shape.useLetterColorForFeedbackGradient)
                {
                    GradientColorKey[] colorKeys = new GradientColorKey[gradientColor.colorKeys.Length];
                
                    for (int i = 0; i < colorKeys.Length; i++)
                    {
                        colorKeys[i] = gradientColor.colorKeys[i];
                        colorKeys[i].color = shape.letterReference.color;
                    }
                
                    gradientColor.SetKeys(colorKeys, gradientColor.alphaKeys);
                }

                m_circlesColor = gradientColor.colorKeys[0].color;
                m_circlesColor.a = 1;
                startCircle.color = m_circlesColor;
                endCircle.color = m_circlesColor;
            }
        }

        /// <summary>
        /// Loops the scale between its current x scale and 1.15 times that every 0.5 s (for
        /// example, 1 to 1.15), raises the circle to the Effects layer and enables its first child.
        /// </summary>
        public void BumpStartPoint()
        {
            StopEndPointBump();

            m_circlesColor.a = 1;
            startCircle.color = m_circlesColor;

            if (startCircle.transform.childCount >= 1)
            {
                startCircle.transform.GetChild(0).gameObject.SetActive(true);
            }
            
            startCircle.transform.DOScale(startCircle.transform.localScale.x * 1.15f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
            startCircle.sortingLayerName = JALRITO.Constants.SortingLayer.Effects.ToString();
            startCircle.sortingOrder = -1;
        }
        
        public void StopStartPointBump()
        {
            // DOKill stops the looping scale tween before the recorded scale is put back.
            startCircle.transform.DOKill();

            if (m_startCircleStartingScale > 0)
            {
                startCircle.transform.localScale = m_startCircleStartingScale * ELLEDEX.Constants.Vectors.One;   
            }

            startCircle.sortingLayerName = JALRITO.Constants.SortingLayer.NearBackground.ToString();
            startCircle.sortingOrder = 50;

            if (startCircle.transform.childCount >= 1)
            {
                startCircle.transform.GetChild(0).gameObject.SetActive(false);
            }
            
            m_circlesColor.a = .66f;
            startCircle.color = m_circlesColor;
        }

        public void BumpEndPoint()
        {
            StopStartPointBump();
            
            m_circlesColor.a = 1;
            endCircle.color = m_circlesColor;
            
            endCircle.transform.DOScale(endCircle.transform.localScale.x * 1.15f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
            
            endCircle.sortingLayerName = JALRITO.Constants.SortingLayer.Effects.ToString();
            endCircle.sortingOrder = -1;
            
        }
        
        public void StopEndPointBump()
        {
            endCircle.transform.DOKill();

            if (m_endCircleStartingScale > 0)
            {
                endCircle.transform.localScale = m_endCircleStartingScale * ELLEDEX.Constants.Vectors.One;
            }

            endCircle.sortingLayerName = JALRITO.Constants.SortingLayer.NearBackground.ToString();
            endCircle.sortingOrder = 50;
            
            m_circlesColor.a = .66f;
            endCircle.color = m_circlesColor;
        }
        
        public void PlayFeedback()
        {
            playingFeedback = true;
        }
        
        /// <summary>
        /// Clearing the flag makes the next Update call EndFeedback, which is empty, so the
        /// followers keep their last positions and colors.
        /// </summary>
        public void StopFeedback()
        {
            playingFeedback = false;
            StopEndPointBump();
            StopStartPointBump();
        }
        
        public void Activate()
        {
            active = true;
            feedbackParent.gameObject.SetActive(true);
        }

        /// <summary>
        /// Also clears playingFeedback, so reactivating alone does not restart the trail.
        /// </summary>
        public void Desactivate()
        {
            active = false;
            playingFeedback = false;
            feedbackParent.gameObject.SetActive(false);
        }
        
        private void StartFeedback()
        {
            if (useBezier)
            {
                for (int i = 0; i < followers.Length; i++)
                {
                    // Spreads the followers evenly. With four of them, the positions are about 0,
                    // 0.25, 0.5 and 0.75.
                    float tPos = (i + 0.0001f) / followers.Length;
                    tPos = Mathf.Clamp(tPos, 0, 1);
                    followers[i].position = tPos;
                }
            }
            else
            {
                if (startCircle == null || endCircle == null)
                {
                    Debug.LogError("please assign start and end point for feedback path", gameObject);
                    return;
                }
                
                Vector3 pos = ELLEDEX.Constants.Vectors.Zero;
                Vector3 vecDistance = new Vector3(endCircle.transform.position.x - startCircle.transform.position.x, endCircle.transform.position.y - startCircle.transform.position.y, endCircle.transform.position.z - startCircle.transform.position.z);

                for (int i = 0; i < transforms.Length; i++)
                {
                    float tPos = (i + 0.0001f) / transforms.Length;
                    tPos = Mathf.Clamp(tPos, 0, 1);
                    
                    pos = startCircle.transform.position;
                    pos.x = pos.x + vecDistance.x * tPos;
                    pos.y = pos.y + vecDistance.y * tPos;
                    pos.z = pos.z + vecDistance.z * tPos;

                    transforms[i].position = pos;
                    // Each follower faces the end circle, using worldUpVector as its up direction.
                    transforms[i].LookAt(endCircle.transform, worldUpVector.normalized);
                }
            }
        }

        private void EndFeedback()
        {
        }
        
        private void UpdateFeedback()
        {
            
            if (useBezier)
            {
                for (int i = 0; i < followers.Length; i++)
                {
                    m_tPos = followers[i].position;
                    // Example: with tickSpeed 1 at 60 frames per second, each frame adds about
                    // 0.00167, so one lap takes 10 seconds. The value wraps to 0 at 1.
                    m_tPos += Time.deltaTime * tickSpeed / 10;
                    
                    if (m_tPos >= 1)
                    {
                        m_tPos = 0;
                    }
                    
                    followers[i].position = m_tPos;
                    renderers[i].color = gradientColor.Evaluate(m_tPos);
                }
            }
            else
            {
                if (startCircle == null || endCircle == null)
                {
                    Debug.LogError("please assign start and end point for feedback path", gameObject);
                    return;
                }

                for (int i = 0; i < transforms.Length; i++)
                {
                    m_pos = transforms[i].position;
                    
                    m_pos = Vector3.MoveTowards(m_pos, endCircle.transform.position, tickSpeed * Time.deltaTime);

                    m_distance = Vector2.Distance(m_pos, endCircle.transform.position);

                    // Within 0.1 units of the end circle in XY, the follower jumps back to the
                    // start circle.
                    if (m_distance < .1f)
                    {
                        m_pos = startCircle.transform.position;
                    }

                    // Progress for the gradient comes from NormalizeRange applied to the
                    // follower's x+y sum against the start and end circles' x+y sums.
                    m_tPos = ELLEDEX.Functions.Math.NormalizeRange(
                        m_pos.x + m_pos.y, 
                        startCircle.transform.position.x + startCircle.transform.position.y,
                        endCircle.transform.position.x + endCircle.transform.position.y, false);

                    transforms[i].position = m_pos;
                    
                    renderers[i].color = gradientColor.Evaluate(m_tPos);
                }
            }
        }
    }
}
