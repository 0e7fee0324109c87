/*
 * Bobs the logo and can fade out its image. Start loops a 3-second ping-pong move to 0.2 units
 * below the starting height. HideText tweens the image colour to the same RGB with zero alpha over
 * 0.2 seconds, and writes each step through OnColorUpdated.
 */
using GarnoNo;
using UnityEngine;
using UnityEngine.UI;

public class Logo : RGMonoBehaviour
{
    public Image sprite;
    private void Start()
    {
        var hash = new System.Collections.Hashtable
        {
            {"y", this.transform.position.y - 0.2f},
            {"time", 3f},
            {"looptype", "pingPong"},
            {"easetype", iTween.EaseType.easeInOutQuad}
        };
        iTween.MoveTo(this.gameObject, hash);
    }

    public void HideText()
    {
        var hash = new System.Collections.Hashtable
        {
            { "from", sprite.color },
            { "to", new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0)},
            {"time", 0.2f},
            {"onupdate", "OnColorUpdated"},
            {"oncomplete", "OnColorCompleted"}
        };
            
        iTween.ValueTo(this.gameObject, hash);
    }

    private void OnColorUpdated(Color color)
    {
        sprite.color = color;
    }
}
