/*
 * Tweens the image colour to yellow on Light and back to the colour captured at Start on Dim, each
 * over 0.5 s, sending every step to OnColorUpdate. Both stop running tweens first, so a later call
 * continues from the current mid-fade colour.
 */
using UnityEngine;

public class PerfectLightHandler : GarnoNo.RGMonoBehaviour {
	private Color initialColor;
	
	void Start() {
		this.initialColor = this.image.color;
	}
	
	public void Light() {
		GarnoNo.iTween.Stop( base.gameObject );
		GarnoNo.iTween.ValueTo( base.gameObject, GarnoNo.iTween.Hash( new object[] {
			"from",
			this.image.color,
			"to",
			Color.yellow,
			"time",
			0.5f,
			"easetype",
			GarnoNo.iTween.EaseType.easeOutCirc,
			"onupdate",
			"OnColorUpdate"
		}) );
	}
	
	public void Dim() {
		GarnoNo.iTween.Stop( base.gameObject );
		GarnoNo.iTween.ValueTo( base.gameObject, GarnoNo.iTween.Hash( new object[] {
			"from",
			this.image.color,
			"to",
			this.initialColor,
			"time",
			0.5f,
			"easetype",
			GarnoNo.iTween.EaseType.easeOutCirc,
			"onupdate",
			"OnColorUpdate"
		}) );
	}
	
	private void OnColorUpdate( Color col ) {
		this.image.color = col;
	}
}
