// Stands in for the Google Play Games plugin (GooglePlayGames, GooglePlayGames.BasicApi): the local social
// platform of Social.cs under the Play Games name; ShowLeaderboardUI prints the board's recorded scores.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : Local
    {
        private static PlayGamesPlatform instance;

        static PlayGamesPlatform()
        {
            Engine.Resetting += () => { instance = null; DebugLogEnabled = false; };
        }

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance { get { return instance ?? (instance = new PlayGamesPlatform()); } }

        protected override string Sdk { get { return "PlayGames"; } }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            Engine.Record("PlayGames: InitializeInstance");
        }

        /// <summary>Makes Play Games the platform behind UnityEngine.Social.</summary>
        public static PlayGamesPlatform Activate()
        {
            Engine.Record("PlayGames: Activate");
            Social.Active = Instance;
            return Instance;
        }

        public void ShowLeaderboardUI(string board)
        {
            List<long> scores;
            Scores.TryGetValue(board, out scores);
            Engine.Record("PlayGames: ShowLeaderboardUI " + board + ": " + (scores == null ? "no scores" : string.Join(", ", scores)));
        }
    }
}
