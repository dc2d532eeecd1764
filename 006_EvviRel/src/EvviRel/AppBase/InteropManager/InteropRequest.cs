using Newtonsoft.Json;

namespace EvviRel.AppBase.InteropManager
{
	/// <summary>
	/// A call from the page's script: method MethodName of the plugin registered as ServiceName,
	/// with Arguments; Id is echoed in the InteropResponse. Callback arguments arrive as
	/// IJsCallback (see InteropSerializer).
	/// </summary>
	public class InteropRequest
	{
		[JsonProperty(PropertyName = "id")]
		public int Id { get; set; }

		[JsonProperty(PropertyName = "serviceName")]
		public string ServiceName { get; set; }

		[JsonProperty(PropertyName = "methodName")]
		public string MethodName { get; set; }

		[JsonProperty(PropertyName = "arguments")]
		public object[] Arguments { get; set; } = new object[0];
	}
}
