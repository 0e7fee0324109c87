/*
 * Loading manager that turns off touch-to-mouse simulation at Init and keeps IsInitialLoad true
 * only until the first LoadScene call.
 */
using UnityEngine;
using GarnoNo;

public class CarLoadingManager : LoadingManager
{
    [HideInInspector]
    public bool IsInitialLoad;

    public static CarLoadingManager Instance
    {
        // Null when the LoadingManager singleton is not a CarLoadingManager, because of the as
        // cast.
        get
        {
            return MonoSingleton<LoadingManager>.Instance as CarLoadingManager;
        }
    }

    public override void Init()
    {
        Input.simulateMouseWithTouches = false;
        IsInitialLoad = true;
        base.Init();
    }

    public override void LoadScene(string name)
    {
        IsInitialLoad = false;
        base.LoadScene(name);
    }
}
