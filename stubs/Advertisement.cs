// Stand-in for the ad service, not the service: no ad is fetched or shown. An ad is ready unless a
// test says otherwise, and a shown ad lasts one frame, then reports that it finished.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        /// <summary>
        /// Whether an ad can be shown; only a test sets it.
        /// </summary>
        public static bool Ready = true;

        static ShowOptions showing;

        public static bool isShowing => showing != null;

        public static bool IsReady(string placementId) => Ready;

        public static void Show(string placementId, ShowOptions options)
        {
            if (!Ready)
            {
                options.resultCallback?.Invoke(ShowResult.Failed);
                return;
            }
            showing = options;
        }

        internal static void EndShow()
        {
            var shown = showing;
            showing = null;
            shown?.resultCallback?.Invoke(ShowResult.Finished);
        }

        internal static void Reset()
        {
            Ready = true;
            showing = null;
        }
    }
}
