using UnityEngine;

[ExecuteInEditMode]
public class RatioFitter : MonoBehaviour
{
    public enum AdjustMethod
    {
        Rect,
        Scale
    }

    public AdjustMethod Method;

    void Start()
    {
        AdjustCamera();
    }

#if UNITY_EDITOR
    void Update()
    {
        AdjustCamera();
    }
#endif

    private void AdjustCamera()
    {
        switch (Method)
        {
            case AdjustMethod.Rect:
                AdjustCameraRect();
                break;

            case AdjustMethod.Scale:
                AdjustCameraSize();
                break;
        }
    }

    void AdjustCameraSize()
    {
        float targetRatio = 9.0f / 16.0f;
        float orthographicSizeV9 = 5.12f;
        float screenRatio = (float)Screen.width / (float)Screen.height;
        float orthographicSize = targetRatio * orthographicSizeV9 / screenRatio;
        if (targetRatio < screenRatio)
        {
            orthographicSize = orthographicSizeV9;
        }

        Camera camera = GetComponent<Camera>();
        camera.orthographicSize = orthographicSize;
    }

    void AdjustCameraRect()
    {
        // set the desired aspect ratio (hard-coded for 9:16)
        float targetaspect = 9.0f / 16.0f;

        // determine the game window's current aspect ratio
        float windowaspect = (float)Screen.width / (float)Screen.height;

        // obtain camera component so we can modify its viewport
        Camera camera = GetComponent<Camera>();

        // reset to fill screen perfectly
        camera.rect = new Rect(0, 0, 1, 1);

        if (windowaspect > targetaspect)
        {
            return;
        }

        // if scaled height is less than current height, add letterbox
        if (windowaspect < targetaspect)
        {
            // current viewport width should be scaled by this amount
            float scalewidth = windowaspect / targetaspect;

            // assign our new input rectangle for this camera
            Rect rect = camera.rect;
            rect.width = 1;
            rect.height = scalewidth;
            rect.x = 0;
            rect.y = (1 - scalewidth) / 2.0f;
            camera.rect = rect;
        }
        else // add pillarbox
        {
            // current viewport width should be scaled by this amount
            float scalewidth = 1.0f / (windowaspect / targetaspect);

            // assign our new input rectangle for this camera
            Rect rect = camera.rect;
            rect.width = scalewidth;
            rect.height = 1;
            rect.x = (1 - scalewidth) / 2.0f;
            rect.y = 0;
            camera.rect = rect;
        }
    }
}
