/*
 * Holds a PointIndexText reference and a flag set in the inspector.
 */
using UnityEngine;

public class PointCollider : MonoBehaviour {
	public PointIndexText PointIndex;
	
	public bool IsSortChanger;
}
