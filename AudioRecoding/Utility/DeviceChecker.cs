/*
 * Receives Core Audio device notifications through NAudio's IMMNotificationClient and reacts only
 * to state changes, passing them to DeviceViewModel on the main window's UI thread.
 * MessengerTokenHelper supplies the MvvmLight message tokens that senders and receivers must
 * share.
 */
using AudioRecoding.ViewModel;

using GalaSoft.MvvmLight.Messaging;

using NAudio.CoreAudioApi;
using NAudio.CoreAudioApi.Interfaces;

using System;

namespace AudioRecoding.Utility
{
    public class DeviceUtil : IMMNotificationClient
    {

        private DeviceViewModel MainViewModel;

        private MainWindow mainView;

        public DeviceUtil(DeviceViewModel viewModel, MainWindow window)
        {
            MainViewModel = viewModel;
            mainView = window;
        }

        public void OnDeviceStateChanged(string deviceId, DeviceState newState)
        {
            // A device that becomes active is first announced over the Messenger with a null
            // payload; both branches then refresh the view model.
            if (newState == DeviceState.Active)
            {
                Messenger.Default.Send<object>(null, MessengerTokenHelper.OnDeviceStateChangedToken);
                // BeginInvoke queues the call on the window's dispatcher and returns at once, so
                // the notification callback does not wait on the UI thread.
                mainView.Dispatcher.BeginInvoke(new Action(delegate
                {
                    MainViewModel.DeviceChangeAction();
                }));
            }
            else
            {
                mainView.Dispatcher.BeginInvoke(new Action(delegate
                {
                    MainViewModel.DeviceChangeAction();
                }));
            }
        }
        public void OnDeviceAdded(string pwstrDeviceId)
        {
        }

        public void OnDeviceRemoved(string deviceId)
        {
            
        }

        public void OnDefaultDeviceChanged(DataFlow flow, Role role, string defaultDeviceId)
        {
            
        }

        public void OnPropertyValueChanged(string pwstrDeviceId, PropertyKey key)
        {
            
        }
    }

    class MessengerTokenHelper
    {
        public static readonly string CloseCheckDeviceToken;
        public static readonly string OnDeviceStateChangedToken;
        static MessengerTokenHelper()
        {
            // Fresh GUIDs each run, so a token only matches code that reads these same fields.
            CloseCheckDeviceToken = Guid.NewGuid().ToString();
            OnDeviceStateChangedToken =Guid.NewGuid().ToString();
        }
    }
}
