/*
 * Runs the main window. The constructor builds the MainWindowViewModel, registers it with
 * SimpleIoc and makes it the DataContext. On Loaded, the window reads its DPI ratio, hooks the
 * custom title bar's close, minimize and "more" button events, and shows a Home view in the
 * content presenter. Closing from the title bar closes the window and then ends the process.
 * Pressing the left mouse button on the window drags it.
 */
using AduSkin.Controls.Metro;
using AudioRecoding.Model;
using AudioRecoding.View;
using AudioRecoding.ViewModel;
using Common.Core;
using GalaSoft.MvvmLight.Ioc;
using NAudio.CoreAudioApi.Interfaces;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace AudioRecoding
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            this.InitializeComponent();
            // The view model gets this window so that AudioDevicesListener can post device-list
            // rebuilds onto its Dispatcher.
            var viewModel = new MainWindowViewModel(this);
            // Home and the recordings reach this same view model through App.Locator.Home.
            SimpleIoc.Default.Register(() => viewModel);
            this.DataContext = viewModel;
            this.Loaded += MainWindow_Loaded;

            this.Closed += MainWindow_Closed;
        }

        double dpixRatio = 1;
        private void MainWindow_Closed(object sender, EventArgs e)
        {
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            using System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(new WindowInteropHelper(this).Handle);
            // Screen DPI relative to the 96 DPI baseline; for example, 144 DPI gives 1.5.
            dpixRatio = g.DpiX / 96;
            title.CloseEvent += Title_CloseEvent;
            title.MaxEvent += Title_MaxEvent;
            title.HideEvent += Title_HideEvent;
            title.btnMore.Click += BtnMore_Click;

            // ContentControl is assigned only here, so it is null until the window has loaded.
            this.ContentControl = content;
            this.ContentControl.Content = new Home();
        }

        private void BtnMore_Click(object sender, RoutedEventArgs e)
        {
            // The placement target is set before opening so the menu appears at the button.
            title.btnMore.ContextMenu.PlacementTarget = title.btnMore;
            title.btnMore.ContextMenu.IsOpen = true;
        }

        private void Title_HideEvent()
        {
            SystemCommands.MinimizeWindow(this);
        }

        private void Title_MaxEvent()
        {
        }

        private void Title_CloseEvent()
        {
            this.Close();
            // Environment.Exit ends the whole process with exit code 1, including foreground
            // threads such as the mixing thread started by StopRecordCommandExecuted.
            Environment.Exit(1);
        }

        public ContentPresenter ContentControl;

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
    public class AdsHelper
    {
        public AdsHelper()
        {

        }
        /// <summary>
        /// Static, so one handler is shared across the application; it is null until something
        /// assigns it.
        /// </summary>
        public static Action<bool> MoveAction { get; set; }
    }
}
