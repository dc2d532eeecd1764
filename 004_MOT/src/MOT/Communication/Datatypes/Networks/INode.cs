/*
 * Contract for one node of a network, describing its form, plug-in, milestone and looping flags,
 * automatic-start and auto-complete behavior, and its parameters.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Communication.Datatypes.Warehousing.Materials;

namespace MOT.Communication.Datatypes.Networks
{
	public interface INode
	{
        bool AutoComplete { get; set; }

        bool AutoStartPlugin { get; set; }

        int? AutomaticChosenNodeId { get; set; }

		int? ChooseId { get; set; }

        string Description { get; set; }

        /// <summary>
        /// JSON serialization skips Form, so a deserialized node arrives with Form unset, while
        /// AdditionalForms is still included.
        /// </summary>
        [JsonIgnore]
        IForm Form { get; set; }

        List<IForm> AdditionalForms { get; set; }

		int? FormId { get; set; }

		int Id { get; set; }

		string LocalizedText { get; set; }

		bool Looping { get; set; }
		
		bool Milestone { get; set; }

		string MilestoneName { get; set; }

        string Name { get; set; }

		int NodeId { get; set; }

		string PlugIn { get; set; }

		string StateName { get; set; }

		string TypeName { get; set; }

        string SubnetName { get; set; }

		List<INodeParameter> Parameters { get; set; }

	    bool Changed { get; set; }
	}
}
