/*
 * Makes a model's two eyes blink at random intervals between BlinkTimeMin and BlinkTimeMax seconds
 * by squashing their height and stretching their depth. A countdown starts each blink. During a
 * blink, CurrentBlinkCompression falls from 1 to BlinkCompression and then rises back, and the
 * blink ends once it passes 1.
 */
using UnityEngine;

public class ClownBehaviour : MonoBehaviour
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public GameObject ModelRoot;

    public GameObject RightEye;
    public GameObject LeftEye;
    
    public float BlinkTimeMin = 5;
    public float BlinkTimeMax = 10;
    public float BlinkCompression = 0.5f;
    public float BlinkSpeed = 1;

    [Header(EditorAttentionHeaders.ForWatchingPurposes)]
    public float BlinkTime;

    public float CurrentBlinkTime;
    public float CurrentBlinkCompression = 1;
    public float BlinkCompressionDirection = -1;

    public bool Blinking;

    private Vector3 OriginalRightEyeScale;
    private Vector3 OriginalLeftEyeScale;

    void Start()
    {
        BlinkTime = Random.Range(BlinkTimeMin, BlinkTimeMax);

        OriginalRightEyeScale = RightEye.transform.localScale;
        OriginalLeftEyeScale = LeftEye.transform.localScale;
    }

    void Update()
    {
        // The next interval is drawn as the blink starts, but the countdown pauses until the blink
        // ends.
        if (BlinkTime <= 0)
        {
            Blinking = true;
            BlinkTime = Random.Range(BlinkTimeMin, BlinkTimeMax);
        }

        if (Blinking == false)
        {
            BlinkTime -= Time.deltaTime;
        }

        if (Blinking)
        {
            CurrentBlinkCompression += Time.deltaTime * BlinkSpeed * BlinkCompressionDirection;
            // The direction flips at the bottom to reopen the eye and again above 1, ready for the
            // next blink; with BlinkSpeed 1 and BlinkCompression 0.5, a full blink takes about one
            // second.
            if (CurrentBlinkCompression <= BlinkCompression || CurrentBlinkCompression > 1)
            {
                BlinkCompressionDirection *= -1;
            }

            if (CurrentBlinkCompression > 1)
            {
                Blinking = false;
            }

            CurrentBlinkCompression = Mathf.Clamp(CurrentBlinkCompression, BlinkCompression, 1);
            
            var rightScale = OriginalRightEyeScale;
            rightScale.y *= CurrentBlinkCompression;
            // Depth grows by as much as height shrinks: compression 0.5 gives y times 0.5 and z
            // times 1.5.
            rightScale.z *= 1 + (1 - CurrentBlinkCompression);
            RightEye.transform.localScale = rightScale;

            var leftScale = OriginalLeftEyeScale;
            leftScale.y *= CurrentBlinkCompression;
            leftScale.z *= 1 + (1 - CurrentBlinkCompression);
            LeftEye.transform.localScale = leftScale;
        }
    }
}
