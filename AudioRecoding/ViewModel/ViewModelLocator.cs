using AudioRecoding.Utility;

using CommonServiceLocator;

namespace AudioRecoding.ViewModel
{
    public class ViewModelLocator
    {
        public System.Action UpdateDeviceAction;

        /// <summary>
        /// 初始化ViewModelLocator类的新实例。
        /// </summary>
        public ViewModelLocator()
        {
            // Must run before any Home or Main read, since both getters resolve through
            // ServiceLocator.Current, which uses this provider.
            ServiceLocator.SetLocatorProvider(() => GalaSoft.MvvmLight.Ioc.SimpleIoc.Default);

            #region ViewModel

            // SimpleIoc returns one shared instance per type, so every Home or Main read gives the
            // same view model. Home's MainWindowViewModel needs its window, so MainWindow
            // registers it.

            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<DeviceViewModel>();
            #endregion
        }

        public MainWindowViewModel Home
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MainWindowViewModel>();
            }
        }
        public DeviceViewModel Main
        {
            get
            {
                return ServiceLocator.Current.GetInstance<DeviceViewModel>();
            }
        }
    }
}
