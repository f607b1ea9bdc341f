/*
 * Keeps a camera shaking continuously by starting a new shake with fixed settings each time the
 * previous one starts fading out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EZCameraShake;

public class HandheldCameraShake : MonoBehaviour
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public CameraShaker CameraShaker;

    void Start()
    {
        StartCoroutine( SustainedShake() );
    }

    void Update()
    {
    }

    private IEnumerator SustainedShake()
    {
        while (true)
        {
            var currentShake = GetShake();
            currentShake = CameraShaker.Shake(currentShake);
            // Waits until the shake is fading out rather than until it is inactive, so the next
            // shake begins during the fade.
            while (currentShake.CurrentState != CameraShakeState.FadingOut && currentShake.CurrentState != CameraShakeState.Inactive)
            {
                yield return null;
            }

            yield return null;
        }
    }

    private CameraShakeInstance GetShake()
    {
        return new CameraShakeInstance(0.125f, 0.125f, 10f, 5f)
        {
            PositionInfluence = new Vector3(0.5f, 0.5f, 0.25f),
            RotationInfluence = new Vector3(1f, 0.5f, 0.5f)
        };
    }
}
