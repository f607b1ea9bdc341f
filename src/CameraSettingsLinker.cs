/*
 * Copies the HDR and MSAA choices from the static Settings onto this camera, polling every fixed
 * step and writing only when a value differs.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraSettingsLinker : MonoBehaviour
{
    private Camera Camera;

    private void Start()
    {
        Camera = GetComponent<Camera>();
    }

    private void FixedUpdate()
    {
        if (Settings.Hdr != Camera.allowHDR)
        {
            Camera.allowHDR = Settings.Hdr;
        }

        if (Settings.Antialiasing != Camera.allowMSAA)
        {
            Camera.allowMSAA = Settings.Antialiasing;
        }
    }
}
