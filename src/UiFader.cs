/*
 * Fades a CanvasGroup's alpha in and out over fixed durations and can fade out on its own after
 * staying fully visible for StayTime seconds. FadeIn and FadeOut only set flags, and Update does
 * the work. FadeValue holds the seconds elapsed toward the current duration, and alpha is
 * FadeValue divided by that duration. The group's object is activated when a fade-in starts and
 * deactivated when a fade-out ends.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UiFader : MonoBehaviour
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public CanvasGroup CanvasGroup;

    public float FadeInTime = 0.25f;
    public float FadeOutTime = 0.25f;
    /// <summary>
    /// A negative value disables the automatic fade-out; zero fades out as soon as alpha reaches 1.
    /// </summary>
    public float StayTime = -1;

    public bool IsFadingIn { get; private set; }
    public bool IsFadingOut { get; private set; }

    private float FadeValue;
    private float StayValue;
    /// <summary>
    /// Set when the direction reverses mid-fade, so the next Update turns the current alpha into
    /// elapsed seconds for the new direction without a jump.
    /// </summary>
    private bool Switched = false;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        UpdateBackground();
    }

    private void UpdateBackground()
    {
        if (IsFadingIn && !CanvasGroup.gameObject.activeSelf)
        {
            CanvasGroup.gameObject.SetActive(true);
        }

        if (IsFadingIn || IsFadingOut)
        {
            float fadeValueMax = 0;
            if (IsFadingIn)
            {
                if (Switched)
                {
                    // Alpha 0.6 with FadeInTime 0.25 gives 0.15 s, leaving 0.1 s to reach full.
                    FadeValue = CanvasGroup.alpha * FadeInTime;
                    Switched = false;
                }
                FadeValue += Time.deltaTime;
                fadeValueMax = FadeInTime;
            }
            else if (IsFadingOut)
            {
                if (Switched)
                {
                    FadeValue = CanvasGroup.alpha * FadeOutTime;
                    Switched = false;
                }
                FadeValue -= Time.deltaTime;
                fadeValueMax = FadeOutTime;
            }

            // The clamp keeps alpha within 0 to 1 when a frame overshoots, and makes a finished
            // fade-in give exactly 1 for the checks below.
            FadeValue = Mathf.Clamp(FadeValue, 0, fadeValueMax);

            CanvasGroup.alpha = FadeValue / fadeValueMax;
        }

        if (IsFadingIn && CanvasGroup.alpha >= 1)
        {
            IsFadingIn = false;
            StayValue = 0;
        }

        if (IsFadingOut && CanvasGroup.alpha <= 0 && CanvasGroup.gameObject.activeSelf)
        {
            CanvasGroup.gameObject.SetActive(false);
            IsFadingOut = false;
        }

        if (!IsFadingIn && !IsFadingOut && CanvasGroup.alpha == 1 && StayTime >= 0)
        {
            StayValue += Time.deltaTime;
            StayValue = Mathf.Clamp(StayValue, 0, StayTime);

            if (StayValue >= StayTime)
            {
                FadeOut();
            }
        }
    }

    public void FadeIn()
    {
        if (!gameObject.activeSelf)
        {
            // Activating this object lets Update run; the CanvasGroup's own object is activated in
            // Update.
            gameObject.SetActive(true);
        }
        if (IsFadingOut)
        {
            Switched = true;
        }
        IsFadingIn = true;
        IsFadingOut = false;
    }

    public void FadeOut()
    {
        if (IsFadingIn)
        {
            Switched = true;
        }
        else
        {
            if (!Switched && !IsFadingOut)
            {
                // A fresh fade-out from rest starts at the full duration, so alpha steps down from
                // 1; an ongoing fade-out keeps its progress.
                FadeValue = FadeOutTime;
            }
        }
        IsFadingOut = true;
        IsFadingIn = false;
    }
}
