/*
 * Contract for a versioned form made of screens, exposing its names, its validation state and a
 * lookup of scripts by script type.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace MOT.Communication.Datatypes.Form
{
	public interface IForm
	{
		string Description { get; set; }
		string FormName { get; set; }
		string UniqueName { get; }
		string ObjectType { get; }
		long VersionId { get; set; }
		List<IFormScreen> Screens { get; set; }
		bool Validated { get; }
		string GetScript(string scriptType);
	}
}
