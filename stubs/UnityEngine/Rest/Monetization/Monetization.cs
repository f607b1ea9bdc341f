// Stand-in for the game engine (no engine runs here): the ad service (Unity Monetization), whose ads show nothing and finish on the next frame.
using System;

namespace UnityEngine.Monetization
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public delegate void ShowAdFinishCallback(ShowResult finishState);

    public static class Monetization
    {
        static bool initialized = false;
        // Whether the service has an ad to fill a placement with (the host says; none without a network).
        internal static bool filled = true;

        // The real service readies the game's placements some time after this; here every placement is ready at once.
        public static void Initialize(string gameId, bool testMode)
        {
            initialized = true;
        }

        public static bool IsReady(string placementId)
        {
            return initialized && filled && !string.IsNullOrEmpty(placementId);
        }

        public static PlacementContent GetPlacementContent(string placementId)
        {
            return IsReady(placementId) ? new ShowAdPlacementContent(placementId) : null;
        }
    }

    public class PlacementContent
    {
        internal PlacementContent(string placementId) { this.placementId = placementId; }

        public string placementId { get; }
    }

    public class ShowAdPlacementContent : PlacementContent
    {
        internal ShowAdPlacementContent(string placementId) : base(placementId) { }

        // The ad "plays" for no time: the callback comes on the next frame with Finished.
        public void Show(ShowAdFinishCallback finishCallback)
        {
            Engine.NextFrame(() => { if (finishCallback != null) finishCallback(ShowResult.Finished); });
        }
    }
}
