/*
 * Keeps player progress in PlayerPrefs: the new-user flag, currency, high score, experience points
 * and last rank. Init reads the new-user flag and currency, Start loads the high score, and
 * setters and methods write changes back straight away.
 */
using UnityEngine;

namespace GarnoNo
{
    public class RGUserDataManager : MonoSingleton<RGUserDataManager>
    {
        protected static readonly string NewUserKey = "IsNewUser";
        protected static readonly string HighScoreKey = "HighScore";
        protected static readonly string ExpPointKey = "ExpPoint";
        protected static readonly string LastRankKey = "LastRank";
        protected static readonly string CurrencyKey = "CurrencyKey";

        public int PointPerLevel;
        public float DefaultHighscore;

        private bool isNewUser;
        public bool IsNewUser
        {
            get { return isNewUser; }
            set { isNewUser = value; }
        }

        private float highScore;

        public float HighScore
        {
            get { return highScore; }
            private set{ highScore = value;}
        }

	    private int currency;

	    public int Currency
	    {
		    get { return currency; }
		    set
		    {
			    currency = value;
				PlayerPrefs.SetInt(CurrencyKey, currency);
		    }
	    }

	    public override void Init()
        {
            base.Init();

            // A missing key reads as 0, so only the first launch reports a new user; writing 1
            // right after makes later launches read false.
            IsNewUser = PlayerPrefs.GetInt(NewUserKey, 0) == 0;
            PlayerPrefs.SetInt(NewUserKey, 1);
			Currency = PlayerPrefs.GetInt(CurrencyKey, 0);
        }

        public static void SetNewUser(bool isNewUser)
        {
            // 0 means new and 1 means returning, matching the check in Init.
            PlayerPrefs.SetInt(NewUserKey, isNewUser ? 0 : 1);
            Instance.IsNewUser = isNewUser;
        }

        protected void Start()
        {
            HighScore = PlayerPrefs.GetFloat(HighScoreKey, DefaultHighscore);
        }

        public bool AddNewScore(float score)
        {
            // A score equal to the best counts as new and returns true; only a strictly lower
            // score is rejected.
            if (highScore > score)
                return false;

            highScore = score;
            PlayerPrefs.SetFloat(HighScoreKey, highScore);
            return true;
        }

        public bool AddNewScore(int score)
        {
            return AddNewScore((float)score);
        }

        /// <summary>
        /// The stored total is clamped to 0..3, so a stored 2.5 plus 1 saves 3.
        /// </summary>
        public void AddExpPoint(float exp)
        {
            //Current Exp point
            float point = PlayerPrefs.GetFloat(ExpPointKey, 0);

            //Store player's new exp point
            PlayerPrefs.SetFloat(ExpPointKey, Mathf.Clamp(point + exp, 0, 3));
        }

        public void SetLastRanking(int rank)
        {
            PlayerPrefs.SetInt(LastRankKey, rank);
        }

        public float GetDifficultyRate()
        {
            // A missing rank defaults to 10. InverseLerp(10,1,rank) maps rank 10 to 0, rank 1 to 1
            // and rank 4 to 6/9, about 0.67.
            float rank = Mathf.Clamp(PlayerPrefs.GetInt(LastRankKey, 10), 1, 10);

            return Mathf.InverseLerp(10, 1, rank);
        }

        public int GetLevelForPoint()
        {
            // A high score of 2500 with 1000 points per level gives level 2.
            return Mathf.FloorToInt(highScore / PointPerLevel);
        }
    }
}
