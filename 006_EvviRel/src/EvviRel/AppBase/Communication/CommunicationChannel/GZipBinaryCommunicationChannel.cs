/*
 * Binary channel that keeps the binary content type, reports "gzip" as its encoding and wraps
 * streams in GZipStream for compression or decompression.
 */
namespace EvviRel.AppBase.Communication.CommunicationChannel
{
    public class GZipBinaryCommunicationChannel : BinaryCommunicationchannel
    {
        public const string CONTENT_ENCODING_GZIP = "gzip";

        public override string ContentEncoding
        {
            get
            {
                return CONTENT_ENCODING_GZIP;
            }
        }

        public override System.IO.Stream EncodeStream(System.IO.Stream stream)
        {
            // By default GZipStream closes the inner stream when it is disposed, and it must be
            // disposed to write the GZip footer.
            return new System.IO.Compression.GZipStream(stream, System.IO.Compression.CompressionMode.Compress);
        }

        public override System.IO.Stream DecodeStream(System.IO.Stream stream)
        {
            return new System.IO.Compression.GZipStream(stream, System.IO.Compression.CompressionMode.Decompress);
        }
    }
}
