/*
 * Tracks, for one map, how long each selection menu stays open and how much score was gained since
 * the map started, and sends these to GAManagerUnderwater. Open and close calls pair up through
 * two flags. Update adds frame time to the active timer. OnDestroy logs the gain and closes any
 * open menu.
 */
using UnityEngine;

using DORVEVO.Manager;

namespace DORVEVO {
    public class MapCounter : MonoBehaviour {
	    public float timeInSelectMinigamesMenu;
	    public float timeInSelectMapMenu;
	    public int collectedStars;
        public string mapCode = "map_";

	    bool m_inMapMenu;
	    bool m_inMinigameMenu;

	    /// <summary>
	    /// Baseline read from the score key, not the stars key; collectedStars is score gained
	    /// since Start, e.g. 40 then 47 gives 7.
	    /// </summary>
	    int m_startStars;

	    void Start() {
		    timeInSelectMinigamesMenu = 0f;
		    timeInSelectMapMenu = 0f;
		    collectedStars = 0;
		    ScoreManager.OnScoreChanged += SetCollectedStars;

            m_startStars = PlayerPrefs.GetInt(ScoreManager.kScore, 0);

	    }

	    private void OnDestroy()
	    {
		    QuitMap();
            ScoreManager.OnScoreChanged -= SetCollectedStars;
	    }

	    private void Update()
	    {
		    // With both flags set, only the map timer advances.
		    if (m_inMapMenu) {
			    timeInSelectMapMenu += Time.deltaTime;
		    } else if(m_inMinigameMenu) {
                timeInSelectMinigamesMenu += Time.deltaTime;
            }
	    }

        public void SetCollectedStars(int currentScore) {
            this.collectedStars = currentScore - m_startStars;
        }

        public void MapMenuOpened() {
            // Repeated opens are ignored, so the timer is not reset and the event is logged once.
            if (m_inMapMenu) { return; }
            timeInSelectMapMenu = 0;
            m_inMapMenu = true;
            GAManagerUnderwater.LogMapEvent(mapCode, "goto_mapscreen");
        }
        public void MapMenuClosed(bool returned) {
            if (!m_inMapMenu) { return; }
            m_inMapMenu = false;
            // Convert.ToInt32 rounds halves to even, e.g. 2.5 s logs 2 and 3.5 s logs 4.
            GAManagerUnderwater.LogMapEvent(mapCode, "time_mapsscreen", System.Convert.ToInt32(timeInSelectMapMenu));
            if (returned) {
                GAManagerUnderwater.LogMapEvent(mapCode, "return_mapscreen");
            }
        }
        public void MinigameMenuOpened() {
            if (m_inMinigameMenu) { return; }
            timeInSelectMinigamesMenu = 0;
            m_inMinigameMenu = true;
            GAManagerUnderwater.LogMapEvent(mapCode, "goto_minigamescreen");
        }
        public void MinigameMenuClosed(bool returned) {
            if (!m_inMinigameMenu) { return; }
            m_inMinigameMenu = false;
            GAManagerUnderwater.LogMapEvent(mapCode, "time_minigamesscreen", System.Convert.ToInt32(timeInSelectMinigamesMenu));
            if (returned) {
                GAManagerUnderwater.LogMapEvent(mapCode, "return_minigamescreen");
            }
        }

        void QuitMap() {
		    // Outside play mode nothing is logged.
		    if (!Application.isPlaying) {
			    
			    return;
		    }
		    GAManagerUnderwater.LogMapCollectedStars(this.mapCode, collectedStars);
            // Closing with returned false logs only the time event, and menus already closed
            // return early.
            MinigameMenuClosed(false);
            MapMenuClosed(false);
        }
    }
}
