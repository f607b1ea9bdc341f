/*
 * Drives a two-image curtain. Close fills Closer from 0 to 1, and Open empties Opener from 1 to 0,
 * each at its own speed per second. OnClose or OnOpen fires when the motion finishes. During a
 * transition IsOpen and IsClosed are both false. Open acts only from IsClosed and Close only from
 * IsOpen, so a request in the middle of a transition is ignored. SetOpenState and SetCloseState
 * jump straight to a final state. Awake starts the curtain as open.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

public class UiCurtains : MonoBehaviour
{
    public static UiCurtains Instance { get; private set; }

    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public Image Closer;
    public Image Opener;
    public CanvasGroup CanvasGroup;

    [Header(EditorAttentionHeaders.ForWatchingAndEditor)]
    public float OpenerSlideSpeed = 1f;
    public float CloserSlideSpeed = 1f;

    public bool IsOpen { get; private set; }
    public bool IsClosed { get; private set; }
    public bool Opening { get; private set; }
    public bool Closing { get; private set; }

    public event EventWithSelf<UiCurtains> OnOpen;
    public event EventWithSelf<UiCurtains> OnClose;

    private void Awake()
    {
        Instance = this;
        IsOpen = true;
    }

    private void Start()
    {
        
    }

    private void Update()
    {
        // Raycasts are blocked whenever the curtain is not fully open, including during both
        // transitions.
        if (CanvasGroup.blocksRaycasts != !IsOpen)
            CanvasGroup.blocksRaycasts = !IsOpen;

        if (Opening)
        {
            // On the first opening frame the full Closer is swapped for a full Opener, so the
            // reveal starts fully covered. Clearing IsClosed marks the transition.
            if (IsClosed)
            {
                if (Closer.fillAmount != 0)
                {
                    Closer.fillAmount = 0;
                }

                if (Closer.gameObject.activeSelf == true)
                {
                    Closer.gameObject.SetActive(false);
                }

                if (Opener.gameObject.activeSelf == false)
                {
                    Opener.gameObject.SetActive(true);
                }

                if (Opener.fillAmount != 1)
                {
                    Opener.fillAmount = 1;
                }

                IsClosed = false;
            }

            float newAmount = Opener.fillAmount;
            // With OpenerSlideSpeed 1 the opener is half empty after 0.5 s. A full open takes
            // 1/speed seconds.
            newAmount -= OpenerSlideSpeed * Time.deltaTime;
            newAmount = Mathf.Max(newAmount, 0);
            Opener.fillAmount = newAmount;

            // Exact comparison works because Mathf.Max clamps the value to exactly 0.
            if (newAmount == 0)
            {
                var changedState = IsOpen == false;
                Opener.gameObject.SetActive(false);
                IsOpen = true;

                // OnOpen is raised only if the curtain was not already counted as open.
                if (changedState)
                    OnOpen?.Invoke(this);

                Opening = false;
            }
        }

        if (Closing)
        {
            // On the first closing frame the Opener is cleared, the Closer is shown from empty,
            // and IsOpen is cleared to mark the transition.
            if (IsOpen)
            {
                if (Opener.fillAmount != 0)
                {
                    Opener.fillAmount = 0;
                }

                if (Closer.gameObject.activeSelf == false)
                {
                    Closer.gameObject.SetActive(true);
                }

                if (Closer.fillAmount != 0)
                {
                    Closer.fillAmount = 0;
                }

                IsOpen = false;
            }

            float newAmount = Closer.fillAmount;
            newAmount += CloserSlideSpeed * Time.deltaTime;
            newAmount = Mathf.Min(newAmount, 1);
            Closer.fillAmount = newAmount;

            // The Closer stays active at full fill while closed. The next opening hides it.
            if (newAmount == 1)
            {
                var changedState = IsClosed == false;
                IsClosed = true;

                if (changedState)
                    OnClose?.Invoke(this);

                Closing = false;
            }
        }
    }

    public void Open()
    {
        if (IsClosed)
        {
            Opening = true;
        }
    }

    public void Close()
    {
        if (IsOpen)
        {
            Closing = true;
        }
    }

    /// <summary>
    /// Cancels any transition and hides both images. OnOpen is raised only when the state actually
    /// changes.
    /// </summary>
    public void SetOpenState()
    {
        var changedState = IsOpen == false;
        IsOpen = true;
        IsClosed = false;
        Opening = false;
        Closing = false;

        Closer.fillAmount = 0;
        Opener.fillAmount = 0;
        if (Closer.gameObject.activeSelf == true)
        {
            Closer.gameObject.SetActive(false);
        }
        if (Opener.gameObject.activeSelf == true)
        {
            Opener.gameObject.SetActive(false);
        }

        if (changedState)
            OnOpen?.Invoke(this);
    }

    /// <summary>
    /// Cancels any transition and shows a full Closer. OnClose is raised only if the curtain was
    /// not already closed.
    /// </summary>
    public void SetCloseState()
    {
        var changedState = IsClosed == false;
        IsOpen = false;
        IsClosed = true;
        Opening = false;
        Closing = false;

        if (Closer.gameObject.activeSelf == false)
        {
            Closer.gameObject.SetActive(true);
        }
        Closer.fillAmount = 1;
        if (Opener.gameObject.activeSelf == true)
        {
            Opener.gameObject.SetActive(false);
        }
        Opener.fillAmount = 0;

        if (changedState)
            OnClose?.Invoke(this);
    }
}
