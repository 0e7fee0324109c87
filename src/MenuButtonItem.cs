/*
 * A menu button that slides horizontally in and out and can show a pop-in notification icon and
 * toggle its Button's interactivity. Show and Hide first stop any tween on the object, then tween
 * anchoredPosition from its current value to a target x with the same y, applying each step
 * through OnMoveButton.
 */
using GarnoNo;
using UnityEngine;
using UnityEngine.UI;

public class MenuButtonItem : RGMonoBehaviour
{
    [SerializeField]
    private GameObject notificationIcon;

    public void Show(float delay)
    {
        iTween.Stop(gameObject);
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", rectTransform.anchoredPosition,
            "to", new Vector2(0, rectTransform.anchoredPosition.y),
            "time", .2f,
            "delay", delay,
            "easetype", iTween.EaseType.easeOutBack,
            "islocal", true,
            "onupdate", "OnMoveButton"));
    }

    public void ShowNotification()
    {
        // The icon is optional, and both notification methods do nothing when it is unassigned.
        if (notificationIcon == null)
        {
            return;
        }
        
        notificationIcon.SetActive(true);
        // Stopping first stops any running tween on the icon before the pop-in scale to full size.
        iTween.Stop(notificationIcon);
        iTween.ScaleTo(notificationIcon,
            iTween.Hash("scale", Vector3.one, "time", .25f, "islocal", true, "easetype", iTween.EaseType.easeOutBack));
    }

    public void HideNotification()
    {
        if (notificationIcon == null)
        {
            return;
        }
        
        iTween.Stop(notificationIcon);
        notificationIcon.SetActive(false);
    }

    public void Hide(float delay, float destX)
    {
        iTween.Stop(gameObject);
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", rectTransform.anchoredPosition,
            "to", new Vector2(destX, rectTransform.anchoredPosition.y),
            "time", .2f,
            "delay", delay,
            "easetype", iTween.EaseType.easeInBack,
            "islocal", true,
            "onupdate", "OnMoveButton"));
    }
    
    /// <summary>
    /// iTween calls this by the name given as "onupdate", so renaming it breaks both Show and Hide.
    /// </summary>
    private void OnMoveButton(Vector2 position)
    {
        rectTransform.anchoredPosition = position;
    }

    public void DisableButton()
    {
        GetComponent<Button>().interactable = false;
    }

    public void EnableButton()
    {
        GetComponent<Button>().interactable = true;
    }
}
