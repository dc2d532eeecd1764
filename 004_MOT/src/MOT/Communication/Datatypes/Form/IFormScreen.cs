/*
 * Contract for one screen of a form: its fields and tables, list behavior, layout settings and
 * visibility. ExpanderOpen is a nullable bool, so it can also be left unset.
 */
using System.Collections.Generic;

namespace MOT.Communication.Datatypes.Form
{
	public interface IFormScreen
	{
		string Description { get; set; }
		List<IFormField> Fields { get; set; }
		List<MFormTable> Tables { get; set; }
		int Id { get; set; }
		bool IsList { get; set; }
		bool ListExtendable { get; set; }
		string ObjectType { get; set; }
		string Name { get; set; }
        string Title { get; set; }
        bool Hidden { get; set; }
        string LayoutType { get; set; }
        bool? ExpanderOpen { get; set; }
        string GridTemplateColumns { get; set; }
	}
}
