/*
 * Declares a sound playback contract by sound type, file name or full path, with optional looping,
 * plus stopping.
 */
namespace Com.FenvoTo
{
    /// <summary>
    /// 声音播放
    /// </summary>
    interface ISoundManager
    {
        void Sound(SoundType soundType);
        void Sound(SoundType soundType,bool isLoop);
        void Play(string fileName,bool isLoop);
        /// <summary>
        /// playCount defaults to one when the caller omits it.
        /// </summary>
        void PlaySpecifyPath(string path, bool isLoop, int playCount=1);
        void Stop();
    }

    /// <summary>
    /// 声音类型
    /// </summary>
    public enum SoundType
    {
        默认声音=0
    }
}
