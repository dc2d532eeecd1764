/*
 * Extends IBean with a settable integer Id.
 */
using EvviRel.AppBase.Xml;

namespace MOT.Model
{
    public interface IEntity : IBean
    {
        int Id { get; set; }
    }
}
