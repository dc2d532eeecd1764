/*
 * Holds one attachment as a raw byte body, a long client id and three name strings, each assigned
 * through the base SetProperty with its own property name; with no constructor, every field starts
 * null or zero until set.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes {
    /// <summary>
    /// A class that contains temporary attachment data
    /// </summary> 
    public class MTempAttachment : BindableBase, IBean {
        /// <summary>
        /// Returns a fixed qualified type name for IBean; the string does not follow the C#
        /// namespace, so renaming or moving this class leaves it unchanged.
        /// </summary>
        public virtual string getJavaEntityClassName() {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.MTempAttachment";
        }

        private byte[]        _Body;
        private long          _ClientId;
        private string        _FileExtension;
        private string        _Filename;
        private string        _Name;

		/// <summary>
		/// Only the array reference passes through SetProperty; writing into the elements of the
		/// array already stored does not call this setter.
		/// </summary>
		public byte[] Body {
			get { 
				return this._Body; 
			}
			set{ 
				base.SetProperty(ref  this._Body, value, "Body"); 
			}
		}

		public long ClientId {
			get { 
				return this._ClientId; 
			}
			set{ 
				base.SetProperty(ref  this._ClientId, value, "ClientId"); 
			}
		}

		public string FileExtension {
			get { 
				return this._FileExtension; 
			}
			set{ 
				base.SetProperty(ref  this._FileExtension, value, "FileExtension"); 
			}
		}

		public string Filename {
			get { 
				return this._Filename; 
			}
			set{ 
				base.SetProperty(ref  this._Filename, value, "Filename"); 
			}
		}

		public string Name {
			get { 
				return this._Name; 
			}
			set{ 
				base.SetProperty(ref  this._Name, value, "Name"); 
			}
		}
	}
}
