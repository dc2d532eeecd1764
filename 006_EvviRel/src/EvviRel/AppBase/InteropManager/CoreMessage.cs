using Newtonsoft.Json;

namespace EvviRel.AppBase.InteropManager
{
	/// <summary>
	/// A message from the host to the page's script: what kind it is (e.g. "WebReady", or "cb"
	/// for a callback) and its content.
	/// </summary>
	public class CoreMessage
	{
		[JsonProperty(PropertyName = "commandType")]
		public string CommandType { get; set; }

		[JsonProperty(PropertyName = "command")]
		public object Command { get; set; }
	}
}
