/*
 * Two callback contracts: one receives an RPC message with its typed result or an exception, and
 * the other sends a message.
 */
namespace MOT.Communication
{
  public interface IAsyncResultHandler<T>
  {
    void AsyncResultHandler( Datatypes.MRpcMessage msg, T result, System.Exception exception );
  }

  public interface ICommunicationMessageHandler
  {
    void SendMessage( CommMessage msg );
  }
}
