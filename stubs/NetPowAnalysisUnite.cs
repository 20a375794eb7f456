// Stand-in for the NetPow analytics client, which is not served here: it writes what it is given
// to Trace.
using System;
using System.Diagnostics;

namespace NetPowAnalysisUnite
{
    public enum DataServicesPlatform
    {
        YingYongBao
    }

    public static class NetPowAnalysisManager
    {
        public static void ReportAppLaunch(string appId, string appVersion, DataServicesPlatform platform, long firstInstallTime, long updateTime, string appName, bool isDebug)
        {
            Trace.WriteLine($"NetPowAnalysisManager.ReportAppLaunch {appId} {appVersion} {platform} {firstInstallTime} {updateTime} {appName} {isDebug}");
        }

        public static void ReportException(Exception exception)
        {
            Trace.WriteLine("NetPowAnalysisManager.ReportException " + exception);
        }
    }
}
