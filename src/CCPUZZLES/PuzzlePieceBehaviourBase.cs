/*
 * Holds shared piece state. Each behaviour keeps its PuzzlePieceData (solved local position and
 * start scale), a deck position, a touch gate, a snap distance and a small-scale flag. SetSmall
 * restores the start scale.
 */
using static ELLEDEX.Constants;
using UnityEngine;

namespace CCPUZZLES
{
    public class PuzzlePieceBehaviourBase : MonoBehaviour
    {
        

        public PuzzlePieceData piece;
        public bool inGoodPosition;

        public Vector3 deckPosition;

        public bool allowTouch = true;

        
        public float distanceToConsiderInPosition = 1.0f;

        /// <summary>
        /// Internal so that subclasses can track whether the piece is currently at its reduced
        /// start scale.
        /// </summary>
        internal bool m_isSmall = true;

        public void SetSmall()
        {
            // Uniform scale; for example, a startScale of 0.5 gives (0.5, 0.5, 0.5).
            transform.localScale = Vectors.One * piece.startScale;

            m_isSmall = true;
        }


    }

    [System.Serializable]
    public class PuzzlePieceData
    {
        
        
        public Transform piece;
        public int startIndex;
        public Vector3 startLocalPosition;

        public int disorderedIndex;
        public Vector3 disorderedPosition;

        public float startScale;

        public PuzzlePieceData (int startIndex, Transform piece)
        {
            this.piece = piece;
            this.startIndex = startIndex;
            // The local position at construction time becomes the solved position that placement
            // checks compare against.
            this.startLocalPosition = piece.localPosition;
        }

        
    }
}
