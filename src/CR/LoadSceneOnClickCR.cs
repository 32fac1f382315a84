using CR.Constants;
using CR.Interfaces;
using CR.Managers;
using ELLEDEX;
using UnityEngine;

namespace CR
{
    /// <summary>
    /// Entrance of a minigame (a city house or a road minigame block), touched through TouchManagerCR:
    /// a release over it loads its minigame scene, keeping the truck and camera places for the way
    /// back, or, while the house is locked, opens the full-version offer.
    /// </summary>
    public class LoadSceneOnClickCR : MonoBehaviour, IInteractable
    {
        public Scenes.ScenesNames sceneName = Scenes.ScenesNames.Paintshop;
        /// <summary>
        /// Set by LockMinigameHouse while the house is locked.
        /// </summary>
        public bool checkInapForPopup;

        bool isInteractable = true;
        public bool IsInteractable
        {
            get { return isInteractable; }
            set { isInteractable = value; }
        }

        public void OnTouchBegan()
        {
        }

        public void OnTouchFixedUpdate()
        {
        }

        public void OnTouchEnded()
        {
            if (!BlockingCanvasRoadworksManager.ColliderIsAllowed())
                return;

            TouchInfoCR touch = CCTouchInfo.GetCurrentTouchInfo(transform);
            if (touch == null || System.Array.IndexOf(Physics2D.OverlapPointAll(touch.touchPos), touch.touchCol) < 0)
                return;

            if (checkInapForPopup)
            {
                UIManager.GetFullVersionTools.Open(true);
                return;
            }

            // Read by MapGenerator2 on the way back: the same minigame is placed again.
            DataRoadworks.Instance.firstEnteredMinigame = true;
            Camera.main.GetComponent<FollowCameraCR>().LoadLevel(Scenes.GetSceneString(sceneName));
        }
    }
}
