/*
 * Shows an ad for one placement id and reports how it went. ShowAd starts a coroutine that polls
 * placement readiness a set number of times. When the placement is ready, it shows the content and
 * stores the result before raising OnAdCompleted. If readiness never comes, it raises
 * OnRequestTimeout instead. The Waiting flag stops a second coroutine from starting while one is
 * still polling.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Monetization;

public class AdsPlacement : MonoBehaviour
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public string PlacementId = "video";
    public int RequestsToWaitForAd = 1;
    public float RequestRepeatDelay = 0.25f;

    [Header(EditorAttentionHeaders.ForWatchingPurposes)]
    public ShowResult LatestResult;

    /// <summary>
    /// True only while the polling loop runs; ShowAd ignores calls during that time so only one
    /// wait is active.
    /// </summary>
    private bool Waiting = false;
    private int RequestsWaited = 0;

    public event EventWithSelf<AdsPlacement> OnAdCompleted;
    public event EventWithSelf<AdsPlacement> OnRequestTimeout;

    public void ShowAd()
    {
        // When monetization is unsupported, neither event is raised.
        if (!MonetizationInitializer.Supported)
        {
            return;
        }

        if (!Waiting)
        {
            StartCoroutine(ShowAdWhenReady());
        }
    }

    private IEnumerator ShowAdWhenReady()
    {
        RequestsWaited = 0;

        // With RequestsToWaitForAd 1 and delay 0.25, readiness is checked twice about 0.25 s apart
        // before the timeout fires; zero or less checks once with no wait.
        if (RequestsToWaitForAd > 0)
        {
            Waiting = true;

            // Wait for ads ready
            while (!Monetization.IsReady(PlacementId))
            {
                if (RequestsWaited >= RequestsToWaitForAd)
                {
                    Waiting = false;
                    OnRequestTimeout?.Invoke(this);
                    yield break;
                }

                yield return new WaitForSeconds(RequestRepeatDelay);
                RequestsWaited++;
            }

            Waiting = false;
        }
        else
        {
            if (!Monetization.IsReady(PlacementId))
            {
                OnRequestTimeout?.Invoke(this);
                yield break;
            }
        }

        // Get placement content and show
        var ad = Monetization.GetPlacementContent(PlacementId) as ShowAdPlacementContent;
        // Only content that casts to ShowAdPlacementContent is shown and reports back through
        // ResultListener.
        if (ad != null)
        {
            ad.Show(ResultListener);
        }
    }

    private void ResultListener(ShowResult result)
    {
        // Set latest result
        LatestResult = result;

        // Invoke
        OnAdCompleted?.Invoke(this);
    }
}
