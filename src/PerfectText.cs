/*
 * Shows the perfect-streak label. It writes the next streak count, sets full opacity and zero
 * scale, scales the label up to ScaleSize, and once scaling completes fades it out over 0.75 s.
 */
using UnityEngine;
using TMPro;
using GarnoNo;

public class PerfectText : RGMonoBehaviour {
	private TextMeshProUGUI text {
		get {
			// Fetches the component on first use and caches it.
			return this._text ?? (this._text = base.GetComponent<TextMeshProUGUI>());
		}
	}
	
	public void ShowRoutine() {
		// A PerfectStreak of 2 shows "perfect x3", with the "x" at 80% size.
		this.text.text = string.Format( "perfect <size=80%>x<size=100%>{0}", MonoSingleton<GameManager>.Instance.PerfectStreak + 1 );
		iTween.Stop( base.gameObject );
		base.transform.localScale = Vector3.zero;
		this.OnFadeUpdate( 0f );
		iTween.ScaleTo( base.gameObject, iTween.Hash( new object[] {
			"scale",
			Vector3.one * this.ScaleSize,
			"time",
			0.25f,
			"easetype",
			iTween.EaseType.easeOutBack,
			"oncomplete",
			"OnScaleComplete"
		}) );
	}
	
	private void OnScaleComplete() {
		iTween.ValueTo( base.gameObject, iTween.Hash( new object[] {
			"from",
			0f,
			"to",
			1f,
			"time",
			0.75f,
			"easetype",
			iTween.EaseType.easeInCirc,
			"onupdate",
			"OnFadeUpdate"
		}) );
	}
	
	private void OnFadeUpdate( float val ) {
		// InverseLerp(1, 0, val) gives alpha 1 at val 0 and 0 at val 1, so the call in ShowRoutine
		// makes the text opaque.
		float a = Mathf.InverseLerp( 1f, 0f, val );
		this.text.color = this.text.color.ChangeAlpha( a );
	}
	
	private TextMeshProUGUI _text;
	
	public float ScaleSize = 1f;
}
