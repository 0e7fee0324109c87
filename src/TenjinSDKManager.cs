/*
 * Gets an instance from Tenjin.getInstance and calls Connect when the object starts, and again
 * each time the application resumes from pause; pausing does nothing.
 */
using GarnoNo;

using UnityEngine;


public class TenjinSDKManager : MonoSingleton<TenjinSDKManager> {

    [HideInInspector]
    public BaseTenjin BaseTenjin;

    private void Start() {
        BaseTenjin = Tenjin.getInstance("---");
        BaseTenjin.Connect();
    }

    void OnApplicationPause(bool pauseStatus) {
        if (pauseStatus) {
        } else {
            BaseTenjin = Tenjin.getInstance("---");
            BaseTenjin.Connect();
        }
    }

}
