// Stand-in for the Google Analytics client, which is not served here: it writes what it is given
// to Trace.
using System.Diagnostics;

namespace GoogleAnalysis.Shared
{
    public enum DataServicesPlatform
    {
        Qihu360
    }

    public static class AnalysisServices
    {
        public static void Init(string trackingId, string appName, string appVersion, DataServicesPlatform platform)
        {
            Trace.WriteLine($"AnalysisServices.Init {trackingId} {appName} {appVersion} {platform}");
        }

        public static void Start()
        {
            Trace.WriteLine("AnalysisServices.Start");
        }

        public static void SendExceptionTrack(string description, bool isFatal)
        {
            Trace.WriteLine($"AnalysisServices.SendExceptionTrack fatal={isFatal}: {description}");
        }
    }
}
