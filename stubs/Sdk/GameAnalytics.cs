// Stands in for the GameAnalytics SDK (GameAnalyticsSDK): each event is recorded, nothing is sent.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus { Start, Complete }

    public static class GameAnalytics
    {
        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
        {
            Engine.Record("GameAnalytics: NewProgressionEvent " + progressionStatus + " " + progression01);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, int score)
        {
            Engine.Record("GameAnalytics: NewProgressionEvent " + progressionStatus + " " + progression01 + " score " + score);
        }
    }
}
