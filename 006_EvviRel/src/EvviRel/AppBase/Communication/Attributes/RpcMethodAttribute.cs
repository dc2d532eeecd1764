/*
 * Marks a method as callable by remote procedure call under a public name, with three flags
 * (asynchronous, persistent, server-persistent) that stay false unless set by name in the
 * attribute usage. Only one instance may sit on a method, and overrides inherit it.
 */
using System;

namespace EvviRel.AppBase.Communication.Attributes
{
    [AttributeUsage(AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
	public sealed class RpcMethodAttribute : System.Attribute
	{
		readonly string mPublicMethodName;
		bool mAsynchronous;
        bool mPersistent;
        bool mSvrPersistent;

		/// <summary>
		/// The public name is fixed here, while the flags remain writable afterwards.
		/// </summary>
		public RpcMethodAttribute(string publicMethodName)
		{
			mPublicMethodName = publicMethodName;
			Asynchronous = false;
			Persistent = false;
			SvrPersistent = false;
		}
        
		public string PublicMethodName
		{
			get { return mPublicMethodName; }
		}

		public bool Asynchronous
		{
			get { return mAsynchronous; }
			set { mAsynchronous = value; }
		}

        public bool Persistent
        {
            get { return mPersistent; }
            set { mPersistent = value; }
        }

        public bool SvrPersistent
        {
            get { return mSvrPersistent; }
            set { mSvrPersistent = value; }
        }

    }
}
