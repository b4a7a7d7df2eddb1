/*
 * Sets the attached camera's render depth to the integer value of baseCameraDepth plus addDepth,
 * reapplied each time the component is enabled.
 */
using UnityEngine;
using Global;

public class CameraDepth : MonoBehaviour
{

    public Global.CAMERA_DEPTH baseCameraDepth = Global.CAMERA_DEPTH.UI;

    public short addDepth;

    Camera thisCamera;
    public Camera GetCamera
    {
        get
        {
            // The Camera lookup is cached; SetDepth does nothing if no Camera is attached.
            if (thisCamera == null)
            {
                thisCamera = GetComponent<Camera>();
            }
            return thisCamera;
        }
    }

    void OnEnable()
    {
        SetDepth();
    }

    public void SetDepth()
    {
        if (GetCamera != null)
        {
            GetCamera.depth = (float)((int)baseCameraDepth + addDepth);
        }
    }
}
