/*
 * Runs the daily-rewards popup. Initialize plays the popup sound, shrinks every reward tile and
 * the claim button to zero, pops them back in with staggered scale tweens, and records the claimed
 * day. Pressing OK starts ClaimRoutine. On day 4 with fewer than three cars claimed, it shows that
 * car in an unlock panel and animates it before closing. Otherwise it disables the claim button
 * and closes at once. Both paths notify DailyRewardsManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GarnoNo;
using GarnoNo.Popup;

public class DailyRewardsPopup : PopupBase {
	public void Initialize( int claimedDay ) {
		SoundManager.PlaySound( AudioTypes.Popup );
		// The tiles start at 0.5 s, each 0.1 s after the last, and the claim button follows two
		// steps later. With three tiles they start at 0.5, 0.6 and 0.7 s, and the claim button
		// starts at 1.0 s.
		float delayStep = 0.1f;
		float delay = 0.5f;
		this.claimButton.transform.localScale = Vector3.zero;
		this.claimButton.interactable = true;
		foreach ( DailyRewardButton dailyRewardButton in this.buttons ) {
			// Stopping any running tween first keeps a leftover tween from fighting the reset to
			// zero scale when the popup reopens.
			iTween.Stop( dailyRewardButton.gameObject );
			dailyRewardButton.transform.localScale = Vector3.zero;
			iTween.ScaleTo( dailyRewardButton.gameObject, iTween.Hash( new object[] {
				"scale",
				Vector3.one,
				"time",
				0.25f,
				"delay",
				delay,
				"easetype",
				iTween.EaseType.easeOutBack
			}) );
			delay += delayStep;
		}
		delay += delayStep * 2f;
		iTween.ScaleTo( this.claimButton.gameObject, iTween.Hash( new object[] {
			"scale",
			Vector3.one,
			"time",
			0.25f,
			"delay",
			delay,
			"easetype",
			iTween.EaseType.easeOutBack
		}) );
		this.claimedDay = claimedDay;
	}
	
	private void OnClaimButtonValueUpdate( float val ) {
		// Maps val 0..1 to HSV brightness 1..0.5, so val 0.5 gives 0.75. Hue and saturation are
		// kept.
		float brightness = Mathf.Lerp( 1f, 0.5f, val );
		ColorHSV color = new ColorHSV( this.claimButton.targetGraphic.color );
		color.v = brightness;
		this.claimButton.targetGraphic.color = color;
	}
	
	public List<DailyRewardButton> GetButtons() {
		return this.buttons;
	}
	
	public void OKButtonPressed() {
		SoundManager.PlaySound( AudioTypes.DailyClaim );
		base.StartCoroutine( this.ClaimRoutine() );
	}
	
	private IEnumerator ClaimRoutine() {
		int claimedCars = MonoSingleton<DailyRewardsManager>.Instance.ClaimedCars;
		// The image index equals the number of cars already claimed, so with one claimed the
		// second car image is shown.
		if ( this.claimedDay == 4 && claimedCars < 3 ) {
			this.CarClaimShadow.sprite = ( this.CarClaimImage.sprite = MonoSingleton<DailyRewardsManager>.Instance.DailyCarImages[claimedCars] );
			base.StartCoroutine( this.CarClaimRoutine() );
		} else {
			this.claimButton.interactable = false;
			base.Close( 0f );
		}
		// This runs after either branch, so the manager is notified whether or not the car
		// animation plays. CarClaimRoutine runs as its own coroutine and does not delay this call.
		MonoSingleton<DailyRewardsManager>.Instance.DailyRewardButtonPressed();
		yield return null;
	}
	
	/// <summary>
	/// The car grows to 1.5x over 2 s while the text pops in over 0.5 s. The unlock sound plays at
	/// 0.5 s. At 2.5 s both shrink over 0.5 s as the popup closes after a 0.5 s delay.
	/// </summary>
	private IEnumerator CarClaimRoutine() {
		this.rewardPanel.SetActive( false );
		this.carUnlockedPanel.SetActive( true );
		this.carGroup.transform.localScale = ( this.carUnlockedText.transform.localScale = Vector3.zero );
		iTween.ScaleTo( this.carGroup, iTween.Hash( new object[] {
			"scale",
			Vector3.one * 1.5f,
			"time",
			2f,
			"easetype",
			iTween.EaseType.easeOutExpo
		}) );
		iTween.ScaleTo( this.carUnlockedText, iTween.Hash( new object[] {
			"scale",
			Vector3.one,
			"time",
			0.5f,
			"easetype",
			iTween.EaseType.easeOutBack
		}) );
		yield return new WaitForSeconds( 0.5f );
		SoundManager.PlaySound( AudioTypes.DailyCarUnlock );
		yield return new WaitForSeconds( 2f );
		iTween.ScaleTo( this.carGroup, iTween.Hash( new object[] {
			"scale",
			Vector3.zero,
			"time",
			0.5f,
			"easetype",
			iTween.EaseType.easeInBack
		}) );
		iTween.ScaleTo( this.carUnlockedText, iTween.Hash( new object[] {
			"scale",
			Vector3.zero,
			"time",
			0.5f,
			"easetype",
			iTween.EaseType.easeInBack
		}) );
		base.Close( 0.5f );
	}
	
	[SerializeField]
	private List<DailyRewardButton> buttons;
	
	[SerializeField]
	private Button claimButton;
	
	[SerializeField]
	private GameObject rewardPanel;
	
	[SerializeField]
	private GameObject carUnlockedPanel;
	
	[SerializeField]
	private GameObject carGroup;
	
	[SerializeField]
	private GameObject carUnlockedText;
	
	[SerializeField]
	private Image CarClaimImage;
	
	[SerializeField]
	private Image CarClaimShadow;
	
	/// <summary>
	/// Set by Initialize and read by ClaimRoutine to detect day 4.
	/// </summary>
	public int claimedDay;
}
