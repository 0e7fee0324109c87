/*
 * Sets up one daily-reward tile. It shows the ruby amount, doubled while the purchase manager
 * reports an active subscription, and drives the tile animator from the reward state. Tiles with a
 * car group switch between the amount display and a car picture, depending on how many cars have
 * been claimed.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using GarnoNo;

public class DailyRewardButton : RGMonoBehaviour {
	public Transform RubyPos {
		get {
			return this.rubyIcon.transform;
		}
	}
	
	/// <summary>
	/// A claimedCars of 0, 1 or 2 picks DailyCarImages at that index. The default 3, or any other
	/// value, shows the amount. For example, 50 with an active subscription displays "+100".
	/// </summary>
	public void Initialize( int amount, DailyRewardState state, int claimedCars = 3 ) {
		amount *= ( !MonoSingleton<PurchaseManager>.Instance.IsSubActive ? 1 : 2 );
		this.amountText.text = string.Format( "+{0}", amount.ToString() );
		// The State integer is set before OnStateChange fires, so the triggered transition reads
		// the new state.
		this.animator.SetInteger( "State", (int)state );
		this.animator.SetTrigger( "OnStateChange" );
		// Tiles without a car group skip the switch and leave amountGroup as it already was.
		if ( this.carGroup != null ) {
			switch ( claimedCars ) {
			default:
				this.amountGroup.SetActive( true );
				this.carGroup.SetActive( false );
				break;
			case 0:
				this.amountGroup.SetActive( false );
				this.carGroup.SetActive( true );
				// The shadow and the car image are given the same sprite.
				this.carShadow.sprite = ( this.carImage.sprite = MonoSingleton<DailyRewardsManager>.Instance.DailyCarImages[0] );
				break;
			case 1:
				this.amountGroup.SetActive( false );
				this.carGroup.SetActive( true );
				this.carShadow.sprite = ( this.carImage.sprite = MonoSingleton<DailyRewardsManager>.Instance.DailyCarImages[1] );
				break;
			case 2:
				this.amountGroup.SetActive( false );
				this.carGroup.SetActive( true );
				this.carShadow.sprite = ( this.carImage.sprite = MonoSingleton<DailyRewardsManager>.Instance.DailyCarImages[2] );
				break;
			}
		}
	}
	
	[SerializeField]
	private TextMeshProUGUI amountText;
	
	[SerializeField]
	private int rewardDay;
	
	[SerializeField]
	private GameObject amountGroup;
	
	[SerializeField]
	private GameObject carGroup;
	
	[SerializeField]
	private Image carImage;
	
	[SerializeField]
	private Image carShadow;
	
	[SerializeField]
	private Image rubyIcon;
}
