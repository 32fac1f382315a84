using UnityEngine;

namespace ELLEDEX
{
    /// <summary>
    /// The player's answers to the welcome questions, read from PlayerPrefs at start.
    /// </summary>
    [System.Serializable]
    public class UserData
    {
        const string kAnswered = "user_data_answered";

        public bool Answered;

        public void AssignFromPlayerPrefs()
        {
            Answered = PlayerPrefs.GetInt(kAnswered, 0) == 1;
        }

        /// <summary>
        /// Forgets the answers held in memory; PlayerPrefs is left untouched.
        /// </summary>
        public void ClearData()
        {
            Answered = false;
        }
    }
}
