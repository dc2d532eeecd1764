/*
 * Extends IBean with a settable message counter on each implementing object.
 */
namespace AppBase.Communication.Datatypes;
using EvviRel.AppBase.Xml;

public interface IRpc : IBean
{
    int MsgCounter { get; set; }
}
