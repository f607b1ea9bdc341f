/*
 * Picks the store game id for Android or iOS and initializes monetization with it. In the editor,
 * the GameId field keeps its current value. Any other player platform clears the static Supported
 * flag, which AdsPlacement and MonetizationManager check before doing any ad work.
 */
using UnityEngine;
using UnityEngine.Monetization;

public class MonetizationInitializer : MonoBehaviour
{
    /// <summary>
    /// Starts true and is only ever set to false here; once a build reports an unsupported platform
    /// it stays false.
    /// </summary>
    public static bool Supported = true;

    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public string GooglePlayStoreGameId = "1234567";
    public string AppleAppStoreGameId = "1234567";
    public bool TestMode = true;

    [Header(EditorAttentionHeaders.ForWatchingPurposes)]
    public string GameId = "1234567";

    private void Start()
    {
        // Decide game ID via platform
        if (Application.platform == RuntimePlatform.Android)
        {
            GameId = GooglePlayStoreGameId;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            GameId = AppleAppStoreGameId;
        }
        else if (!Application.isEditor)
        {
            // Some other platform?
            Supported = false;
        }

        if (Supported)
        {
            // Initialize monetization
            Monetization.Initialize(GameId, TestMode);
        }
    }
}
