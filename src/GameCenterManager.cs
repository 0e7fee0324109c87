/*
 * Signs in to Google Play Games and wraps leaderboard score posting and display. Init starts
 * authentication, and its callback stores the result in IsLoginSuccessful; PostScoreOnLeaderBoard
 * reads that flag and drops scores until sign-in has succeeded.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GarnoNo;
using UnityEngine;

public class GameCenterManager : MonoSingleton<GameCenterManager> 
{
    private static readonly PlayGamesClientConfiguration ClientConfiguration = new
        PlayGamesClientConfiguration.Builder().Build();

    public bool IsLoginSuccessful { get; set; }
    private string LeaderboardId = "YOUR_LEADERBOARD_ID";

    public override void Init()
    {
        AuthenticateUser();
    }

    private void AuthenticateUser()
    {
        // The configuration is registered and the platform activated before authenticating, so
        // Social.localUser refers to the Play Games user.
        PlayGamesPlatform.InitializeInstance(ClientConfiguration);
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();

        Social.localUser.Authenticate((success) => { IsLoginSuccessful = success; });
    }

    public void PostScoreOnLeaderBoard(int myScore)
    {
        if (!IsLoginSuccessful) return;

        Debug.Log("REPORT SCORE");
        // A null callback means the outcome of the report is not observed.
        Social.ReportScore(myScore, LeaderboardId, null);
    }

    public void ShowLeaderboard()
    {
        PlayGamesPlatform.Instance.ShowLeaderboardUI(LeaderboardId);
    }
}
