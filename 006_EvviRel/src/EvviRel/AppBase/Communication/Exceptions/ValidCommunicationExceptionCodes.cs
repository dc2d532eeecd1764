/*
 * Communication error codes; ConnectionNotAvailable is explicitly numbered 1, not 0.
 */
namespace EvviRel.AppBase.Communication.Exceptions
{
    public enum ValidCommunicationExceptionCodes
    {
        ConnectionNotAvailable = 1
    }
}
