namespace EvviRel.AppBase
{
    /// <summary>
    /// Container for recorded audio data and related meta info.
    /// </summary>
    public class RecordedAudio
    {
        /// <summary>
        /// The setter stores the caller's array itself, so later changes to that array show up in
        /// Content.
        /// </summary>
        private byte[] _Content;

        /// <summary>
        /// Content of the audio file.
        /// </summary>
        public byte[] Content
        {
            get { return _Content; }
            set { _Content = value; }
        }

        private string _FileExtention;

        /// <summary>
        /// File extension including the dot.
        /// </summary>
        public string FileExtention
        {
            get { return _FileExtention; }
            set { _FileExtention = value; }
        }
    }
}
