using System.Threading;
using System.Net.Http;
using AppBase.Communication.Datatypes;
using EvviRel.AppBase.Xml;

namespace EvviRel.AppBase.Communication
{
    /// <summary>
    /// Interface fot the communication layer.
    /// Every communication  must implement this interface.
    /// It is intended to support different encodings and
    /// the same protocol.
    /// Before to send something the transport must be
    /// provided the following informations:
    /// uri: the uri of the service;
    /// encoding: the encoding formt used (json/xml);
    /// 
    /// </summary>
	public interface ICommunicationTransport
	{
		/// <summary>
		/// This property is a timeout that overrides the timeout
		/// configured by the properties <see cref="Timeout"/>
		/// 
		/// The communication transport uses first this timoeut,
		/// then, if null, tries with <see cref="Timeout"/>
		/// </summary>
		int? TimeoutOverride { get; set; }

		/// <summary>
		/// Sends an RPC request made of Bean serializable
		/// objects and returns an Objet containing the response
		/// body.
		/// </summary>
		/// <returns>The Rpc request.</returns>
		/// <param name="request">Request.</param>
		IBean SendRpcRequest(IRpc request,CancellationToken? cancellationtoken, int timeout);
	}
}
