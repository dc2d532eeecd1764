/*
 * Carries an int code and a message string, each written through SetProperty.
 */
using System;

using EvviRel.AppBase.Xml;
using EvviRel.AppBase.Model;

namespace MOT.Communication.Datatypes.Warehousing
{
    public class MMovementRes : BindableBase, IBean
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.warehousing.MMovementRes";
        }

        /// <summary>
        /// The class attaches no meaning to particular Code values, and Code reads 0 when not set.
        /// </summary>
        private System.Int32 _Code;
        private System.String _Message;

		public int Code {
			get { 
				return this._Code; 
			}
			set{ 
				base.SetProperty(ref  this._Code, value, "Code"); 
			}
		}

		public string Message {
			get { 
				return this._Message; 
			}
			set{ 
				base.SetProperty(ref  this._Message, value, "Message"); 
			}
		}
	}
}
