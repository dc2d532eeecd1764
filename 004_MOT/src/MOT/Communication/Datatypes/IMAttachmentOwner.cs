/*
 * Contract for any object that owns attachments, combining IBean and change notification with an
 * id, a class id, an attachment collection and a title.
 */
using System.ComponentModel;

using MOT.Managers;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes
{
    public interface IMAttachmentOwner : IBean, INotifyPropertyChanged
    {
        int Id { get; }
        int ClassId { get; }
        ObservableRangeCollection<MAttachment> Attachments { get; set; }
        string AttachmentTitle { get; }
    }
}
