/*
 * Implements the communication channel for the binary "evvirel0" schema. Callers read ContentType
 * and ContentEncoding for the transport headers, wrap the raw stream with EncodeStream or
 * DecodeStream, and then serialize a bean into it or read one back, either synchronously or with a
 * cancellation token. The base hooks return the stream unchanged, so subclasses add compression by
 * overriding only those hooks.
 */
using EvviRel.AppBase.Serialization;
using EvviRel.AppBase.Xml;
using System.Threading;
using System.Threading.Tasks;

namespace EvviRel.AppBase.Communication.CommunicationChannel
{
    /// <summary>
    /// Channel that writes requests in the binary "evvirel0" schema without compression;
    /// subclasses override the encode and decode hooks to wrap the stream.
    /// </summary>
    public class BinaryCommunicationchannel : ICommunicationChannel
    {
        public const string CONTENT_TYPE = "application/binary;schema=evvirel0";
        public const string CONTENT_ENCODING_PLAIN = "plain";

        public virtual string ContentType
        {
            get
            {
                return BinaryCommunicationchannel.CONTENT_TYPE;
            }
        }

        public virtual string ContentEncoding
        {
            get
            {
                return CONTENT_ENCODING_PLAIN;
            }
        }

        /// <summary>
        /// Identity hook: callers write straight into the given stream, while overrides return a
        /// wrapping stream instead.
        /// </summary>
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
            var serial = new BinarySerialization();
            // The schema name is fixed here, unlike Deserialize, which takes its schema version
            // from the caller.
            serial.Serialize(stream, request, "evvirel0", SerlializationDestination.Comm);
        }

        public IBean Deserialize(System.IO.Stream stream, string schemaVersion)
        {
            // The explicit cast throws InvalidCastException if the decoded object is not an IBean.
            return (IBean)new BinaryDeserialization().Deserialize(stream, schemaVersion);
        }

        public async Task<IBean> DeserializeAsync(CancellationToken ct, System.IO.Stream instream, string schemaVer)
        {
            return (IBean)await new BinaryDeserialization().DeserializeAsync(ct, instream, schemaVer);
        }
    }
}
