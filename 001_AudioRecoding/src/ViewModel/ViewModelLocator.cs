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
            // same view model.
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<HomeViewModel>();

            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<DeviceViewModel>();
            #endregion
        }

        public HomeViewModel Home
        {
            get
            {
                return ServiceLocator.Current.GetInstance<HomeViewModel>();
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
