/*
 * Inserts an ad into a scene reload. ShowAdAtReload arms the manager when enough play time has
 * passed and the placement exists. When SceneLoader then raises OnUnload, the manager sets Paused,
 * which holds the loader between unload and load. It shows the ad and clears Paused on completion
 * or timeout. A shown or skipped ad resets the play-time counter.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Monetization;

public class MonetizationManager : MonoBehaviour
{
    /// <summary>
    /// Singleton
    /// </summary>
    public static MonetizationManager Instance { get; private set; }

    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public double AdInterval = 300;
    public List<AdsPlacement> AdsPlacements;

    // For ad completion
    private AdsPlacement AdsPlacement;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
    }

    private void Update()
    {
    }

    public bool ShowAdAtReload(string placementId)
    {
        var result = false;

        // Strict comparison: with AdInterval 300, a TimePlayedSinceAd of 301 arms an ad but
        // exactly 300 does not.
        if (GameManager.TimePlayedSinceAd > AdInterval && MonetizationInitializer.Supported)
        {
            // Try and find requested ads placement
            var placement = AdsPlacements.Find(x => x.PlacementId == placementId);
            if (placement != null)
            {
                AdsPlacement = placement;

                // Removing before adding keeps repeated calls from stacking handlers, so the ad
                // plays once per unload.
                SceneLoader.Instance.OnUnload -= OnSceneUnload;
                SceneLoader.Instance.OnUnload += OnSceneUnload;

                result = true;
            }
        }

        return result;
    }

    private void OnSceneUnload(SceneLoader loader)
    {
        // Pause rest of reload
        SceneLoader.Instance.OnUnload -= OnSceneUnload;
        SceneLoader.Instance.Paused = true;

        // Catch event
        AdsPlacement.OnAdCompleted -= AdCompletedListener;
        AdsPlacement.OnAdCompleted += AdCompletedListener;
        AdsPlacement.OnRequestTimeout -= AdOnRequestTimeoutListener;
        AdsPlacement.OnRequestTimeout += AdOnRequestTimeoutListener;

        // Show
        AdsPlacement.ShowAd();
    }

    private void AdOnRequestTimeoutListener(AdsPlacement self)
    {
        Continue();
    }

    private void AdCompletedListener(AdsPlacement source)
    {
        // A Failed result leaves the counter as it is, so the next eligible reload tries again.
        if (source.LatestResult == ShowResult.Skipped || source.LatestResult == ShowResult.Finished)
        {
            GameManager.TimePlayedSinceAd = 0;
        }

        Continue();
    }

    private void Continue()
    {
        // Detaches both listeners whichever one fired, so the other cannot run Continue a second
        // time.
        AdsPlacement.OnAdCompleted -= AdCompletedListener;
        AdsPlacement.OnRequestTimeout -= AdOnRequestTimeoutListener;

        SceneLoader.Instance.Paused = false;
    }
}
