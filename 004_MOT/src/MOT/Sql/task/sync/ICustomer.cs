/*
 * Customer with description, number, name and language, which is also an attachment owner, an
 * IBean and a source of property change notifications.
 */
namespace MOT.Sql.task.sync
{
    using EvviRel.AppBase.Xml;
    using MOT.Communication.Datatypes;
    using System.ComponentModel;

    public interface ICustomer : IMAttachmentOwner, IBean, INotifyPropertyChanged
    {
        string Description { get; set; }

        string CustNo { get; set; }

        string CustName { get; set; }

        string Language { get; set; }
    }
}
