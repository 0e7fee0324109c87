using GarnoNo;
using UnityEngine;

/// <summary>
/// Sits on the main camera and sets its background colour, at once or through a one-second tween.
/// </summary>
public class BackgroundHandler : MonoBehaviour
{
    private Camera _cam;
    private Camera cam { get { return _cam ?? (_cam = GetComponent<Camera>()); } }

    public void ChangeBackgroundColor(Color color, bool animate)
    {
        // A running change is stopped so it does not overwrite the new colour.
        iTween.StopByName(gameObject, "BackgroundColor");
        if (!animate)
        {
            cam.backgroundColor = color;
            return;
        }

        iTween.ValueTo(gameObject, iTween.Hash(
            "name", "BackgroundColor",
            "from", cam.backgroundColor,
            "to", color,
            "time", 1f,
            "easetype", iTween.EaseType.linear,
            "onupdate", "OnColorUpdate"));
    }

    private void OnColorUpdate(Color color)
    {
        cam.backgroundColor = color;
    }
}
