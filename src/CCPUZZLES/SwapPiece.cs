/*
 * A piece for swap mode, driven through ITouchDraggable. On release, it looks for the nearest
 * other unplaced SwapPiece overlapping its centre and exchanges settled slots with it, tweening
 * both; with no such piece it tweens back to its own slot. m_lastLocalPosition holds the settled
 * slot and m_currentLocalPosition the slot being moved to. A piece whose target lies within the
 * snap distance of its solved position is counted, grown to full scale and locked.
 */
using static ELLEDEX.Constants;
using UnityEngine;
using ELLEDEX.Interfaces;
using DG.Tweening;

using CCPUZZLES.Managers;

namespace CCPUZZLES
{
    public class SwapPiece : PuzzlePieceBehaviourBase, ITouchDraggable
    {
        /// <summary>
        /// The settled slot; another piece swapping with this one moves here.
        /// </summary>
        private Vector3 m_lastLocalPosition;
        private Vector3 m_dragPos;
        
        private Collider2D m_col2D;


        /// <summary>
        /// The slot this piece is moving to; it is copied into m_lastLocalPosition once a swap
        /// commits.
        /// </summary>
        [SerializeField] private Vector3 m_currentLocalPosition;


        /// <summary>
        /// A static buffer filled and cleared within OnDragEnded.
        /// </summary>
        private static Collider2D[] colliders2D;
        
        
        private void Start()
        {
            m_col2D = GetComponent<Collider2D>();

            m_dragPos = transform.position;
            m_dragPos.z = -2f;
            transform.position = m_dragPos;
            
            m_lastLocalPosition = transform.localPosition;
            m_currentLocalPosition = m_lastLocalPosition;
            // Slightly under full size; FeedbackOnGoodPosition grows placed pieces to 1.
            transform.localScale = Vectors.One * 0.95f;
            
            allowTouch = true;


        }

        
        public void OnDragBegan()
        {
            // Placed pieces ignore drags.
            if (inGoodPosition)
                return;
            
            m_dragPos = transform.position;
            // Lowers z by 0.05 while the piece is held.
            m_dragPos.z -= 0.05f;
            transform.position = m_dragPos; 
        }

        public void OnDragEnded(float velocityXScreen, float velocityYScreen)
        {
            if (inGoodPosition)
                return;

            // The result includes this piece's own collider, so two or more hits means at least
            // one other candidate.
            colliders2D = Physics2D.OverlapPointAll(transform.position);

            if (colliders2D != null && colliders2D.Length >= 2)
            {
                // Candidates at 1000 units or more are ignored. For example, with others at 0.3
                // and 0.7, the one at 0.3 wins. Hits that are already placed or have no SwapPiece
                // are skipped, and if none qualify, piece stays null and SwapPieces sends this
                // piece back.
                float minDist = 1000.0f;
                SwapPiece piece = null;

                for (int i = 0; i < colliders2D.Length; i++)
                {
                    if (colliders2D[i].gameObject != gameObject)
                    {
                        if (Vector2.Distance(transform.position, colliders2D[i].transform.position) < minDist)
                        {
                            SwapPiece col = colliders2D[i].GetComponent<SwapPiece>();

                            if (col != null && !col.inGoodPosition)
                            {
                                piece = col;
                                minDist = Vector2.Distance(transform.position, colliders2D[i].transform.position);
                            }
                        }
                    }
                }

                SwapPieces(piece);
            }
            else
            {
                ReplaceToLastPosition();
            }
            colliders2D = null;
        }

        public void OnDragUpdated()
        {
            // Keeps m_dragPos in step with the position the drag system has set.
            m_dragPos = transform.position;
        }


        public Transform Transform()
        {
            return transform;
        }

        public bool UseRigidbody2D()
        {
            // False because the drag moves the transform directly.
            return false;
        }

        public bool AllowDrag()
        {
            // False during move tweens and permanently after placement.
            return allowTouch;
        }

        


        private void ReplaceToLastPosition()
        {
            // Dragging stays blocked until the tween's completion callback runs.
            allowTouch = false;
            transform.DOLocalMove(GetLastLocalPosition(), .25f).SetEase(Ease.InOutSine).OnComplete(OnMoveTweenCompleted);
        }

        private void SwapPieces(SwapPiece otherPiece)
        {
            if (otherPiece != null)
            {
                // Both reads use m_lastLocalPosition before either is updated, so each piece
                // receives the other's original slot. With A at (0,0) and B at (1,0), B goes to
                // (0,0) and A to (1,0); the settled slots are then committed.
                otherPiece.Place(GetLastLocalPosition());
                Place(otherPiece.GetLastLocalPosition());

                SetLastPositionEqualToCurrent();
                otherPiece.SetLastPositionEqualToCurrent();
            }
            else
            {
                ReplaceToLastPosition();
            }
        }

        

        private Vector3 GetLastLocalPosition()
        {
            return m_lastLocalPosition;
        }

        private void Place(Vector3 position)
        {
            m_currentLocalPosition = position;
            allowTouch = false;
            // Touch is re-enabled in OnMoveTweenCompleted, not here.
            transform.DOLocalMove(position, .25f).SetDelay(.01f).SetEase(Ease.InOutSine).OnComplete(OnMoveTweenCompleted);

            // Tests the target slot, so the piece is counted when the tween starts, while
            // particles play when it finishes.
            if(InGoodPosition())
            {
                Singleton<PuzzleGameController>.Instance.PiecesPlacedCounterPlusOne();
                FeedbackOnGoodPosition();
            }    
        }

        private void SetLastPositionEqualToCurrent()
        {
            m_lastLocalPosition = m_currentLocalPosition;
        }
        
        private void OnMoveTweenCompleted()
        {
            // Only unplaced pieces become draggable again.
            if(!inGoodPosition)
                allowTouch = true;
            else
            {
                Singleton<PuzzleGameController>.Instance.PlayStartParticles(transform.position);
            }
        }

        private bool InGoodPosition ()
        {
            // Compares local x and y only, against the threshold inherited from the base.
            bool isInGoodPosition = Vector2.Distance(m_currentLocalPosition, piece.startLocalPosition) < distanceToConsiderInPosition;

            return isInGoodPosition;
        }

        private void FeedbackOnGoodPosition()
        {
            inGoodPosition = true;
            // Grows from 0.95 to full size and locks the piece.
            transform.DOScale(1f, 0.25f).SetEase(Ease.InOutSine);

            allowTouch = false;
        }
    }
}
