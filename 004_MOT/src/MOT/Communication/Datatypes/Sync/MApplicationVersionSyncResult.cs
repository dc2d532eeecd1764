/*
 * Carries an application-version answer on top of the common fields inherited from MSyncResult:
 * whether an update is mandatory, where to fetch it and which version it is. Each property reads
 * its private field and writes through the inherited SetProperty with a hand-written name string.
 */
namespace MOT.Communication.Datatypes.Sync
{
    public class MApplicationVersionSyncResult : MSyncResult
    {
        /// <summary>
        /// Overrides the base name so that a result held as an MSyncResult still reports this
        /// subclass's own Java-style class name.
        /// </summary>
        public override string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.sync.MApplicationVersionSyncResult";
        }

        public bool MandatoryUpdate
        {
            get
            {
                return _MandatoryUpdate;
            }
            set
            {
                SetProperty(ref _MandatoryUpdate, value, "MandatoryUpdate");
            }
        }
        public string MotDownloadUrl
        {
            get
            {
                return _MotDownloadUrl;
            }
            set
            {
                SetProperty(ref _MotDownloadUrl, value, "MotDownloadUrl");
            }
        }
        public string MotVersion
        {
            get
            {
                return _MotVersion;
            }
            set
            {
                SetProperty(ref _MotVersion, value, "MotVersion");
            }
        }

        #region
        private bool _MandatoryUpdate;
        private string _MotDownloadUrl;
        private string _MotVersion;

        #endregion
    }
}
