/*
 * Supplies the HTTP message handler for the shared connection code: a plain HttpClientHandler with
 * GZip decompression turned on only when asked for and supported. A subclass can override it to
 * customise the handler.
 */
using EvviRel.AppBase.Communication;
using System.Net;
using System.Net.Http;

namespace Platform_Win.Communication
{

    public class WinConnectionBuilder : IConnectionBuilder
    {
        public WinConnectionBuilder() 
        { }

        public virtual HttpMessageHandler CreateCustomHttpMessageHandler(bool enableCompression = false)
        {
            HttpClientHandler handler = new HttpClientHandler();

            if (enableCompression && handler.SupportsAutomaticDecompression)
            {
                handler.AutomaticDecompression = DecompressionMethods.GZip;
            }

            return handler;
        }
    }
}
