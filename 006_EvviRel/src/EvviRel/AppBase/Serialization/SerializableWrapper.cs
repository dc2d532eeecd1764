using EvviRel.AppBase.Xml;

namespace EvviRel.AppBase.Serialization
{
	/// <summary>
	/// Carries any value through BinarySerialization, which writes beans: DBUtils stores the value
	/// of a blob-serialized column inside one and unpacks it on reading.
	/// </summary>
	public class SerializableWrapper : IBean
	{
		public object content { get; set; }

		/// <summary>
		/// No server-side counterpart; the type's own name is written.
		/// </summary>
		public string getJavaEntityClassName()
		{
			return null;
		}
	}
}
