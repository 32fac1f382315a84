/*
 * A draggable jigsaw piece. While a drag is active, Update moves it each frame to the position set
 * through SetTouchPosition. About every 0.15 s it also checks whether the piece's centre is over a
 * collider on the TransparentFX layer, shrinking the piece to its start scale there and growing it
 * to full size elsewhere. When the drag ends, the piece either tweens into its solved local
 * position and notifies PuzzleGameController, or jumps back to its deck position at small scale.
 */
using ELLEDEX.Interfaces;
using UnityEngine;
using DG.Tweening;
using SVGImporter;
using static ELLEDEX.Constants;
using CCPUZZLES.Managers;

namespace CCPUZZLES
{
    public class JigsawPiece : PuzzlePieceBehaviourBase
    {
        /// <summary>
        /// Outline renderers faded out once the piece is placed; null entries are skipped.
        /// </summary>
        [SerializeField] private SVGRenderer[] m_outliners;
        private Vector3 m_dragPos;
        private bool m_isDragging;

        /// <summary>
        /// Seconds since the last overlap check; it is reset after each check, so the physics query
        /// runs a few times per second rather than every frame.
        /// </summary>
        private float m_tickTimer;
        private Collider2D m_containerCollider;
        private int m_layerID;
        private int m_layerMask;
        private float m_zPos;
        
		private void Start()
		{
            m_layerID = LayerMask.NameToLayer("TransparentFX");
            // Mask with only the TransparentFX bit set, so the overlap check ignores colliders on
            // every other layer.
            m_layerMask = 1 << m_layerID;
            

            m_dragPos = transform.position;
            m_dragPos.z = -2.6f;
            transform.position = m_dragPos;
            

            m_zPos = transform.position.z;
            

            allowTouch = true;
            // The piece starts out counted as small, so the first check that finds no container
            // grows it to full size.
            m_isSmall = true;
        }
        
        private void Update()
        {
            if (m_isDragging)
            {
                m_tickTimer += Time.deltaTime;
                
                // Applied every frame while dragging. The z of m_dragPos stays at the -12 set by
                // OnDragBegan, because SetTouchPosition changes only x and y.
                transform.position = m_dragPos;
                

                if (m_tickTimer > .15f)
                {
                    m_containerCollider = Physics2D.OverlapPoint(transform.position, m_layerMask);
                    
                    

                    // The m_isSmall flag makes each scale tween start once per change of state
                    // instead of on every check.
                    if (m_isSmall && m_containerCollider == null)
                    {
                        transform.DOScale(1, .2f).SetEase(Ease.InOutSine);
                        m_isSmall = false;
                    }
                    else if (!m_isSmall && m_containerCollider != null)
                    {
                        transform.DOScale(piece.startScale, .2f).SetEase(Ease.InOutSine);
                        m_isSmall = true;
                    }

                    m_tickTimer = 0.0f;
                    m_containerCollider = null;
                }
            }
        }



        public void SetTouchPosition(Vector3 position)
        {
            m_dragPos.x = position.x;
            m_dragPos.y = position.y;
        }

        private bool IsInGoodPosition()
        {
            // Compares local positions in x and y only. For example, with the default threshold of
            // 1.0, an offset of 0.6 on both axes is about 0.85 away and counts as in position.
            return Vector2.Distance(transform.localPosition, piece.startLocalPosition) < distanceToConsiderInPosition;
        }

        private void PlaceToGoodPosition()
        {
           
            Vector3 pos = piece.startLocalPosition;
            // Settles the placed piece at local z 10.
            pos.z = 10f;
            transform.DOLocalMove(pos, .5f ).SetEase(Ease.InOutSine);
            
            
            // Placed pieces take no further touches.
            allowTouch = false;
            
            


            Singleton<PuzzleGameController>.Instance.PiecesPlacedCounterPlusOne();
            
            Singleton<PuzzleGameController>.Instance.PlacePieceToDeckIfAvailable(deckPosition);
            Singleton<PuzzleGameController>.Instance.PlayStartParticles(transform.position);

            if (m_outliners != null)
            {
                for (int i = 0; i < m_outliners.Length; i++)
                {
                    if (m_outliners[i] != null)
                        m_outliners[i].DOFade(0, .33f).SetEase(Ease.InOutSine);
                }
            }
        }

        private void ReplaceToDeck()
        {
            // Resets the scale at once, without a tween, and marks the piece small so the next
            // drag's scale logic starts from that state.
            SetSmall();
            transform.position = deckPosition;
        }

        public void OnDragBegan()
        {
            m_isDragging = true;

            m_dragPos = transform.position;
            // Raises the dragged piece to z -12 for the whole drag.
            m_dragPos.z = -12.0f;

            transform.position = m_dragPos; 
        }
        
        public void OnDragEnded()
        {
            m_isDragging = false;

            // The position is tested after dragging has stopped, so the piece is judged where it
            // was released.
            if (IsInGoodPosition())
                PlaceToGoodPosition();
            else
                ReplaceToDeck();
        }
    }
}
