/*
 * Holds tuning values in a ScriptableObject asset for the session logic and UI: camera sizes,
 * perfect-hit distances, shop and mission colours, fever trail and bloom ranges, continue-panel
 * timing and review thresholds. GameManager reads, among others, PlayerTargetSeconds,
 * MinimumScoreForContinue, PlayCountToShowReview and the trail limits that the fever dial blends
 * between.
 */
using UnityEngine;

[System.Serializable]
public class GameSettings : ScriptableObject
{
	public float[] PerfectCamSizes;
	[Header("Miscellaneous")]
	public float PerfectDistanceThreshold = 1f;
	public float PerfectEndPointDistance = 1f;
	public float NormalCamSize = 5;
	public Color CannotAffordColor;
	public Color CanAffordLightColor;
	public Color CanAffordDarkColor;
	public AnimationCurve CarMarketAnimation;
	public float MaxCarAnimationHeight;
	[Header("Fever Mode Settings")]
	public float BloomMin;
	/// <summary>
	/// Trail colour at fever dial 0; at dial 1 the trail takes the current level colour.
	/// </summary>
	public Color TireTrailMin;
	public Color TireTrailMax;
	public float CarTrailMin;
	public int MinimumScoreForContinue = 10;
	public float LevelUpTransitionCorrectionSpeed = 10f;
	/// <summary>
	/// 86400 seconds is one day.
	/// </summary>
	public long MarketRewardButtonResetSeconds = 86400;
	public int RandomUnlockPrice = 1500;
	/// <summary>
	/// 900 seconds is 15 minutes of total play time.
	/// </summary>
	public int PlayerTargetSeconds = 900;
	public float CarMarketAnimationTime = 8f;
	public float BloomMax = 1f;
	public float CarTrailMax = 2f;

	[Header("Continue Panel Settings")]
	public float ContinueTime = 5f;
	public float NoThanksRevealTime = 2f;
	public float HeartbeatIntensity = 1f;
	public float HeartbeatTime = 2f;
	
	[Header("Mission Settings")]
	public Color InactiveColor;
	public Color ActiveColor;
	public Color CompletedColor;
	public Color SkippedColor;

	public Color ActiveMissionTextColor;
	public Color ActiveMissionProgressColor;
	public Color NonActiveMissionProgressColor;

	public Sprite ActiveMissionProgressBackground;
	public Sprite NonActiveMissionProgressBackground;

	public int BaseSkipPrice;
	public int IncrementalSkipPrice;

	[Header("Ruby Bonus Button Settings")]
	public int BonusRubyButtonIncrease = 20;
	public int BonusRubyButtonShowPlayAmount = 4;

	[Header("Native Review")] 
	public int PlayCountToShowReview = 2;
}
