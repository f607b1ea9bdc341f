/*
 * Fades a shared background canvas in and out. FadeIn and FadeOut only set flags, and Update does
 * the fading each frame. It moves FadeValue between 0 and FadeTime and maps it onto CanvasGroup
 * alpha. The canvas is switched on when a fade-in starts and off once a fade-out reaches zero.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class UiBackground : MonoBehaviour
{
    public static UiBackground Instance { get; private set; }

    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public Canvas Canvas;
    public CanvasGroup CanvasGroup;

    public bool IsFadingIn { get; private set; }
    public bool IsFadingOut { get; private set; }

    public float FadeTime = 0.25f;

    /// <summary>
    /// Seconds of fade built up so far, kept within 0..FadeTime. It starts at 0, so the first
    /// fade-in rises from fully transparent.
    /// </summary>
    private float FadeValue;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        
    }

    private void Update()
    {
        UpdateBackground();
    }

    private void UpdateBackground()
    {
        // The end of a fade-out deactivates the canvas, so it has to be switched back on before a
        // fade-in can be seen.
        if (IsFadingIn && Canvas.gameObject.activeSelf == false)
        {
            Canvas.gameObject.SetActive(true);
        }

        if (IsFadingIn || IsFadingOut)
        {
            if (IsFadingIn)
                FadeValue += Time.deltaTime;
            else if (IsFadingOut)
                FadeValue -= Time.deltaTime;

            // With FadeTime 0.25 and 0.1 s of fade-in so far, FadeValue is 0.1 and alpha is 0.4.
            FadeValue = Mathf.Clamp(FadeValue, 0, FadeTime);
            CanvasGroup.alpha = FadeValue / FadeTime;
        }

        if (IsFadingIn && CanvasGroup.alpha >= 1)
        {
            IsFadingIn = false;
        }

        // The canvas stays active for the whole fade-out and is switched off only once alpha has
        // reached 0.
        if (IsFadingOut && CanvasGroup.alpha <= 0 && Canvas.gameObject.activeSelf == true)
        {
            Canvas.gameObject.SetActive(false);
            IsFadingOut = false;
        }
    }

    public void FadeIn()
    {
        // The flags exclude each other. Switching direction mid-fade reverses from the current
        // FadeValue instead of restarting.
        IsFadingIn = true;
        IsFadingOut = false;
    }

    public void FadeOut()
    {
        IsFadingOut = true;
        IsFadingIn = false;
    }
}
