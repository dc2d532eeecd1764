/*
 * Holds one error report: a message with its optional time, a stack trace, a log text and a user
 * name. All are stored values written through SetProperty.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using EvviRel.AppBase.Db;
using System;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;

namespace MOT.Communication.Datatypes
{
    public class MMonoMOTError: BindableBase, IBean
    {
        // MMonoMOTError attributes
        private string _Log;
        private string _Message;
        /// <summary>
        /// Nullable, so a report built without a time carries null rather than a default date.
        /// </summary>
        private DateTime? _MessageTime;
        private string _StackTrace;
        private string _Username;
 
        public string Log
        {
            get { return _Log; }
            set { SetProperty(ref _Log, value); }
        }
        public string Message
        {
            get { return _Message; }
            set { SetProperty(ref _Message, value); }
        }
        public DateTime? MessageTime
        {
            get { return _MessageTime; }
            set { SetProperty(ref _MessageTime, value); }
        }
        public string StackTrace
        {
            get { return _StackTrace; }
            set { SetProperty(ref _StackTrace, value); }
        }
        public string Username
        {
            get { return _Username; }
            set { SetProperty(ref _Username, value); }
        }
    
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.MMonoMOTError";
        }
    }
}
