/*
 * A pooled floating label that counts up while a drift lasts. Init zeroes the value and starts
 * counting, Step moves the label to the given position and raises the number, EndDrifting fades
 * the text out over 0.5 s and deactivates the object when done, and CleanUp restores full alpha
 * for reuse.
 */
using GarnoNo;
using System.Collections;
using UnityEngine;

public class DriftingPoint : PoolableObject
{
    [SerializeField]
    private TMPro.TextMeshPro text;

    private bool isCounting;

    [SerializeField]
    private float increaseValue = 1;

    private float driftingValue;
    
    public override void CleanUp()
    {
        isCounting = false;
        OnAlphaChange(1);
    }

    public override void Init()
    {
        driftingValue = 0;
        isCounting = true;
    }

    public void Step(Vector3 position)
    {
        if (isCounting)
        {
            // The value rises only on every fifth frame and adds that one frame's delta; e.g. at
            // 60 fps with increaseValue 1 each update adds about 1, roughly 12 per second.
            if (Time.frameCount % 5 == 0)
            {
                driftingValue += Time.deltaTime * increaseValue * 60;

                text.SetText(string.Format("{0:F1}", driftingValue));
            }

            transform.position = position;
        }
    }

    public void EndDrifting()
    {
        isCounting = false;

        iTween.Stop(gameObject);
        // iTween.Stop cancels any running tween first, and the fade starts from the text's current
        // alpha.
        Hashtable propHash = new Hashtable();

        propHash.Add("from", text.color.a);
        propHash.Add("to", 0f);
        propHash.Add("time", 0.5f);
        propHash.Add("easetype", iTween.EaseType.easeInSine);
        propHash.Add("onupdate", "OnAlphaChange");
        propHash.Add("oncomplete", "OnAnimationCompleted");

        iTween.ValueTo(gameObject, propHash);
    }

    private void OnAlphaChange(float alpha)
    {
        text.color = text.color.ChangeAlpha(alpha);
    }

    private void OnAnimationCompleted()
    {
        Deactivate();
    }
}
