/*
 * Ad debug display. It waits each frame until the monetization manager singleton exists. After
 * that, every frame it writes three UI texts: the platform's support flag, play time since the
 * last ad against the ad interval, and the first placement's latest result and readiness.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pelrolor;
using UnityEngine.UI;
using UnityEngine.Monetization;

public class AdTest : MonoBehaviour
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public Text GameTimeText;
    public Text SupportedText;
    public Text AdText;

    private bool Initialized = false;
    private MonetizationManager Manager;

    IEnumerator Start()
    {
        while (MonetizationManager.Instance == null)
        {
            yield return null;
        }
        Manager = MonetizationManager.Instance;
        Initialized = true;
    }

    void Update()
    {
        // Nothing is shown until Start has found the manager. AdsPlacements must hold at least one
        // entry.
        if (!Initialized)
        {
            return;
        }
        SupportedText.text = Application.platform + "supported: " + MonetizationInitializer.Supported;
        GameTimeText.text = GameManager.TimePlayedSinceAd + " / " + Manager.AdInterval;
        AdsPlacement placement = Manager.AdsPlacements[0];
        AdText.text = "Latest ad result: " + placement.LatestResult + ". Is ready: " + Monetization.IsReady(placement.PlacementId);
    }
}
