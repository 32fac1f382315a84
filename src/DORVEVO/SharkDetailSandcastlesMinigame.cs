/*
 * Makes an object pop up when tapped: it moves to upPosition on local up over 0.5 s, and after
 * hideAfterTime seconds it returns to local zero. m_moving ignores taps until it is back down, and
 * every tap reports true.
 */
using UnityEngine;
using DG.Tweening;

using ELLEDEX.Functions;
using MM.Interfaces;
namespace DORVEVO {
    public class SharkDetailSandcastlesMinigame : MonoBehaviour, ITouchTapOnObject
    {
        public float animationTime = 0.5f;
        public float hideAfterTime = 1f;
        public float upPosition = 1f;
        
        bool m_moving = false;

        public bool OnTapOnObject(Vector3 worldPos)
        {
            if (m_moving == false)
            {
                ELLEDEX.Tween.LaunchMoveLocal(this.gameObject, ELLEDEX.Constants.Vectors.Up*upPosition, 0.5f, null).setEaseInOutSine();
                
                // Invoke finds MoveDown by name, so a rename is not caught at compile time.
                Invoke("MoveDown",hideAfterTime);
                
                m_moving = true;
            }

            return true;
        }

        void MoveDown()
        {
            ELLEDEX.Tween.LaunchMoveLocal(this.gameObject, ELLEDEX.Constants.Vectors.Zero, 0.5f, SetNotMoving).setEaseInOutSine();

        }
        void SetNotMoving()
        {
            m_moving = false;
        }

    }
}
