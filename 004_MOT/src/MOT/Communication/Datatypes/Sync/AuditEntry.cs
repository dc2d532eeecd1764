/*
 * Declares two web page sync types. MWebPageSyncObject is a bindable bean with a content string
 * and a postprocessing flag. MWebPageSyncResult extends MSyncResult with the name or path text of
 * an SQLite file. Each type overrides or defines getJavaEntityClassName to return its own fixed
 * Java-style class name.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Sync
{
    public class MWebPageSyncObject : BindableBase, IBean
    {
        string _Content;
        bool _Postprocessing;

        public virtual string getJavaEntityClassName()
        { return "ch.evvirel.mlogistics.monomot.comm.datatypes.sync.MWebPageSyncObject"; }

        public string Content
        {
            get { return this._Content; }
            set { SetProperty(ref this._Content, value); }
        }

        public bool Postprocessing
        {
            get { return this._Postprocessing; }
            set { SetProperty(ref this._Postprocessing, value); }
        }

    }
}

namespace MOT.Communication.Datatypes.Sync      
{
    public class MWebPageSyncResult : MSyncResult
    {
        /// <summary>
        /// Plain string. This class does not open, check or read the file it names.
        /// </summary>
        string _SqliteFile;

        public override string getJavaEntityClassName()
        { return "ch.evvirel.mlogistics.monomot.comm.datatypes.sync.MWebPageSyncResult"; }

        public string SqliteFile
        {
            get { return this._SqliteFile; }
            set { SetProperty(ref this._SqliteFile, value); }
        }

    }
}
