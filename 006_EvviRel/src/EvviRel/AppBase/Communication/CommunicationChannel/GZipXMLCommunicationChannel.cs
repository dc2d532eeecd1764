/*
 * XML channel that reports "gzip" as its encoding and wraps streams in GZipStream.
 */
namespace EvviRel.AppBase.Communication.CommunicationChannel
{
    public class GZipXMLCommunicationChannel : XMLCommunicationchannel
    {
        public const string GZIP_ENCODING = "gzip";

        public override string ContentEncoding
        {
            get
            {
                return GZIP_ENCODING;
            }
        }

        public override System.IO.Stream EncodeStream(System.IO.Stream stream)
        {
            return new System.IO.Compression.GZipStream(stream, System.IO.Compression.CompressionMode.Compress);
        }

        public override System.IO.Stream DecodeStream(System.IO.Stream stream)
        {
            // Callers read from the returned stream, and data is decompressed as bytes are pulled
            // through it.
            return new System.IO.Compression.GZipStream(stream, System.IO.Compression.CompressionMode.Decompress);
        }
    }
}
