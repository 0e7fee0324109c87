/*
 * Shows a point's number on a TextMeshPro label. Setting Index rewrites the text. LightText makes
 * the label opaque and pops it from 1.25x back to its previous scale over 0.25 s.
 */
using System;
using UnityEngine;
using TMPro;
using GarnoNo;

public class PointIndexText : RGMonoBehaviour {
	public int Index {
		get {
			return this.index;
		}
		set {
			this.index = value;
			this.text.text = this.index.ToString();
		}
	}
	
	private void Awake() {
		this.initialAlpha = this.text.color.a;
	}
	
	public void Reset() {
		iTween.Stop( base.gameObject );
	}
	
	public void SetColor( Color color ) {
		this.text.color = color;
	}
	
	public void LightText() {
		iTween.Stop( base.gameObject );
		this.text.color = this.text.color.ChangeAlpha( 1f );
		// The scale is captured before enlarging so the tween returns to it. Only x and y are
		// tweened back.
		Vector3 localScale = base.transform.localScale;
		base.transform.localScale *= 1.25f;
		iTween.ScaleTo( base.gameObject, new System.Collections.Hashtable {
			{
				"x",
				localScale.x
			},
			{
				"y",
				localScale.y
			},
			{
				"time",
				0.25f
			},
			{
				"easetype",
				iTween.EaseType.easeInSine
			}
		} );
	}
	
	public void ChangeSortingLayer( string sortingLayer ) {
		// Changes the sorting layer on the text's renderer, which controls what it draws over.
		this.text.renderer.sortingLayerName = sortingLayer;
	}
	
	[SerializeField]
	private TextMeshPro text;
	
	private float initialAlpha;
	
	private int index;
}
