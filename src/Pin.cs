/*
 * Controls a pin. It tints the sprite to white when enabled and dims and desaturates it when
 * disabled, plays a scale bounce when a rope connects, and sets or clears the hinge joint's
 * connected body to hold a car. Start disables the pin, so pins begin dimmed. Named tweens let the
 * colour and scale animations be stopped separately.
 */
using UnityEngine;
using GarnoNo;

public class Pin : RGMonoBehaviour {
	private void Start() {
		this.Disable();
	}
	
	public void Enable() {
		this.ChangeColor( Color.white, iTween.EaseType.easeInSine );
	}
	
	public void Disable() {
		// Keeps the current hue but sets value to 0.5 and saturation to 0.2.
		ColorHSV color = new ColorHSV( this.spriteRenderer.color );
		color.v = 0.5f;
		color.s = 0.2f;
		this.ChangeColor( color, iTween.EaseType.easeOutSine );
	}
	
	private void ChangeColor( Color color, iTween.EaseType easeType = iTween.EaseType.easeInSine ) {
		// Stopping the previous colour tween by name means a quick Enable/Disable switch starts
		// from the current colour without touching the scale tween.
		iTween.StopByName( base.gameObject, "PinHighlightAnim" );
		iTween.ValueTo( base.gameObject, new System.Collections.Hashtable {
			{
				"name",
				"PinHighlightAnim"
			},
			{
				"from",
				this.spriteRenderer.color
			},
			{
				"to",
				color
			},
			{
				"time",
				0.12f
			},
			{
				"easetype",
				easeType
			},
			{
				"onUpdate",
				"UpdateColor"
			}
		} );
	}
	
	private void UpdateColor( Color newColor ) {
		this.spriteRenderer.color = newColor;
	}
	
	public void RopeConnected() {
		iTween.StopByName( base.gameObject, "PinConnectionAnimation" );
		// Jumps to 1.2x, then springs back to 1 on x and y over 1 s.
		base.gameObject.transform.localScale = Vector3.one * 1.2f;
		iTween.ScaleTo( base.gameObject, new System.Collections.Hashtable {
			{
				"name",
				"PinConnectionAnimation"
			},
			{
				"x",
				1f
			},
			{
				"y",
				1f
			},
			{
				"time",
				1f
			},
			{
				"easetype",
				iTween.EaseType.easeOutElastic
			}
		} );
	}
	
	public void AttachToJoint( Rigidbody2D carBody ) {
		this.pinJoint.connectedBody = carBody;
	}
	
	public void DetachFromJoint() {
		this.pinJoint.connectedBody = null;
	}
	
	[SerializeField]
	private HingeJoint2D pinJoint;
}
