/*
 * Drives recording and the list of recordings. At construction it lists the active capture devices
 * matched to WaveIn devices, registers a WASAPI notification client that rebuilds that list when a
 * device changes state, and loads existing recordings from the SpeakerRecording folder under the
 * user's Personal folder. Start, Pause and Stop move _recorderState and a one-second
 * DispatcherTimer. Start opens a WaveInEvent microphone capture and, when IsRecordSpeaker is set,
 * a WasapiLoopbackCapture of the speaker output, each writing its own WAV file. Stop ends both
 * captures, and a foreground thread waits for their RecordingStopped handlers, mixes the files and
 * puts the result first in AudioModels on the UI thread.
 */
using AduSkin.Controls.Metro;
using AudioRecoding.Model;
using AudioRecoding.View;
using AudioRecoding.ViewModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using NAudio.CoreAudioApi;
using NAudio.CoreAudioApi.Interfaces;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace AudioRecoding
{
    public class MainWindowViewModel : ViewModelBase
    {
        public MainWindowViewModel(MainWindow main)
        {
            ThisWindow = main;
            // The device list is built first, so SelectedAudioDevice is set before any
            // notification-driven rebuild.
            ListeningAudioDevices();
            this.audioDevicesListener = new AudioDevicesListener(this);
            this.notifyClient = this.audioDevicesListener;
            // Registration is on the deviceEnum field, which lives as long as this view model, not
            // on the enumerator that ListeningAudioDevices disposes when it returns.
            this.deviceEnum.RegisterEndpointNotificationCallback(this.notifyClient);
            InitAudioModels();
        }

        /// <summary>
        /// Held only for the endpoint notification registration; the listener and its interface
        /// reference are kept in the next two fields.
        /// </summary>
        private MMDeviceEnumerator deviceEnum = new MMDeviceEnumerator();
        private AudioDevicesListener audioDevicesListener;
        private IMMNotificationClient notifyClient;

        public MainWindow ThisWindow { get; set; }

        /// <summary>
        /// Every file in the output folder with an extension in audioTypes is opened once to read
        /// its length; a file that throws while opening is left out of the list and stays on disk.
        /// </summary>
        private void InitAudioModels()
        {
            // Matching is an exact string compare on the extension, so ".WAV" in upper case is not
            // listed.
            audioTypes = new string[] { ".wav", ".mp4" };
            // The folder is created if missing, so GetFiles here and the capture writers later
            // always have a target.
            outputFolder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "SpeakerRecording");

            if (!Directory.Exists(outputFolder))
            {
                Directory.CreateDirectory(outputFolder);
            }
            DirectoryInfo directory = new DirectoryInfo(outputFolder);
            var fileInfos = directory.GetFiles();
            var audioList = new List<AudioModel>();
            foreach (var fileInfo in fileInfos)
            {
                try
                {
                    var extName = Path.GetExtension(fileInfo.FullName);
                    if (audioTypes.Contains(extName))
                    {
                        // Disposed at the end of this block, so the listed file is not left open.
                        using AudioFileReader reader = new AudioFileReader(fileInfo.FullName);
                        audioList.Add(new AudioModel()
                        {
                            Id = Guid.NewGuid().ToString(),
                            AudioTitle = Path.GetFileNameWithoutExtension(fileInfo.FullName),
                            AudioFileName = fileInfo.FullName,
                            AudioCreateTime = fileInfo.CreationTime,
                            AudioTimeSpan = reader.TotalTime
                        });
                    }
                }
                catch (Exception)
                {
                    // A locked or undecodable file is the user's: it is skipped, not deleted.
                }
            }
            // Newest first by creation time; MixMicrophoneAndSpeaker keeps this order by putting each
            // new recording at the front.
            AudioModels = new ObservableCollection<AudioModel>(audioList.OrderByDescending(a => a.AudioCreateTime));
            HasAudio = AudioModels.Count > 0;

            var soundModels = new List<SoundModel>();
            // Fifty SoundModels with Ids 1 to 50.
            for (int i = 0; i < 50; i++)
            {
                soundModels.Add(new SoundModel()
                {
                   Id = i+1
                });
            }
            SoundModels = new ObservableCollection<SoundModel>(soundModels);
        }
        /// <summary>
        /// Rebuilds the device list from scratch each time it runs, and always replaces
        /// SelectedAudioDevice with the first entry or the placeholder. A rebuild triggered by
        /// AudioDevicesListener therefore resets the user's choice.
        /// </summary>
        internal void ListeningAudioDevices()
        {
            var audioDeviceList = new List<AudioDeviceViewModel>();
            using MMDeviceEnumerator enumer = new MMDeviceEnumerator();
            foreach (var wasapi in enumer.EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active))
            {
                try
                {
                    // An active capture endpoint is listed once, for the first WaveIn device whose
                    // ProductName its FriendlyName starts with; one with no such match is left out.
                    for (int i = 0; i < WaveIn.DeviceCount; i++)
                    {
                        var cap = WaveIn.GetCapabilities(i);
                        // A prefix compare pairs the WASAPI friendly name with the WaveIn product
                        // name; StartRecordCommandExecuted uses the same rule to pick the WaveIn
                        // device number.
                        if (wasapi.FriendlyName.StartsWith(cap.ProductName))
                        {
                            var deviceViewModel = new AudioDeviceViewModel();
                            deviceViewModel.ThisDevice = wasapi;
                            deviceViewModel.Description = wasapi.FriendlyName;
                            audioDeviceList.Add(deviceViewModel);
                            break;
                        }
                    }
                }
                catch (Exception)
                {
                    // An endpoint whose name or capabilities throw is skipped, and the loop goes
                    // on to the next one.
                    continue;
                }

            }
            // With nothing found, a placeholder with no ThisDevice is selected and AudioIsEnable
            // is set to false. StartRecordCommandExecuted then starts no microphone capture.
            if (audioDeviceList.Count == 0)
            {
                AudioDeviceViewModel viewModel = new AudioDeviceViewModel();
                viewModel.Description = Common.Core.LanguageHelper.GetValue("NullCaptureDevice");
                AudioIsEnable = false;
                SelectedAudioDevice = viewModel;
                audioDeviceList.Add(viewModel);
            }
            else
            {
                AudioIsEnable = true;
                SelectedAudioDevice = audioDeviceList[0];
            }

            AudioDeviceViewModels = new ObservableCollection<AudioDeviceViewModel>(audioDeviceList);
        }

        string[] audioTypes;

        #region property
        public AudioModel CurrentAudioModel
        {
            get { return currentAudioModel; }
            // MvvmLight's Set raises PropertyChanged only when the value actually changes; the
            // same holds for the properties below.
            set { Set(ref currentAudioModel, value); }
        }

        AudioModel currentAudioModel;
        public bool ShowPlay { get { return showPlay; } set { Set(ref showPlay, value); } }
        public bool HasAudio { get { return hasAudio; } set { Set(ref hasAudio, value); } }

        bool showPlay = true;
        bool hasAudio;

        public ObservableCollection<AudioModel> AudioModels
        {
            get { return audioModels; }
            set
            {
                Set(ref audioModels, value);
                // HasAudio is recomputed only when the whole collection is replaced. Items added
                // in place do not update it, so MixMicrophoneAndSpeaker builds a new collection
                // instead.
                HasAudio = AudioModels.Count > 0;
            }
        }

        public ObservableCollection<SoundModel> SoundModels
        {
            get { return soundModels; }
            set
            {
                Set(ref soundModels, value);
            }
        }

        public ObservableCollection<AudioDeviceViewModel> AudioDeviceViewModels
        {
            get { return audioDeviceViewModels; }
            set
            {
                Set(ref audioDeviceViewModels, value);
            }
        }

        public AudioDeviceViewModel SelectedAudioDevice
        {
            get { return selectedAudioDevice; }
            set
            {
                Set(ref selectedAudioDevice, value);
            }
        }

        public bool AudioIsEnable
        {
            get { return audioIsEnable; }
            set
            {
                Set(ref audioIsEnable, value);
            }
        }
        ObservableCollection<AudioModel> audioModels;
        ObservableCollection<SoundModel> soundModels;
        ObservableCollection<AudioDeviceViewModel> audioDeviceViewModels;
        AudioDeviceViewModel selectedAudioDevice;
        bool audioIsEnable;

        /// <summary>
        /// Read together as button states: idle is Start true, Pause false, Stop false; recording
        /// is false, true, true; paused is true, false, true.
        /// </summary>
        private bool startRecord = true;
        /// <summary>
        /// 是否是开始录制状态
        /// </summary>
        public bool StartRecord
        {
            get { return startRecord; }
            set { Set(ref startRecord, value); }
        }

        private bool pauseRecord = false;
        /// <summary>
        /// 是否是暂停状态
        /// </summary>
        public bool PauseRecord
        {
            get { return pauseRecord; }
            set { Set(ref pauseRecord, value); }
        }

        private bool stopRecord = false;
        /// <summary>
        /// 是否是停止状态
        /// </summary>
        public bool StopRecord
        {
            get { return stopRecord; }
            set { Set(ref stopRecord, value); }
        }

        private bool isRecordSpeaker = false;
        /// <summary>
        /// 是否录制扬声器
        /// </summary>
        public bool IsRecordSpeaker
        {
            get { return isRecordSpeaker; }
            set { Set(ref isRecordSpeaker, value); }
        }

        /// <summary>
        /// RecordTime is the bound display value; the private RecordTimeSpan is the counter OnTick
        /// adds to.
        /// </summary>
        TimeSpan recordTime = TimeSpan.Zero;
        /// <summary>
        /// 录制时间
        /// </summary>
        public TimeSpan RecordTime
        {
            get { return recordTime; }
            set { Set(ref recordTime, value); }
        }

        private bool loadingVisibility = false;
        public bool LoadingVisibility
        {
            get { return loadingVisibility; }
            set { Set(ref loadingVisibility, value); }
        }

        public RelayCommand<RecordSoundModel> StartRecordCommand
        {
            get
            {
                // A new command object is built on each read of the property.
                return new RelayCommand<RecordSoundModel>(StartRecordCommandExecuted);
            }
        }
        public RelayCommand PauseRecordCommand
        {
            get
            {
                return new RelayCommand(PauseRecordCommandExecuted);
            }
        }
        /// <summary>
        /// Both captures keep running but write nothing while _recorderState is Paused, and the
        /// timer stops, so RecordTime and the time limit stand still. Start resumes into the same
        /// files.
        /// </summary>
        private void PauseRecordCommandExecuted()
        {
            StartRecord = true;
            PauseRecord = false;
            StopRecord = true;
            _recorderState = RecorderState.Paused;
            dispatcherTimer.Stop();
        }

        public RelayCommand StopRecordCommand
        {
            get
            {
                return new RelayCommand(StopRecordCommandExecuted);
            }
        }
        private void StopRecordCommandExecuted()
        {
            StartRecord = true;
            PauseRecord = false;
            StopRecord = false;
            // The button flags are reset before this check. The RecordingStopped handlers call
            // this method again and return here, because the state is already NotRecording.
            if (_recorderState == RecorderState.NotRecording)
                return;
            // The state is set before StopRecording, so DataAvailable callbacks that arrive while
            // the captures wind down write nothing.
            _recorderState = RecorderState.NotRecording;
            if (this.SpeakerCapture != null)
            {
                this.SpeakerCapture.StopRecording();

            }
            if (this.MicrophoneCapture != null)
            {
                this.MicrophoneCapture.StopRecording();

            }

            // Mixing polls with Thread.Sleep until both captures report stopped, so it runs off
            // the UI thread. Because IsBackground is false, the process stays alive until mixing
            // finishes, unless Environment.Exit is called.
            Thread thread = new Thread(() =>
            {
                MixMicrophoneAndSpeaker();
            })
            { IsBackground = false };
            thread.Start();

            // Both counters go back to zero, so the next recording's time and limit start fresh.
            RecordTime = TimeSpan.Zero;
            RecordTimeSpan = TimeSpan.Zero;
            if (dispatcherTimer != null && dispatcherTimer.IsEnabled)
            {
                dispatcherTimer.Stop();
            }
        }
        /// <summary>
        /// Waits for the capture writers to be disposed, then mixes in the speaker file if one was
        /// recorded. The result replaces the microphone file under its numbered name.
        /// </summary>
        private void MixMicrophoneAndSpeaker()
        {
            try
            {
                var selectedCaptureDevice = SelectedAudioDevice.ThisDevice;
                // Waits for the RecordingStopped handlers of the captures that were started, so both
                // writers are disposed before their files are read; a capture that was never
                // started (its field is null) is not waited for.
                while (true)
                {
                    if ((microphoneCompleted || MicrophoneCapture == null) && (speakerCompleted || SpeakerCapture == null))
                        break;
                    else
                        Thread.Sleep(10);
                }

                // The microphone file carries the numbered name from CreateFileName. It is the
                // file that ends up listed, whether mixed or not.
                var microphoneFileName = Path.Combine(outputFolder, captureDeviceFileName);

                if (IsRecordSpeaker)
                {
                    //Speaker 
                    var speakerFileName = Path.Combine(outputFolder, speakerCaptureFileName);
                    // A fresh GUID name keeps the mixed output apart from both input files.
                    var mixedFileName = Path.Combine(outputFolder, GetFileName());
                    // Both files are read as float samples by AudioFileReader.
                    // MixingSampleProvider accepts them only if they share a sample rate and
                    // channel count, which is why StartRecordCommandExecuted gives the microphone
                    // the speaker's WaveFormat.
                    using (var captureDevice = new AudioFileReader(microphoneFileName))
                    using (var speakerAudio = new AudioFileReader(speakerFileName))
                    {

                        // The mixer adds the two sample streams together and ends when both inputs
                        // are exhausted. CreateWaveFile16 writes the sum as 16-bit PCM, so the
                        // output runs as long as the longer input.
                        var mixer = new MixingSampleProvider(new[] { captureDevice, speakerAudio });
                        WaveFileWriter.CreateWaveFile16(mixedFileName, mixer);
                    }
                    // The inputs are deleted only after the using block has closed them. The mixed
                    // file then takes the microphone file's numbered name.
                    File.Delete(microphoneFileName);
                    File.Delete(speakerFileName);
                    File.Move(mixedFileName, microphoneFileName);

                }

                // GetAudioModel returns null when the finished file cannot be opened as audio.
                var audioModel = GetAudioModel(microphoneFileName);

                if (audioModel == null)
                {
                    // Invoke is synchronous, so the file is deleted only after the user closes the
                    // failure dialog on the UI thread.
                    Application.Current.Dispatcher.Invoke(() =>
                   {
                       CustomDialog customDialog = new CustomDialog(Common.Core.LanguageHelper.GetValue("AudioRecodFail"), Common.Core.LanguageHelper.GetValue("AudioRecodDialog"), false);
                       customDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                       customDialog.Owner = Application.Current.MainWindow;
                       customDialog.ShowDialog();
                   });
                    File.Delete(microphoneFileName);
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // The new recording is selected and placed first while all others are
                        // deselected, which keeps the newest-first order set by InitAudioModels.
                        audioModel.IsSelected = true;
                        List<AudioModel> list = new List<AudioModel>();
                        list.Add(audioModel);
                        foreach (AudioModel model in AudioModels)
                        {
                            model.IsSelected = false;
                            list.Add(model);
                        }
                        AudioModels = new ObservableCollection<AudioModel>(list);
                        HasAudio = AudioModels.Count > 0;
                    });
                }
            }
            catch (Exception)
            {
                // A failure while mixing, moving or reading the recording is reported, not dropped.
                Application.Current.Dispatcher.Invoke(() => new CustomDialog(Common.Core.LanguageHelper.GetValue("AudioRecodFail"), Common.Core.LanguageHelper.GetValue("AudioRecodDialog"), false)
                {
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Owner = Application.Current.MainWindow
                }.ShowDialog());
            }
            finally
            {
                // The flags are reset in finally, so the next stop waits again for fresh
                // RecordingStopped events, even after a failure.
                this.speakerCompleted = false;
                this.microphoneCompleted = false;
            }
        }
        /// <summary>
        /// Opens the file once to read TotalTime and builds an AudioModel with a new Id; any
        /// exception, such as a missing or undecodable file, yields null.
        /// </summary>
        AudioModel GetAudioModel(string fileName)
        {
            try
            {
                FileInfo file = new FileInfo(fileName);
                using AudioFileReader reader = new AudioFileReader(fileName);
                return new AudioModel()
                {
                    Id = Guid.NewGuid().ToString(),
                    AudioTitle = Path.GetFileNameWithoutExtension(file.FullName),
                    AudioFileName = file.FullName,
                    AudioCreateTime = file.CreationTime,
                    AudioTimeSpan = reader.TotalTime
                };
            }
            catch (Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// Both capture fields are null whenever no capture is running; their RecordingStopped
        /// handlers set them back to null.
        /// </summary>
        WaveInEvent MicrophoneCapture;
        WasapiLoopbackCapture SpeakerCapture;
        WaveFileWriter captureWriter;
        /// <summary>
        /// DataAvailable handlers write only while this is Recording; Paused and NotRecording both
        /// drop incoming buffers.
        /// </summary>
        private RecorderState _recorderState { get; set; }
        WaveFileWriter speakerWriter;

        /// <summary>
        /// The microphone file gets a numbered name from CreateFileName, and the speaker file a
        /// GUID name from GetFileName.
        /// </summary>
        string captureDeviceFileName;
        string speakerCaptureFileName;

        string outputFolder;
        /// <summary>
        /// Set on the capture threads by the RecordingStopped handlers, and read in a loop by the
        /// mixing thread.
        /// </summary>
        bool speakerCompleted = false;
        bool microphoneCompleted = false;
        /// <summary>
        /// The captures are created only while their fields are null. The RecordingStopped handlers
        /// set them back to null, so each start after a full stop builds new captures and writers,
        /// and a start after a pause records on into the same files.
        /// </summary>
        public void StartRecordCommandExecuted(RecordSoundModel model)
        {
            // Buttons move to the recording state: Start off, Pause and Stop on.
            StartRecord = false;
            PauseRecord = true;
            StopRecord = true;
            _recorderState = RecorderState.Recording;
            if (dispatcherTimer == null)
                dispatcherTimer = new DispatcherTimer(new TimeSpan(0, 0, 1), DispatcherPriority.Normal, OnTick, Application.Current.Dispatcher);
            // After a pause, RecordTimeSpan was not reset, so the time carries on from where it
            // stopped.
            dispatcherTimer.Start();

            if (IsRecordSpeaker)
            {
                if (this.SpeakerCapture == null)
                {
                    speakerCaptureFileName = GetFileName();
                    // Loopback capture records the default render device in its own mix format,
                    // and that format is also given to the file writer.
                    this.SpeakerCapture = new WasapiLoopbackCapture();
                    // The writer is a local captured by both handlers below; the speakerWriter
                    // field is not used for it.
                    var writer = new WaveFileWriter(System.IO.Path.Combine(outputFolder, speakerCaptureFileName), this.SpeakerCapture.WaveFormat);
                    this.SpeakerCapture.DataAvailable += (s, a) =>
                    {
                        if (this._recorderState != RecorderState.Recording)
                        {
                            return;
                        }

                        // A callback with no bytes recorded (silence) still writes half of the buffer,
                        // cleared to zeros, to the speaker file, so it keeps pace with the microphone.
                        if (a.BytesRecorded == 0)
                        {
                            Array.Clear(a.Buffer, 0, a.Buffer.Length / 2);
                            writer.Write(a.Buffer, 0, a.Buffer.Length / 2);
                            return;
                        }

                        writer.Write(a.Buffer, 0, a.BytesRecorded);
                    };


                    SpeakerCapture.RecordingStopped += (s, a) =>
                    {
                        writer.Dispose();
                        writer = null;
                        SpeakerCapture.Dispose();
                        SpeakerCapture = null;
                        this.speakerCompleted = true;
                        // If the capture stops on its own while the state is still Recording, this
                        // call runs the full stop path, which stops the other capture and starts
                        // mixing.
                        StopRecordCommandExecuted();
                    };

                    SpeakerCapture.StartRecording();
                }
            }
            // The placeholder entry has no ThisDevice, so with no capture device found, no
            // microphone capture is started.
            if (SelectedAudioDevice.ThisDevice != null)
            {
                if (this.MicrophoneCapture == null)
                {
                    // The WaveIn device whose ProductName the selected endpoint's name starts with, as
                    // the device list matches them; 0 when none does.
                    this.MicrophoneCapture = new WaveInEvent { DeviceNumber = Enumerable.Range(0, WaveIn.DeviceCount).FirstOrDefault(i => SelectedAudioDevice.Description.StartsWith(WaveIn.GetCapabilities(i).ProductName)) };
                    if (IsRecordSpeaker)
                    {//一定要保持统一格式，否则会出现噪音
                        this.MicrophoneCapture.WaveFormat = this.SpeakerCapture.WaveFormat;
                    }
                    else
                    {
                        // The model's sample rate and channel count define 16-bit PCM; for
                        // example, 44100 and 2 give 44.1 kHz stereo.
                        this.MicrophoneCapture.WaveFormat = new WaveFormat(model.SampleRate, model.Channel);
                    }
                    // The name is worked out from the files in the folder at this moment.
                    captureDeviceFileName = CreateFileName();
                    var writer = new WaveFileWriter(System.IO.Path.Combine(outputFolder, captureDeviceFileName), this.MicrophoneCapture.WaveFormat);
                    this.MicrophoneCapture.DataAvailable += (s, a) =>
                    {

                        if (this._recorderState != RecorderState.Recording)
                        {
                            return;
                        }

                        // Only BytesRecorded bytes are written, not the full buffer.
                        writer.Write(a.Buffer, 0, a.BytesRecorded);

                    };

                    this.MicrophoneCapture.RecordingStopped += (s, a) =>
                    {
                        writer.Dispose();
                        writer = null;
                        this.MicrophoneCapture.Dispose();
                        this.MicrophoneCapture = null;
                        this.microphoneCompleted = true;
                        // As with the speaker handler, this either returns early after a user stop
                        // or stops the other capture and starts mixing when the microphone stopped
                        // on its own.
                        StopRecordCommandExecuted();
                    };

                    MicrophoneCapture.StartRecording();
                }

            }
        }

        /// <summary>
        /// Reset only by StopRecordCommandExecuted; a pause leaves it as it is.
        /// </summary>
        TimeSpan RecordTimeSpan;

        DispatcherTimer dispatcherTimer;

        private string timeLimit;

        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value is unchanged.
        /// </summary>
        public string TimeLimit { get => timeLimit; set { timeLimit = value; RaisePropertyChanged(() => TimeLimit); } }

        /// <summary>
        /// TimeLimit is read as whole minutes. The stop fires on the first tick past the limit; for
        /// example, "2" gives 120 seconds and stops at tick 121. Text that is not a number sets no
        /// limit.
        /// </summary>
        private void OnTick(object sender, EventArgs e)
        {
            RecordTimeSpan += TimeSpan.FromSeconds(1.0);
            RecordTime = RecordTimeSpan;
            if (int.TryParse(TimeLimit, out int limitMinutes))
            {
                // A limit of "0" stops on the first tick, because 1 second is greater than 0.
                var limitSeconds = limitMinutes * 60;
                if (RecordTimeSpan.TotalSeconds > limitSeconds)
                {
                    StopRecordCommandExecuted();
                }
            }
        }

        string GetFileName()
        {
            // GUID names do not start with the localized base name, so they never shift the
            // numbering in CreateFileName.
            return Guid.NewGuid().ToString() + ".wav";
        }

        /// <summary>
        /// Counts the files, of any extension, whose name starts with the localized base name B,
        /// and uses that count as the first suffix to try. For example, with B.wav and B(1).wav the
        /// count is 2, giving B(2); with only B(1).wav the count is 1, B(1) is taken, and FileName
        /// steps on to B(2). With no matches the plain name B is used.
        /// </summary>
        string CreateFileName()
        {
            DirectoryInfo directory = new DirectoryInfo(outputFolder);
            var fileInfos = directory.GetFiles();
            int index = 0;
            string name = Common.Core.LanguageHelper.GetValue("AudioRecord");
            foreach (var fileInfo in fileInfos)
            {
                var existingName = Path.GetFileNameWithoutExtension(fileInfo.FullName);
                if (existingName.StartsWith(name))
                {
                    index += 1;
                }
            }

            FileName(fileInfos, name, index, out string uniqueName);
            return uniqueName + ".wav";
        }

        void FileName(FileInfo[] fileInfos, string name, int index, out string fileName)
        {
            // Index 0 gives the bare base name; any other index gives "base(index)".
            string filename = index > 0 ? string.Format("{0}({1})", name, index) : name;
            fileName = filename;

            // Names are compared without extension, so an existing B.mp4 also blocks B. The
            // recursion ends, because the folder listing is finite.
            if (fileInfos.Where(f => Path.GetFileNameWithoutExtension(f.FullName) == filename).Count() > 0)
            {
                index += 1;
                FileName(fileInfos, name, index, out fileName);
            }
        }
        #endregion
    }

    /// <summary>
    /// Only OnDeviceStateChanged acts. Audio endpoint notifications arrive outside the UI thread,
    /// so it posts the rebuild to the window's Dispatcher with BeginInvoke.
    /// </summary>
    public class AudioDevicesListener : IMMNotificationClient
    {
        MainWindowViewModel ViewModel { get; set; }
        public AudioDevicesListener(MainWindowViewModel viewModel)
        {
            this.ViewModel = viewModel;
        }

        void IMMNotificationClient.OnDefaultDeviceChanged(DataFlow flow, Role role, string defaultDeviceId)
        {

        }

        void IMMNotificationClient.OnDeviceAdded(string pwstrDeviceId)
        {

        }

        void IMMNotificationClient.OnDeviceRemoved(string deviceId)
        {

        }

        void IMMNotificationClient.OnDeviceStateChanged(string deviceId, DeviceState newState)
        {
            this.ViewModel.ThisWindow.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The rebuild replaces AudioDeviceViewModels and resets SelectedAudioDevice to the
                // first entry.
                this.ViewModel.ListeningAudioDevices();
            }));
        }

        void IMMNotificationClient.OnPropertyValueChanged(string pwstrDeviceId, PropertyKey key)
        {

        }
    }
}
