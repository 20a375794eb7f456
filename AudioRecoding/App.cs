/*
 * Runs the WPF application's startup. It stamps the install and update times, sets up two
 * analytics services and hooks three global unhandled-exception sources, then shows the main
 * window. Each exception handler reports the error to both services and swallows any failure of
 * its own reporting. Static members hold state that other code reads, such as the taskbar icon,
 * window status, version and the channels.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using AudioRecoding.ViewModel;
using GoogleAnalysis.Shared;
using Hardcodet.Wpf.TaskbarNotification;
using NetPowAnalysisUnite;

namespace AudioRecoding
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The `as` cast yields null if the "Locator" resource is missing or has another type.
        /// </summary>
        public static AudioRecoding.ViewModel.ViewModelLocator Locator { get { return App.Current.Resources["Locator"] as ViewModelLocator; } }

        public static TaskbarIcon Taskbar = null;

        readonly public static Common.Core.WindowStatus PreviousWindowStatus = new Common.Core.WindowStatus();

        readonly public static Version PackageVersion = Assembly.GetExecutingAssembly().GetName().Version;
        readonly public static GoogleAnalysis.Shared.DataServicesPlatform PackageChannel = GoogleAnalysis.Shared.DataServicesPlatform.Qihu360;
        readonly public static NetPowAnalysisUnite.DataServicesPlatform NetPowPackageChannel = NetPowAnalysisUnite.DataServicesPlatform.YingYongBao;
        private long UpdateTime;
        public static long FirstInstallTime;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Must run before the window is built, so that exceptions raised while constructing it
            // already reach the handlers.
            AddExceptionAnalysis();
            new MainWindow().Show();
        }

        private void AddExceptionAnalysis()
        {
            DirectoryInfo directory = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // The update time is taken as the last-write time of the application folder, in Unix
            // milliseconds.
            UpdateTime = ((DateTimeOffset)directory.LastWriteTime).ToUnixTimeMilliseconds();

            AudioRecoding.Properties.Settings settings = AudioRecoding.Properties.Settings.Default;

            // The first-launch stamp is written and saved only when the setting is empty, so every
            // later launch reuses the same value.
            if (string.IsNullOrEmpty(settings["FirstInstallTime"]?.ToString()))
            {
                settings["FirstInstallTime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                settings.Save();
            }
            // The stored text is parsed with the current culture, and the cast applies the local
            // offset before converting to Unix milliseconds.
            FirstInstallTime = ((DateTimeOffset)Convert.ToDateTime(settings["FirstInstallTime"])).ToUnixTimeMilliseconds();


            GoogleAnalysis.Shared.AnalysisServices.Init(@"UA-XXXXXXXXX-X", @"录音软件", PackageVersion.ToString(3), PackageChannel);

            NetPowAnalysisManager.ReportAppLaunch("YOUR_APP_ID", PackageVersion.ToString(3), NetPowPackageChannel, FirstInstallTime, UpdateTime, "AudioRecoding", false);

            DispatcherUnhandledException += App_DispatcherUnhandledException;
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            // Start runs only after Init and after the handlers are registered.
            AnalysisServices.Start();
        }
        //托盘事件
        public void TaskbarIconInit()
        {


        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                StringBuilder fatalError = new StringBuilder();
                // Only a terminating exception gets the fatal-error prefix line.
                if (e.IsTerminating)
                {
                    fatalError.Append("程序发生致命错误，将终止，请联系运营商！\n");
                }
                fatalError.Append("捕获未处理异常：");
                if (e.ExceptionObject is Exception)
                {
                    fatalError.Append(((Exception)e.ExceptionObject).Message);
                }
                else
                {
                    fatalError.Append(e.ExceptionObject);
                }
                AnalysisServices.SendExceptionTrack(fatalError.ToString(), false);


                // A non-Exception object is wrapped, because ReportException takes an Exception; a
                // null object yields an exception with no custom message.
                Exception ex;
                if (e.ExceptionObject is Exception exception1)
                {
                    ex = exception1;
                }
                else
                {
                    ex = new Exception(e.ExceptionObject?.ToString());
                }
                NetPowAnalysisManager.ReportException(ex);
            }
            catch (Exception) { }
        }

        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            try
            {
                // Marking the exception observed stops the runtime from escalating it.
                e.SetObserved();
                AnalysisServices.SendExceptionTrack(e.Exception.ToString(), false);

                NetPowAnalysisManager.ReportException(e.Exception);
            }
            catch (Exception) { }
        }

        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {

                // Setting Handled keeps the application running after an exception on the UI
                // thread instead of closing it.
                e.Handled = true;
                AnalysisServices.SendExceptionTrack(e.Exception.ToString(), false);

                NetPowAnalysisManager.ReportException(e.Exception);
            }
            catch
            {

            }
        }
    }
}
