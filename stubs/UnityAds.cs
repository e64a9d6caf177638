// Stand-in for Unity Ads (UnityEngine.Advertisements), an ad service that can't be had here:
// no ad is shown; it prints which placement it would show and reports it as watched to the end.
namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public System.Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static void Show(string placementId, ShowOptions options = null)
        {
            System.Console.WriteLine("ad shown: " + placementId);
            options?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
