using System.Xml.Linq;

namespace EvviRel.Push.Message
{
    /// <summary>
    /// XML Serializable class interface
    /// </summary>
    public interface IXmlSerializable
    {
        /// <summary>
        /// Serialize to XML
        /// </summary>
        /// <returns>XML element created with objects contents</returns>
        XElement ToXml();
    }
}
