/*
 * Zooms an orthographic camera by tweening its size. Each public method starts a value tween from
 * the camera's current size to a target, and the tween calls OnCameraSizeUpdate by name on each
 * update to write the value into the camera. TransitionStart widens to 10.5 over one second,
 * throws a Perfect comment and refreshes fever values; TransitionEnd narrows back to 8.5.
 */
using System.Collections;
using GarnoNo;

public class LevelChangerUIHandler : RGMonoBehaviour
{
    [UnityEngine.SerializeField] private UnityEngine.Camera currentCamera;
    
    public void TransitionStart()
    {
        // Without a camera the method returns at once, so the comment and fever update below are
        // skipped too.
        if(currentCamera == null) { return; }
        
        Hashtable hash = new Hashtable();
        hash.Add("from", currentCamera.orthographicSize);
        hash.Add("to", 10.5f);
        hash.Add("time", 1f);
        hash.Add("easetype", iTween.EaseType.easeOutSine);
        // The callback is looked up by this name, so renaming OnCameraSizeUpdate stops every zoom
        // from reaching the camera.
        hash.Add("onUpdate", "OnCameraSizeUpdate");
        GarnoNo.iTween.ValueTo(gameObject, hash);
        
        if(ThrowCommentHandler.Instance) { ThrowCommentHandler.Instance.CommentThrow(ThrowComment.Perfect, string.Empty); }
        
        GameManager.Instance.UpdateFeverValues();
    }
    public void TransitionEnd()
    {
        if(currentCamera == null) { return; }
        
        Hashtable hash = new Hashtable();
        hash.Add("from", currentCamera.orthographicSize);
        hash.Add("to", 8.5f);
        hash.Add("time", 1f);
        hash.Add("easetype", iTween.EaseType.easeInSine);
        hash.Add("onUpdate", "OnCameraSizeUpdate");
        GarnoNo.iTween.ValueTo(gameObject, hash);
    }
    public void AnimateToZoom(float size)
    {
        if(currentCamera == null) { return; }
        
        // Stopping tweens on this object first keeps an earlier zoom from writing sizes alongside
        // this one.
        GarnoNo.iTween.Stop(this.gameObject);
        
        Hashtable hash = new Hashtable();
        hash.Add("from", currentCamera.orthographicSize);
        hash.Add("to", size);
        hash.Add("time", 2f);
        hash.Add("easetype", iTween.EaseType.easeOutSine);
        hash.Add("onUpdate", "OnCameraSizeUpdate");
        GarnoNo.iTween.ValueTo(gameObject, hash);
    }
    private void OnCameraSizeUpdate(float size)
    {
        if(currentCamera == null) { return; }
        
        currentCamera.orthographicSize = size;
    }
}
