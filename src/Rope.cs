using UnityEngine;

/// <summary>
/// The line from the car to the pin it is roped to. It sits on a child of the car at the car's
/// anchor, so its own position is the car end of the line.
/// </summary>
[RequireComponent(typeof(LineRenderer))]
public class Rope : MonoBehaviour
{
    private LineRenderer _line;
    private LineRenderer line { get { return _line ?? (_line = GetComponent<LineRenderer>()); } }

    public void CalculateForPin(Pin pin, bool isNewConnection)
    {
        line.enabled = true;
        line.positionCount = 2;
        line.SetPosition(0, transform.position);
        line.SetPosition(1, pin.transform.position);
        if (isNewConnection)
        {
            pin.RopeConnected();
        }
    }

    public void Hide()
    {
        line.enabled = false;
    }

    public void ChangeSortingLayer(string sortingLayer)
    {
        line.sortingLayerName = sortingLayer;
    }
}
