/*
 * Code-behind for the home view. On load it fills the sample-rate and channel combo boxes.
 * DeviceChangeAction lists active capture endpoints that match a waveIn device, or shows a
 * placeholder and disables audioControl when there are none. Each recording row has a more button
 * whose menu offers inline rename and confirmed delete against App.Locator.Home.AudioModels.
 * menuRename_Click must run first, because it sets the shared txtBox and renameAudioModel fields
 * that AudioModelFocus reads.
 */
using AduSkin.Controls.Metro;
using AudioRecoding.Model;
using AudioRecoding.ViewModel;
using Common.Core;
using GalaSoft.MvvmLight.Messaging;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace AudioRecoding.View
{
    /// <summary>
    /// Home.xaml 的交互逻辑
    /// </summary>
    public partial class Home : UserControl
    {
        /// <summary>
        /// Cancelled by the Messenger handler registered in the constructor; once cancelled, a
        /// CancellationTokenSource stays cancelled.
        /// </summary>
        CancellationTokenSource cancellation = new CancellationTokenSource();

        public Home()
        {
            InitializeComponent();
            this.Loaded += Home_Loaded;
            //监听
            Messenger.Default.Register<object>(this, (obj) => { cancellation.Cancel(); });
        }

        private void Home_Loaded(object sender, RoutedEventArgs e)//初始化
        {
            // Entries are display strings with an "HZ" suffix; index 0 selects "48000HZ".
            comboBoxSampleRate.ItemsSource = new string[] { "48000HZ", "44100HZ", "32000HZ", "22050HZ", "16000HZ", "8000HZ" };
            comboBoxSampleRate.SelectedIndex = 0;
            // Index 0 selects the localized Mono entry, so recordings default to one channel at
            // 48000 Hz.
            comboBoxChannels.ItemsSource = new string[] { LanguageHelper.GetValue("Mono"), LanguageHelper.GetValue("Stereo") };
            comboBoxChannels.SelectedIndex = 0;
        }

        TextBox txtBox;
        AudioModel renameAudioModel;

        #region 录音设备管理

        /// <summary>
        /// 监控设备状态
        /// </summary>
        private void DeviceChangeAction()
        {
            // The list is filled before the dispatcher call and only read inside it, so the
            // enumeration can run off the UI thread.
            List<AudioDeviceViewModel> AudioDevices = new List<AudioDeviceViewModel>();//子控件以填充到全局设备列存储备份
            
            //检查Endpoint下的设备
            using MMDeviceEnumerator deviceEnum = new MMDeviceEnumerator();
            // Only active endpoints; an endpoint that throws is skipped silently.
            foreach (var endpoint in deviceEnum.EnumerateAudioEndPoints(NAudio.CoreAudioApi.DataFlow.Capture, DeviceState.Active))
            {
                try
                {
                    //与waveIn建立关系，为他们创建子控件
                    for (int i = 0; i < WaveIn.DeviceCount; i++)
                    {
                        WaveInCapabilities capabilities = WaveIn.GetCapabilities(i);
                        // WaveIn product names are cut to 31 characters, hence the prefix match;
                        // an endpoint is added once, for its first matching waveIn device.
                        if (endpoint.FriendlyName.StartsWith(capabilities.ProductName))
                        {
                            // ThisDevice keeps the endpoint, so the selected combo item carries
                            // the device to record from, while Description supplies the shown
                            // text.
                            AudioDeviceViewModel device = new AudioDeviceViewModel();
                            device.ThisDevice = endpoint;
                            device.Description = endpoint.FriendlyName;
                            AudioDevices.Add(device);
                            break;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            //设备管理显示
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                //处理下拉框
                if (AudioDevices.Count > 0)
                {
                    // For example, with two matched endpoints the combo shows both friendly names
                    // and selects the first.
                    this.comboWaveInDevice.ItemsSource = AudioDevices;//填充子控件，并不显示控件
                    this.comboWaveInDevice.DisplayMemberPath = "Description";
                    audioControl.IsEnabled = true;
                    this.comboWaveInDevice.SelectedIndex = 0;
                }
                else
                {
                    // NoFindDevice queues its own dispatcher call, so the placeholder is applied
                    // in a later dispatcher pass.
                    NoFindDevice();
                }
            }));
        }

        /// <summary>
        /// Replaces the device list with one localized placeholder item and disables audioControl.
        /// </summary>
        private void NoFindDevice()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Items can be changed only once ItemsSource is released, and the plain text
                // placeholder is shown without the device DisplayMemberPath.
                comboWaveInDevice.ItemsSource = null;
                comboWaveInDevice.DisplayMemberPath = null;
                comboWaveInDevice.Items.Clear();
                comboWaveInDevice.Items.Add(LanguageHelper.GetValue("NullCaptureDevice"));
                audioControl.IsEnabled = false;
                comboWaveInDevice.SelectedIndex = 0;
            }));
        }
        #endregion

        /// <summary>
        /// The menu starts closed and is opened only by btnMore_Click.
        /// </summary>
        private void btnMore_Initialized(object sender, EventArgs e)
        {
            (sender as Button).ContextMenu.IsOpen = false;
        }

        //右键功能
        private void btnMore_Click(object sender, RoutedEventArgs e)
        {
            Button btnMore = (Button)sender;
            // A button click does not select its row, and delete acts on the selected row.
            audioList.SelectedItem = btnMore.DataContext;
            // The menu opens to the left of the clicked button, shifted 60 units horizontally.
            btnMore.ContextMenu.PlacementTarget = btnMore;
            btnMore.ContextMenu.HorizontalOffset = 60;
            btnMore.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
            btnMore.ContextMenu.IsOpen = true;
        }

        private void menuRename_Click(object sender, RoutedEventArgs e)
        {
            // Forces layout so the row's template is built before the visual tree is searched.
            audioList.UpdateLayout();
            // Walks up from the menu item's templated parent to its row, then takes the first
            // TextBox below that row as the title editor.
            ListBoxItem lbi = TreeHelper.FindVisualParent<ListBoxItem>((sender as MetroMenuItem).TemplatedParent);

            txtBox = TreeHelper.FindVisualChild<System.Windows.Controls.TextBox>(lbi);
            txtBox.LostFocus += TxtBox_LostFocus;
            txtBox.KeyDown += TxtBox_KeyDown;
            // Sets MaxByteAttachedProperty's limit of 20 with the Unicode encode model on the
            // editor.
            MaxByteAttachedProperty.SetMaxByteLength(txtBox, 20);
            MaxByteAttachedProperty.SetEncodeModel(txtBox, MaxByteAttachedProperty.Encode.Unicode);
            renameAudioModel = (lbi.DataContext as AudioModel);
            // IsRename stays true until AudioModelFocus finishes a rename or refuses a duplicate.
            renameAudioModel.IsRename = true;

            txtBox.SelectAll();
            txtBox.Focus();
        }

        /// <summary>
        /// Enter commits the edit. Because the commit removes both handlers, the focus loss that
        /// follows does not commit a second time.
        /// </summary>
        private void TxtBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                AudioModelFocus();
            }
        }

        private void TxtBox_LostFocus(object sender, RoutedEventArgs e)
        {
            AudioModelFocus();
        }

        /// <summary>
        /// A blank or whitespace title restores the old one and returns early, so the handlers stay
        /// attached and IsRename stays true, leaving the edit open.
        /// </summary>
        private void AudioModelFocus()
        {
            if (string.IsNullOrWhiteSpace(txtBox.Text))
            {
                txtBox.Text = renameAudioModel.AudioTitle;
                return;
            }
            else
            {
                // Titles are compared with case-sensitive string equality, and the Id check
                // excludes the row itself, so keeping the current title passes.
                if (App.Locator.Home.AudioModels.Where(a => a.AudioTitle == txtBox.Text && a.Id != renameAudioModel.Id).ToArray().Length == 0)
                {
                    renameAudioModel.AudioTitle = txtBox.Text;
                    // The bound title changes first, then UpdateName is called with the same text.
                    renameAudioModel.UpdateName(txtBox.Text);
                }
                else
                {
                    // Built without isCancel, so this is an information-only dialog and its result
                    // is ignored.
                    CustomDialog customDialog = new CustomDialog(LanguageHelper.GetValue("RenameFail"), LanguageHelper.GetValue("RenameDialog"))
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Owner = Application.Current.MainWindow
                    };
                    customDialog.ShowDialog();

                    // A refused duplicate puts the previous title back in the editor.
                    txtBox.Text = renameAudioModel.AudioTitle;
                }
            }
            // Reached after both a successful rename and a refused duplicate. The handlers added by
            // menuRename_Click go with the edit, so a later rename of this row adds them once.
            txtBox.LostFocus -= TxtBox_LostFocus;
            txtBox.KeyDown -= TxtBox_KeyDown;
            renameAudioModel.IsRename = false;
        }

        private void isSpeaker_Checked(object sender, RoutedEventArgs e)
        {
            // While isSpeaker is checked, channel count and sample rate cannot be chosen.
            comboBoxChannels.IsEnabled = false;
            comboBoxSampleRate.IsEnabled = false;
        }

        private void isSpeaker_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking isSpeaker re-enables both combos with their previous selections.
            comboBoxChannels.IsEnabled = true;
            comboBoxSampleRate.IsEnabled = true;
        }

        private void delete_Click(object sender, RoutedEventArgs e)
        {
            CustomDialog customDialog = new CustomDialog(LanguageHelper.GetValue("DeleteTitle"), LanguageHelper.GetValue("DeleteDialog"), true)
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Application.Current.MainWindow
            };
            // The result is true only when Confirm is pressed, because this dialog is built with
            // isCancel true.
            bool? result = customDialog.ShowDialog();
            if (result == true)
            {
                // The selected item is the row that btnMore_Click selected when it opened the
                // menu.
                AudioModel model = audioList.SelectedItem as AudioModel;
                App.Locator.Home.AudioModels.Remove(model);
                // HasAudio is recomputed after the removal, so deleting the last recording sets it
                // to false.
                App.Locator.Home.HasAudio = App.Locator.Home.AudioModels.Count > 0;
                // The model is taken out of the collection first, and then its own Delete is
                // called.
                model.Delete();
            }
        }
    }
}
