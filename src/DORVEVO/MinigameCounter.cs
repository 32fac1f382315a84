/*
 * Tracks play statistics for one minigame: the rounds started, the seconds in the current round,
 * and the stars earned since Start. These are sent as minigame events when a new round begins and
 * when the component is destroyed.
 */
using DORVEVO.Manager;
using UnityEngine;
using UnityEngine.Events;

namespace DORVEVO
{    
    public class MinigameCounter : MonoBehaviour
    {
        public string minigameCode = "minigame_";

        public int totalTimesPlayed;
        public float currentGameTime;
        public int collectedStars;
        private int startStars;

        // Start is called before the first frame update
        void Start()
        {
            totalTimesPlayed = 0;
            collectedStars = 0;
            currentGameTime = 0;

            ScoreManager.OnScoreChanged += SetCollectedStars;
            // The stored score at startup is the baseline, so a stored 40 and a later score of 47
            // give 7 collected stars.
            startStars = PlayerPrefs.GetInt(ScoreManager.kScore);
        }

        private void OnDestroy()
        {
            LogSessionFinished();
            ScoreManager.OnScoreChanged -= SetCollectedStars;
        }

        // Update is called once per frame
        void Update()
        {
            currentGameTime += Time.deltaTime;
        }

        public void SetCollectedStars(int currentScore)
        {
            collectedStars = currentScore - startStars;
        }

        public void StartNewGame()
        {            
            // The first call has no earlier round, so a finish time is logged only from the second
            // round onward.
            if (totalTimesPlayed > 0)
            {
                GAManagerUnderwater.LogMinigameEvent(minigameCode, "finish_time", System.Convert.ToInt32(currentGameTime));
            }

            totalTimesPlayed++;
            currentGameTime = 0;
        }

        public void LogSessionFinished()
        {
            // Outside play mode, destruction sends no events.
            if (!Application.isPlaying)
            {
                return;
            }

            GAManagerUnderwater.LogMinigameEvent(minigameCode, "collected_stars", collectedStars);
            GAManagerUnderwater.LogMinigameEvent(minigameCode, "finish_count", totalTimesPlayed);
            GAManagerUnderwater.LogMinigameEvent(minigameCode, "finish_time", System.Convert.ToInt32(currentGameTime));
        }
    }
}
