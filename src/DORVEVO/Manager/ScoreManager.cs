/*
 * Keeps score and star counts in memory and writes both to PlayerPrefs on every change. The static
 * Score and Stars read the instance, or PlayerPrefs when there is none. Start reloads both values
 * and asks the player customization data to load from PlayerPrefs, either now or once that data's
 * singleton has initialized.
 */
using UnityEngine;
using UnityEngine.Events;

namespace DORVEVO.Manager
{

    public class ScoreManager : Singleton<ScoreManager>
    {

        public static readonly string kScore = "score";
        public static readonly string kStars = "stars";

        [SerializeField] int score;
        [SerializeField] int currentStars;

        public static int Score {
            get {
                if(Instance == null)
                    return PlayerPrefs.GetInt(kScore, 0);
                
                return Instance.score;
            }
        }

        public static int Stars {
            get {
                if (Instance == null)
                    return PlayerPrefs.GetInt(kStars, 0);

                return Instance.currentStars;
            }
        }

        /// <summary>
        /// Fired with the new score after saving; RestartNumberOfStars does not fire it.
        /// </summary>
        public static UnityAction<int> OnScoreChanged;

        private void Start()
        {
            score = PlayerPrefs.GetInt(kScore, 0);
            currentStars = PlayerPrefs.GetInt(kStars, 0);
            if (ScriptableObjectAddressable<PlayerCustomizationData>.Instance != null)
            {
                ScriptableObjectAddressable<PlayerCustomizationData>.Instance.LoadDataFromPlayerPrefs();
            }
            else
            {
                ScriptableObjectAddressable<PlayerCustomizationData>.OnScriptableObjectSingletonInitialized += (instance, found) =>
                {
                    ScriptableObjectAddressable<PlayerCustomizationData>.Instance.LoadDataFromPlayerPrefs();
                };
            }
        }


        public void AddScore(int sum)
        {
            score += sum;
            // Adding raises both counters, while subtracting lowers only score.
            currentStars += sum;
            SaveScore();
            if (OnScoreChanged != null)
                OnScoreChanged(score);
        }

        public void SubstractScore(int substraction)
        {
            score -= substraction;
            SaveScore();
            if (OnScoreChanged != null)
                OnScoreChanged(score);
        }

        public void RestartNumberOfStars()
        {
            currentStars = 0;
            SaveScore();
        }

        public void RemoveScore(int substraction)
        {
            SubstractScore(substraction);
        }


        void SaveScore()
        {
            // Score is clamped at zero before saving, e.g. 3 minus 5 gives −2 and 0 is stored;
            // stars are not clamped.
            score = Mathf.Max(0, score);
			
            PlayerPrefs.SetInt(kScore, score);
            PlayerPrefs.SetInt(kStars, currentStars);
        }

    }
}
