namespace AudioRecoding.ViewModel
{
    /// <summary>
    /// 录音文件的状态
    /// </summary>
    public enum RecorderState
    {
        /// <summary>
        /// 正在录音
        /// </summary>
        Recording = 0,
        /// <summary>
        /// 暂停录音
        /// </summary>
        Paused = 1,
        /// <summary>
        /// 没有录音
        /// </summary>
        NotRecording = 2,
    }
}
