using UnityEngine;

public class LoadingIndicator : GarnoNo.RGMonoBehaviour {
	void Start() {
	}
	
	// Update is called once per frame
	private void Update() {
		// Turns 600 degrees per second clockwise, independent of frame rate.
		this.image.transform.Rotate(Vector3.forward * -600f * Time.deltaTime);
	}
}
