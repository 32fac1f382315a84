/*
 * Switches registered objects between updating and idle by their distance to the player, and
 * drives their callbacks from one Update. Each frame it measures each entry, calls SetUpdating
 * with whether it is within m_distanceToUpdate, and compares that with the entry's last state. A
 * change calls OnStartUpdating or OnEndedUpdating, while a steady updating state calls OnUpdate.
 * AddListener and RemoveListener maintain the entry list.
 */
using System.Collections.Generic;
using UnityEngine;

using DORVEVO.Manager;
using DORVEVO.Constants;
using ELLEDEX;

namespace DORVEVO.Manager {
    public class UpdateOnPlayerDistanceManager : Singleton<UpdateOnPlayerDistanceManager> {
	    /// <summary>
	    /// Loop bound shared by Update and RemoveListener.
	    /// </summary>
	    int count;
	    
        [SerializeField] float m_distanceToUpdate = 100f;

        [SerializeField] List<UpdatersWithDistance> m_updaters = new List<UpdatersWithDistance>();

        void Start() {

	        // Detached to the scene root at Start.
	        transform.parent = null;
        }

        void Update() {
            // Nothing is measured while there is no player or while a scene is loading.
            if (PlayerController.Instance == null || ScenesManager.Instance.IsLoadingScene) { return; }
	        
	        count = m_updaters.Count - 1;	        
            // Walks backward, so removing an entry does not shift the entries still to visit.
            for (int i = count; i >= 0; i--) {

                #region Remove elements if null
                if (m_updaters[i] == null || m_updaters[i].updater == null) {
                    // After removing one dead entry the pass ends for this frame, so lower entries
                    // wait a frame and at most one dead entry goes per frame.
                    m_updaters.Remove(m_updaters[i]);
                    break;
                }
                #endregion
	            
	            if (m_updaters[i] == null) { break; }
                #region Update distance between items
                m_updaters[i].distanceFromPlayer = Vector3.Distance(m_updaters[i].updater.Transform().position, PlayerController.Transform.position);
                // Example with the default 100: an entry 120 away is set idle, and if it was
                // updating last frame, OnEndedUpdating runs below.
                m_updaters[i].updater.SetUpdating(m_updaters[i].distanceFromPlayer <= m_distanceToUpdate);
                #endregion

                #region Call callbacks
                // On a frame with a change only the start or end callback runs; OnUpdate begins
                // the next frame.
                if (m_updaters[i].lastUpdating != m_updaters[i].updater.IsUpdating()) {
                    if (!m_updaters[i].lastUpdating) {
                        m_updaters[i].updater.OnStartUpdating();
                    } else {
                        m_updaters[i].updater.OnEndedUpdating();
                    }
                    
                    m_updaters[i].lastUpdating = m_updaters[i].updater.IsUpdating();
                } else {
                    if (m_updaters[i].updater.IsUpdating()) {
                        m_updaters[i].updater.OnUpdate();
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// Without an instance the listener is not registered. Otherwise it first gets
        /// OnEndedUpdating, and the entry constructor then calls OnStartUpdating if the player is
        /// already in range.
        /// </summary>
        public static void AddListener(IUpdateDependsOnPlayerDistance listener) {
            if (Instance == null) { return; }

            listener.OnEndedUpdating();
            Instance.m_updaters.Add(new UpdatersWithDistance(listener));
        }
        public static void RemoveListener(IUpdateDependsOnPlayerDistance listener) {
            if (Instance == null) { return; }
	        
	        Instance.count = Instance.m_updaters.Count;
            // Removes every matching entry, so duplicate registrations are all dropped.
            for (int i = Instance.count - 1; i >= 0; i--) {
                if (Instance.m_updaters[i] != null && Instance.m_updaters[i].updater != null && Instance.m_updaters[i].updater.Equals(listener)) {
                    Instance.m_updaters.RemoveAt(i);
                }
            }
        }

        [System.Serializable]
        public class UpdatersWithDistance {
            public string name;
	        public IUpdateDependsOnPlayerDistance updater;
            public float distanceFromPlayer;
	        /// <summary>
	        /// Stays true when no player existed at construction, so a first out-of-range frame
	        /// calls OnEndedUpdating.
	        /// </summary>
	        public bool lastUpdating = true;

	        public UpdatersWithDistance(IUpdateDependsOnPlayerDistance updater) {
                this.updater = updater;
                name = this.updater.Transform().name;
	            if (PlayerController.Instance != null) {
		            this.distanceFromPlayer = Vector3.Distance(updater.Transform().position, PlayerController.Transform.position);
		            // Reads the threshold through Instance, which AddListener has checked is not
		            // null.
		            this.updater.SetUpdating(this.distanceFromPlayer <= Instance.m_distanceToUpdate);
		            lastUpdating = this.updater.IsUpdating();
		            if (this.updater.IsUpdating()) {
			            this.updater.OnStartUpdating();
		            } else {
			            this.updater.OnEndedUpdating();
		            }
	            }
            }
	        
        }
    }

}
