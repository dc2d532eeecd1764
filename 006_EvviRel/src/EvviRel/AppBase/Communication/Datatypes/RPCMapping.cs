#if GWT
using System.Collections.Generic;
#else
using System.Collections.Generic;
#endif

using System;
using EvviRel.AppBase.Xml;

namespace EvviRel.AppBase.Communication.Datatypes
{
    [Obsolete("Unused", true)]
    public class RPCMapping : IBean
    {
        string mServiceName;
        string mMethodName;
        
        bool mSvrPersistResponse;

        List<Object> mParamList;
        int mMsgCounter;
        int mGUID;
        
        internal bool binData { get; set; }
        internal bool unbounded { get; set; }

        DateTime mSysDate;

        public string getJavaEntityClassName() { return "Cyvimex.Net.Communication.Datatypes.RPCMapping"; }

        public string serviceName { get { return mServiceName; } set { mServiceName = value; } }
        public string methodName { get { return mMethodName; } set { mMethodName = value; } }
        
        
        public bool SvrPersistResponse { get { return this.mSvrPersistResponse; } set { this.mSvrPersistResponse = value; } }
        public List<Object> paramList { get { return this.mParamList; } set { this.mParamList = value; } }
        public int msgCounter { get { return this.mMsgCounter; } set { this.mMsgCounter = value; } }
        public int GUID { get { return this.mGUID; } set { this.mGUID = value; } }
        
        public DateTime sysDate { get { return this.mSysDate; } set { this.mSysDate = value; } }

        public override string ToString()
        {
            var paramCSV = serviceName + "." + methodName +"(";  
            
            if (paramList != null)
            {
                for (int i = 0; i < paramList.Count; i++)
                {
                    object paramo = paramList[i];
                    if (paramo == null)
                    {
                        paramCSV += "null";
                    }
                    else
                    {
                        paramCSV += paramo.GetType().FullName;
                    }
                    
                    if (i < paramList.Count - 1) paramCSV += ", ";
                }
            }

            paramCSV += ")";

            return paramCSV;
        }

    }
}
