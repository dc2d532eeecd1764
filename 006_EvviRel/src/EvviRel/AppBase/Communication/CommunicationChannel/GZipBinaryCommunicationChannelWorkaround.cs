/*
 * Compresses binary-schema data like its parent but reports the XML "evvirel1" content type, while
 * the encoding stays "gzip".
 */
namespace EvviRel.AppBase.Communication.CommunicationChannel
{
    public class GZipBinaryCommunicationChannelWorkaround : GZipBinaryCommunicationChannel
    {
        public override string ContentType
        {
            get
            {
                return "application/xml;schema=evvirel1";
            }
        }

        public override string ContentEncoding
        {
            get
            {
                return "gzip";
            }
        }
    }
}
