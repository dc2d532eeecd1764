/*
 * Implements the communication channel for the XML "evvirel1" schema with plain encoding. The
 * encode and decode hooks pass the stream through unchanged. Beans are written by BeanSerializer
 * and read back by BeanParser, either synchronously or with a cancellation token.
 */
using EvviRel.AppBase.Xml;
using System.Threading;
using System.Threading.Tasks;

namespace EvviRel.AppBase.Communication.CommunicationChannel
{
    /// <summary>
    /// Channel for the XML "evvirel1" schema with plain encoding.
    /// </summary>
    public class XMLCommunicationchannel : ICommunicationChannel
    {
        public const string CONTENT_TYPE = "application/xml;schema=evvirel1";
        public const string CONTENT_ENCODING = "plain";

        /// <summary>
        /// This property is not virtual, unlike the encoding and stream hooks, so subclasses can
        /// change compression but not the content type.
        /// </summary>
        public string ContentType
        {
            get
            {
                return CONTENT_TYPE;
            }
        }

        public virtual string ContentEncoding
        {
            get
            {
                return CONTENT_ENCODING;
            }
        }

        public virtual System.IO.Stream EncodeStream(System.IO.Stream stream)
        {
            return stream;
        }

        public virtual System.IO.Stream DecodeStream(System.IO.Stream stream)
        {
            return stream;
        }

        public void Serialize(IBean request, System.IO.Stream stream)
        {
            var serial = new BeanSerializer();
            serial.Serialize(request, stream, EvviRel.AppBase.Serialization.SerlializationDestination.Comm);
        }

        public IBean Deserialize(System.IO.Stream stream, string schemaVersion)
        {
            // The schemaVersion argument is not used here, and only the stream is passed to the
            // parser.
            return BeanParser.Parse(stream);
        }

        public async Task<IBean> DeserializeAsync(CancellationToken ct, System.IO.Stream stream, string schemaVersion)
        {
            // The cancellation token is handed on to the parser, and the result needs no cast.
            return await BeanParser.ParseAsync(ct, stream);
        }
    }
}
