/*
 * Runs one play session of the car game: Start resets run state, shows at most one of the consent
 * dialog, VIP popup or review prompt, and activates the selected car. StartGame sets IsStarted;
 * from then on Update accumulates play time until IsFinished. Perfect hits build PerfectStreak,
 * and the third in a row starts fever mode, which tweens feverDial and recolours trails and roads
 * through OnFeverDialChange. CompleteEndGame saves play time, ends the streak and opens the end
 * panel with or without a one-time continue; ResumeGame revives the car after a countdown.
 * Currency goes through CurrencyPanel, so the stored total and the panel change together.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameAnalyticsSDK;
using GarnoNo;
using GarnoNo.Haptic;
using GarnoNo.Popup;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class GameManager : MonoSingleton<GameManager>
{
	/// <summary>
	/// Stored in PlayerPrefs, so the count survives scene reloads; EndGame increments it and
	/// CheckShowNativeReview resets it to 0 after a prompt.
	/// </summary>
	public int GameCount
	{
		get { return PlayerPrefs.GetInt("GameCountKey", 0); }
		set { PlayerPrefs.SetInt("GameCountKey", value); }
	}
	public GameSettings GameSettings;
	[SerializeField] private Car car;
	[SerializeField] private LevelChangerUIHandler cameraZoom;
	[SerializeField] private Shake shake;
	[SerializeField] private EndGameScript endGamePanel;
	[SerializeField] private Tutorial tutorial;
	[SerializeField] private PerfectText perfectText;
	[SerializeField] private ContinuePanel continuePanel;
	[SerializeField] private TextMeshProUGUI resumeCountdownText;
	[SerializeField] private StartMenu startMenu;
	public Currency CurrencyPanel;
	[SerializeField] private Camera2DFollow camera2DFollow;
	public Tutorial Tutorial => tutorial;

	// game state
	public bool IsStarted { get; set; }
	public bool IsFinished { get; set; }
	public bool IsGameOver { get; set; }
	public bool IsContinueUsed { get; set; }

	public bool IsAnimating { get; set; }
	public bool IsFeverMode { get; set; }

	private bool anyPerfectFailed;

	private int difficultyScoreCounter;
	private int score;
	
	/// <summary>
	/// The setter adds the change to difficultyScoreCounter and maps it to 0..1 with InverseLerp
	/// over 6..65: a counter of 6 or less gives 0, 65 or more gives 1, and 30 gives (30-6)/59,
	/// about 0.41.
	/// </summary>
	public int Score
	{
		get { return score; }
		set
		{
			var delta = value - score;
			score = value;
			difficultyScoreCounter += delta;
			globalDifficulty = Mathf.InverseLerp(6, 65, difficultyScoreCounter);
		}
	}
	
	public int PerfectStreak { get; private set; }
	/// <summary>
	/// Fever intensity from 0 to 1, written only by the iTween callbacks of FeverStart and
	/// FeverEnd.
	/// </summary>
	[ReadOnly] [SerializeField] private float feverDial;
	private float globalDifficulty;

	public float FeverDial => feverDial;
	public float GlobalDifficulty => globalDifficulty;
	private float gameplayTimer;
	private bool isCountingGameplayTime;
	[SerializeField] private List<Car> cars;
	[SerializeField] private PopupVIP vipPopupTemplate;

	private void Awake()
	{
	}

	void Start()
	{
		// Play time is only tracked until the stored total reaches PlayerTargetSeconds;
		// SaveGameplayTime turns tracking off once it does.
		isCountingGameplayTime = CarUserDataManager.Instance.GameplayTime < GameSettings.PlayerTargetSeconds;

		IsAnimating = false;
		IsStarted = false;
		IsFinished = false;
		IsGameOver = false;
		IsContinueUsed = false;

		CarUserDataManager.Instance.PlayCounter += 1;
		Score = 0;
		// Cleared after setting Score, so the counter starts at zero whatever delta the setter
		// added.
		difficultyScoreCounter = 0;
		UpdateFeverValues();

		// The && short-circuits, so the VIP check, and its counter increment, runs only when no
		// consent dialog is shown, and the review check only when neither popup was opened.
		if (!AdsManager.Instance.CheckShowConsentDialog() && !CheckShowVIPPopup())
		{
			CheckShowNativeReview();
		}

		gameplayTimer = 0;
		UpdateSelectedCar();
		CheckVIPCarIsAvailable();
	}

	void Update()
	{
		// Time stops while the end panel or the resume countdown is up, because IsFinished is true
		// then.
		if (isCountingGameplayTime && IsStarted && !IsFinished)
		{
			gameplayTimer += TimeManager.DeltaTime;
		}
	}

	public void UpdateSelectedCar()
	{
		var selected = CarUserDataManager.Instance.carDetails.List.Where(p=>p.Id==CarUserDataManager.Instance.SelectedCarId).FirstOrDefault();
		
		// The car's Type value is used as an index, so the order of the cars list must match that
		// enum.
		var toChange = cars[(int) selected.Type];
		foreach (var c in cars)
		{
			if (c!=toChange)
			{
				c.gameObject.SetActive(false);
			}
			else
			{
				c.gameObject.SetActive(true);
			}
		}

		car = toChange;
		
		car.ChangeSelectedCar(selected);
		camera2DFollow.target = car.transform;
		camera2DFollow.SetInitialPosition(car.transform.position);
	}

	public void CheckVIPCarIsAvailable()
	{
		var selected = CarUserDataManager.Instance.carDetails.List.Where(p => p.Id == CarUserDataManager.Instance.SelectedCarId).FirstOrDefault();
		// A VIP car is kept only with an active or charged subscription; otherwise the selection
		// falls back to car id 4 and the scene car is swapped again.
		if (selected.UnlockType == CarUnlockType.VIP)
		{
			if (!PurchaseManager.Instance.IsSubActive && !PurchaseManager.Instance.HasSubscriptionCharged)
			{
				CarUserDataManager.Instance.SelectedCarId = 4;
				UpdateSelectedCar();
			}
		}
	}
	
	private bool isLoadingNewPage;
	private bool anyPerfectSuccess;
	
	public static void RestartGame()
	{
		// The flag is only set here, so repeated calls on this instance return early instead of
		// starting a second scene load.
		if(Instance.isLoadingNewPage)
			return;
		
		Instance.isLoadingNewPage = true;

		if (CarUserDataManager.Instance.IsNewUser)
		{
			CarUserDataManager.Instance.InitialGameCount++;
		}
		
		RoadFactory.Instance.CleanAllRoads();
		CarLoadingManager.Instance.LoadScene("GameScene");
	}

	public void StartGame()
	{
		AdsManager.Instance.StartNewGameplayTimer();
		GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, "game");
		RoadFactory.Instance.UpdateActivePin();
		IsStarted = true;
	}

	void AnimateCameraToSize(float size)
	{
		iTween.ValueTo(gameObject, new Hashtable
		{
			{"name", "RopeSizeAnimation"},
			{"from", Camera.main.orthographicSize},
			{"to", size},
			{"time", .3f},
			{"easetype", iTween.EaseType.easeOutSine},
			{"onUpdate", "OnCameraSizeUpdate"},
			{"oncomplete", "OnCameraSizeComplete"}
		});
	}

	/// <summary>
	/// iTween calls these two methods by name from the tween set up in AnimateCameraToSize.
	/// </summary>
	void OnCameraSizeUpdate(float size)
	{
		Camera.main.orthographicSize = size;
	}

	void OnCameraSizeComplete()
	{
		IsStarted = true;
		IsAnimating = false;
	}

	public void IncreaseCurrency()
	{
		IncreaseCurrency(1);
	}

	public void IncreaseCurrency(int amount)
	{
		CurrencyPanel.SetValuePermanent(RGUserDataManager.Instance.Currency + amount);
	}

	public int GetCurrency()
	{
		return RGUserDataManager.Instance.Currency;
	}

	public bool CanAfford(int price)
	{
		return GetCurrency() >= price;
	}

	/// <summary>
	/// Returns false and leaves the total unchanged when the balance is below amount; otherwise the
	/// panel stores and shows the reduced total.
	/// </summary>
	public bool SpendCurrency(int amount)
	{
		if (CanAfford(amount))
		{
			CurrencyPanel.SetValuePermanent(RGUserDataManager.Instance.Currency - amount);
			return true;
		}

		return false;
	}

	public void ResumeGame()
	{
		car.ReviveCar();
		StartCoroutine(ResumeCountdown());
		cameraZoom.AnimateToZoom(8.5f);
	}

	/// <summary>
	/// Waits three seconds (scaled time) showing 3, 2, 1 before clearing IsFinished, so play and
	/// the gameplay timer resume only after the countdown.
	/// </summary>
	IEnumerator ResumeCountdown()
	{
		resumeCountdownText.enabled = true;
		resumeCountdownText.text = "3";
		yield return new WaitForSeconds(1f);
		resumeCountdownText.text = "2";
		yield return new WaitForSeconds(1f);
		resumeCountdownText.text = "1";
		yield return new WaitForSeconds(1f);
		resumeCountdownText.enabled = false;
		IsFinished = false;
	}

	public void CompleteEndGame(bool isNewHighscore)
	{
		// Time is saved before IsFinished is set, so the timer holds everything counted up to the
		// crash.
		SaveGameplayTime();
		AdsManager.Instance.HandleEndGameplay();
		GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, "game", score);
		iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.Failure);
		GameCenterManager.Instance.PostScoreOnLeaderBoard(score);
		IsFinished = true;
		cameraZoom.AnimateToZoom(10f);
		shake.shakeDuration = .2f;
		// Resets the streak and ends any active fever, so a revived car starts without fever.
		PerfectFail();
		// The continue option needs all three: not used yet this run, a score of at least
		// MinimumScoreForContinue, and a rewarded ad available. Setting IsContinueUsed makes a
		// second crash go to the plain end panel.
		if (IsContinueUsed || Score < GameSettings.MinimumScoreForContinue || !AdsManager.Instance.CanShowRewarded())
		{
			endGamePanel.gameObject.SetActive(true);
			StartCoroutine(endGamePanel.ShowEndRoutine(score, (int) RGUserDataManager.Instance.HighScore,
				isNewHighscore, false));
		}
		else
		{
			IsContinueUsed = true;
			endGamePanel.gameObject.SetActive(true);
			StartCoroutine(endGamePanel.ShowEndRoutine(score, (int) RGUserDataManager.Instance.HighScore,
				isNewHighscore, true));
		}
	}

	private void SaveGameplayTime()
	{
		// The cast drops the fraction: 12.8 seconds adds 12, and the remainder is lost when the
		// timer is reset below.
		CarUserDataManager.Instance.GameplayTime += (int)gameplayTimer;
		if (CarUserDataManager.Instance.GameplayTime >= GameSettings.PlayerTargetSeconds)
		{
			FirePlayerTargetEvent();
			isCountingGameplayTime = false;
		}

		gameplayTimer = 0f;
	}

	void FirePlayerTargetEvent()
	{
	}

	public void EndGame()
	{
		// Reports the final score to the no-perfects mission only when the run had no perfect at
		// all.
		if (!Instance.anyPerfectSuccess)
		{
			MissionsManager.Instance.EventReport(MissionsType.ReachScoreWOPerfects,
				GameManager.Instance.score);
		}
		MissionsManager.Instance.CheckMissionCompleted();
		GameCount += 1;
		IsGameOver = true;
	}

	public void PerfectSuccess()
	{
		// On the first perfect of the run the score reached so far is reported as the no-perfects
		// result, before the flag is set.
		if (!anyPerfectSuccess)
		{
			MissionsManager.Instance.EventReport(MissionsType.ReachScoreWOPerfects,
				score);
		}
		anyPerfectSuccess = true;
		MissionsManager.Instance.EventReport(MissionsType.TotalPerfects, 1);

		// Counts towards consecutive opening perfects only until the first PerfectFail of the run.
		if (!anyPerfectFailed)
		{
			MissionsManager.Instance.EventReport(MissionsType.ConsecInitialPerfects, 1);
		}
		
		perfectText.ShowRoutine();
		// Haptics follow the streak before it is incremented: 0 gives light, 1 medium, 2 success
		// plus fever start (the third perfect in a row), and 3 or more heavy.
		if (PerfectStreak < 3)
		{
			if (PerfectStreak == 2)
			{
				FeverStart();
				iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.Success);
			}
			else if (PerfectStreak == 1)
			{
				iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactMedium);
			}
			else
			{
				iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactLight);
			}
		}
		else
		{
			iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactHeavy);
		}

		PerfectStreak++;
		MissionsManager.Instance.EventReport(MissionsType.MaxConsecPerfectCount,
			PerfectStreak);
	}

	public void PerfectFail()
	{
		anyPerfectFailed = true;
		PerfectStreak = 0;

		if (IsFeverMode)
		{
			FeverEnd();
		}
	}

	private void FeverStart()
	{
		MissionsManager.Instance.EventReport(MissionsType.TimesEnteredFever, 1);

		IsFeverMode = true;
		// Tweens the dial from its current value up to 1 over 0.5 seconds; FeverEnd stops this
		// tween by its name.
		iTween.ValueTo(gameObject, iTween.Hash(
			"name", "FeverStart",
			"from", feverDial,
			"to", 1f,
			"time", .5f,
			"easetype", iTween.EaseType.easeOutCirc,
			"onupdate", "OnFeverDialChange",
			"oncomplete", "OnFeverDialComplete"));
		car.UpdateCarTrailColor(RoadFactory.Instance.GetCurrentLevelColor());
		car.SetPerfectCar();
	}

	private void FeverEnd()
	{
		// Stops the fever start tween before the dial moves back to 0.
		iTween.StopByName(gameObject, "FeverStart");
		IsFeverMode = false;
		iTween.ValueTo(gameObject, iTween.Hash(
			"name", "FeverEnd",
			"from", feverDial,
			"to", 0f,
			"time", .5f,
			"easetype", iTween.EaseType.easeOutCirc,
			"onupdate", "OnFeverDialChange"));

		car.SetNormalCar();
	}

	/// <summary>
	/// Called on every tween step: the dial blends the trail colour from TireTrailMin to the level
	/// colour and the trail length from CarTrailMin to CarTrailMax, so with a minimum of 0 and a
	/// maximum of 2, a dial of 0.5 gives length 1.
	/// </summary>
	private void OnFeverDialChange(float val)
	{
		feverDial = val;

		var color = Color.Lerp(GameSettings.TireTrailMin, RoadFactory.Instance.GetCurrentLevelColor(), val);
		car.CurrentTrailColor = color;
		car.UpdateTireTrailColors(color);
		var lenght = Mathf.Lerp(GameSettings.CarTrailMin, GameSettings.CarTrailMax, val);
		car.UpdateCarTrailLength(lenght);
		RoadFactory.Instance.HandlePerfectRoads();
		RoadFactory.Instance.SetBackgroundColor();
	}

	/// <summary>
	/// Applies the stored dial once, as OnFeverDialChange does but without the background update;
	/// Start uses it to set the initial trails.
	/// </summary>
	public void UpdateFeverValues()
	{
		var color = Color.Lerp(GameSettings.TireTrailMin, RoadFactory.Instance.GetCurrentLevelColor(), feverDial);
		car.CurrentTrailColor = color;
		car.UpdateTireTrailColors(color);
		var lenght = Mathf.Lerp(GameSettings.CarTrailMin, GameSettings.CarTrailMax, feverDial);
		car.UpdateCarTrailLength(lenght);
		RoadFactory.Instance.HandlePerfectRoads();
	}

	bool CheckShowVIPPopup()
	{
		if (PurchaseManager.Instance.IsSubActive)
		{
			return false;
		}

		var active = false;

		//new User
		if (CarUserDataManager.Instance.WillShowVIPPopup)
		{
			if (CarUserDataManager.Instance.IsNewUser)
			{
				// Post-increment compares the old value: for a new user the popup opens on the
				// sixth check (values 0 to 4 fail, 5 passes), for other users on the second check.
				// The counter is not reset here.
				if (CarUserDataManager.Instance.ShowVIPPopupGameCounter++ > 4)
				{
					active = true;
				}
			}
			else if (CarUserDataManager.Instance.ShowVIPPopupGameCounter++ > 0)
			{
				active = true;
			}
		}
		else if (CarUserDataManager.Instance.WillShowRoutineVIPPopup)
		{
			if (CarUserDataManager.Instance.ShowVIPPopupGameCounter++ > 4)
			{
				active = true;
			}
		}

		if (active)
		{
			// When the popup closes, a subscription that is now active sets WillShowVIPMarket.
			OpenVIPPurchaseMenu((p) =>
			{
				if (PurchaseManager.Instance.IsSubActive)
				{
					CarUserDataManager.Instance.WillShowVIPMarket = true;
				}
			});
		}
		return active;
	}

	public bool CheckShowNativeReview()
	{
		// Strictly greater: with PlayCountToShowReview at 2, the prompt comes once GameCount
		// reaches 3, and never on the initial load.
		if (GameCount > GameSettings.PlayCountToShowReview && !CarLoadingManager.Instance.IsInitialLoad)
		{
			RequestReview(true);
			GameCount = 0;
			return true;
		}

		return false;
	}

	public Car CurrentCar => car;

	public void RequestReview(bool isAuto = false)
	{
		if (!isAuto)
		{
			Application.OpenURL("market://details?id=com.example.app");
		}
	}

	public void OpenVIPPurchaseMenu(UnityAction<PopupBase> onClose = null)
	{
		// A new popup is created from the template on each call; the close handler is attached
		// before Show, and Init runs after Show.
		var p = Instantiate(vipPopupTemplate);
		if (onClose != null)
		{
			p.OnClose += onClose;
		}
		PopupManager.Instance.Show(p, 0f);
		p.Init();
	}
}
