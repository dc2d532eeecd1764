using System.Net.Http;

namespace EvviRel.AppBase.Communication
{
    /// <summary>
    /// Communication interface to build connectors differents for differents platforms
    /// </summary>
    public interface IConnectionBuilder
    {
        /// <summary>
        /// Compression stays off unless enableCompression is passed as true.
        /// </summary>
        HttpMessageHandler CreateCustomHttpMessageHandler(bool enableCompression = false);
    }
}
