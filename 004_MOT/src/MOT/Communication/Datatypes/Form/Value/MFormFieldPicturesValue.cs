/*
 * Attachment list value for pictures: the inherited MAttachTo list plus an attachment type name
 * string.
 */
using EvviRel.AppBase.Model;
using MOT.Communication.Datatypes.Form.Value;

namespace MOT.Communication.Datatypes.Form.Value
{
	public class MFormFieldPicturesValue : MFormFieldBlobsValue
	{
		private string _AttachmentTypeName;
		public string AttachmentTypeName
		{
			get
			{
				return _AttachmentTypeName;
			}
			set
			{
				SetProperty(ref _AttachmentTypeName, value, "AttachmentTypeName");
			}
		}

		/// <summary>
		/// Overrides the override in MFormFieldBlobsValue, so this subclass reports its own Java
		/// class name.
		/// </summary>
		public override string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.value.MFormFieldPicturesValue";
		}
	}
}
