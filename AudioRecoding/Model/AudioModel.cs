/*
 * Represents one recorded file in the list and plays it with NAudio. The first Play opens an
 * AudioFileReader, routes it through an eight-band Equalizer into a WaveOutEvent, and starts a
 * background task that copies the reader's position into CurrentTime every 100 ms until the end or
 * a cancel. readLock keeps that copy and a user seek through the CurrentTime setter from touching
 * the reader at once. Deselecting or renaming releases player and reader so the next Play reopens
 * the file; Delete also removes the file from disk.
 */
using AudioRecoding.View;
using AudioRecoding.ViewModel;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using NAudio.Wave;

using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using RelayCommand = GalaSoft.MvvmLight.Command.RelayCommand;

namespace AudioRecoding.Model
{
    public class AudioModel : ViewModelBase
    {
        private string id;

        public string Id
        {
            get { return id; }
            set { Set(ref id, value); }
        }

        private string audioTitle;

        public string AudioTitle
        {
            get { return audioTitle; }
            set { Set(ref audioTitle, value); }
        }
        private string audioFileName;

        public string AudioFileName
        {
            get { return audioFileName; }
            set { Set(ref audioFileName, value); }
        }
        private DateTime audioCreateTime;

        public DateTime AudioCreateTime
        {
            get { return audioCreateTime; }
            set { Set(ref audioCreateTime, value); }
        }

        private TimeSpan audioTimeSpan;
        public TimeSpan AudioTimeSpan
        {
            get { return audioTimeSpan; }
            set { Set(ref audioTimeSpan, value); }
        }
        private bool isSelected;

        public bool IsSelected
        {
            get { return isSelected; }
            // Each change to IsSelected runs AutoClose, so unselecting a row stops and frees its
            // playback.
            set { Set(ref isSelected, value); AutoClose(); }
        }
        private bool isRename;

        public bool IsRename
        {
            get { return isRename; }
            set { Set(ref isRename, value); }
        }
        private bool isPlay;

        public bool IsPlaying
        {
            get { return isPlay; }
            set { Set(ref isPlay, value); }
        }
        public RelayCommand OpenFolderCommand
        {
            get
            {
                // Explorer's /select switch opens the folder holding AudioFileName with that file
                // highlighted; a new command object is built on every read.
                return new RelayCommand(() => {

                    var cmd = new Process()
                    {
                        StartInfo = new ProcessStartInfo
                        {
                            FileName = "explorer",
                            Arguments = "/select," + AudioFileName
                        }
                    };
                    cmd.Start();
                });
            }
        }

        /// <summary>
        /// Null until the first Play and again after AutoClose or UpdateName; the polling task and
        /// the CurrentTime setter both check for null.
        /// </summary>
        private AudioFileReader reader { get; set; }

        public TimeSpan CurrentTime
        {
            get { return currentTime; }
            set
            {
                // Assigning this also seeks the reader. The polling task only updates the shown
                // value, so playback is not re-seeked every poll.
                Set(ref currentTime, value);
                lock (readLock)
                {
                    if (reader != null)
                    {
                        reader.CurrentTime = CurrentTime;
                    }

                }
            }
        }
        public RelayCommand PlayCommand
        {
            get
            {
                return new RelayCommand(() => {

                    // Resuming from pause returns early without a new token or poll task, because
                    // the task started by the earlier Play keeps looping while paused.
                    if (player != null)
                    {
                        if (player.PlaybackState == PlaybackState.Paused)
                        {
                            player.Play();
                            IsPlaying = true;
                            return;
                        }
                    }

                    IsPlaying = true;
                    cancellationToken = new CancellationTokenSource();
                    try
                    {
                        // The file is opened only when nothing is open yet, so pressing Play after
                        // a finished run reuses the same reader and player.
                        if (player == null || reader == null)
                        {
                            reader = new AudioFileReader(AudioFileName);

                            equalizer = new Equalizer(reader,bands);

                            player = new WaveOutEvent();
                            player.Init(equalizer);
                        }
                        // After a run to the end CurrentTime equals TotalTime; rewinding to byte 0
                        // makes Play start over instead of finishing at once.
                        if (reader.CurrentTime == reader.TotalTime)
                        {
                            reader.Position = 0;
                        }
                        player.Play();
                        
                    }
                    catch
                    {
                        // Any failure to open or initialise releases the file, removes this row from
                        // the Home list and recomputes HasAudio.
                        reader?.Dispose();
                        CustomDialog dialog = new CustomDialog("文件打开失败", "文件不存在或已损坏", false)
                        {
                            Owner = Application.Current.MainWindow,
                            WindowStartupLocation = WindowStartupLocation.CenterOwner
                        };
                        dialog.ShowDialog();

                        App.Locator.Home.AudioModels.Remove(this);
                        App.Locator.Home.HasAudio = App.Locator.Home.AudioModels.Count > 0;
                        return;
                    }


                    // Loops every 100 ms on a pool thread until the reader reaches TotalTime, is
                    // released, or this Play's token is cancelled; Dispatcher.Invoke raises each
                    // update on the UI thread and waits for it.
                    Task.Run(() =>
                    {
                        try
                        {
                            while (reader != null && reader.CurrentTime < reader.TotalTime)
                            {
                                if (cancellationToken.IsCancellationRequested)
                                {
                                    break;
                                }
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    lock (readLock)
                                    {
                                        Set(nameof(CurrentTime), ref currentTime, reader.CurrentTime);
                                    }
                                });

                                Thread.Sleep(100);

                            }
                            // One last update after the loop shows the final position, such as the
                            // full length when playback ran to the end.
                            if (reader != null)
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    lock (readLock)
                                    {
                                        Set(nameof(CurrentTime), ref currentTime, reader.CurrentTime);
                                    }
                                });
                            }
                        }
                        catch
                        {

                        }
                        // Any exception in the loop, for example from a reader released mid-run,
                        // is swallowed, and IsPlaying is still cleared when the task ends.
                        IsPlaying = false;
                    });
                }, false);
            }
        }
        /// <summary>
        /// Replaced on each fresh Play; Delete and UpdateName cancel it to stop the current poll
        /// task.
        /// </summary>
        private CancellationTokenSource cancellationToken;

        private TimeSpan currentTime=TimeSpan.Zero;
        /// <summary>
        /// Held while the reader's position is set by a seek or read by the poll, so the two never
        /// use the reader at the same moment.
        /// </summary>
        private readonly object readLock = new object();
        private IWavePlayer player;

        /// <summary>
        /// Passed to the Equalizer built on each fresh open, so the same band objects serve every
        /// reopen.
        /// </summary>
        private readonly EqualizerBand[] bands;

        Equalizer equalizer;
        public RelayCommand PauseCommand
        {
            get
            {
                return new RelayCommand(() =>
                {

                    // Only a playing player is paused; pausing leaves the poll task running, which
                    // the Play command's resume path relies on.
                    if (player.PlaybackState == PlaybackState.Playing)
                    {
                        player.Pause();
                        IsPlaying = false;
                    }
                }, false);
            }
        }
        public AudioModel()
        {
            // Eight bands at 0.8 bandwidth from 100 Hz to 9600 Hz, all starting at zero gain.
            bands = new EqualizerBand[]{
                new EqualizerBand { Bandwidth = 0.8f, Frequency = 100, Gain = 0},
                new EqualizerBand { Bandwidth = 0.8f, Frequency = 200, Gain = 0},
                new EqualizerBand { Bandwidth = 0.8f, Frequency = 400, Gain = 0},
                new EqualizerBand { Bandwidth = 0.8f, Frequency = 800, Gain = 0},
                new EqualizerBand { Bandwidth = 0.8f, Frequency = 1200, Gain = 0},
                new EqualizerBand { Bandwidth = 0.8f, Frequency = 2400, Gain = 0},
                new EqualizerBand { Bandwidth = 0.8f, Frequency = 4800, Gain = 0},
                new EqualizerBand { Bandwidth = 0.8f, Frequency = 9600, Gain = 0}
            };
            
        }
        public void Delete()
        {
            // Cancelling first ends the poll loop; the player and reader are then disposed so the
            // file is no longer held and File.Delete can remove it, with any failure ignored.
            cancellationToken?.Cancel();
            try
            {
                
                player?.Dispose();
                reader?.Dispose();
                File.Delete(AudioFileName);
            }
            catch { }
        }

        private void AutoClose()
        {
            // Releases playback on deselect and resets the position; the CurrentTime setter finds
            // reader null here and skips the seek.
            if (IsSelected == false)
            {
                player?.Dispose();
                reader?.Dispose();
                player = null;
                reader = null;
                CurrentTime = TimeSpan.Zero;

            }
        }

        public void UpdateName(string title)
        {
            // Releases the player and reader as Delete does, so the file can be moved; the next
            // Play opens it again under its new name.
            cancellationToken?.Cancel();
            try
            {
                player?.Dispose();
                reader?.Dispose();
                player = null;
                reader = null;
                // Moves the file and keeps its extension: "memo" gives
                // Documents\SpeakerRecording\memo.wav for a .wav file, and AudioFileName follows it.
                string newAudioFileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "SpeakerRecording", title + Path.GetExtension(AudioFileName));
                File.Move(AudioFileName, newAudioFileName);
                AudioFileName = newAudioFileName;
            }
            catch
            {
                // A move that fails, for example onto an existing file, leaves the file as it was,
                // and the title goes back to its name, so the rename is not shown as done.
                AudioTitle = Path.GetFileNameWithoutExtension(AudioFileName);
            }

        }
    }
}
