/*
 * Contracts for a customer's appliance and its related data: child appliances, master record,
 * service contracts and history. ICustomerAppliance is also an attachment owner, so it carries an
 * id, a class id and an attachment list beside its serial number, dates and info fields.
 */
using System.Collections.Generic;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Xml;
using MOT.Managers;

namespace MOT.Communication.Datatypes.Task
{
    public interface ICustomerAppliance : IMAttachmentOwner
    {
        List<ICustomerAppliance> ChildAppliances { get; set; }
        MApplianceMaster ApplianceMaster { get; set; }
        List<ICustomerApplianceContract> ServiceContracts { get; set; }
        /// <summary>
        /// A single read-only ServiceContract sits next to the settable ServiceContracts list;
        /// which contract it returns is up to the implementation.
        /// </summary>
        ICustomerApplianceContract ServiceContract { get; }
        List<ICustomerApplianceHistory> ApplianceHistory { get; set; }
        

	    string Info { get; set; }

        string SerialNo { get; set; }
        System.DateTime? InstallationDate { get; set; }
        string AddInfo9 { get; set; }
        string AddInfo10 { get; set; }
        string ApplianceNo { get; set; }
        System.DateTime? ManufacturerWarrantyEndDate { get; set; }
        int NumOfLastServices { get; set; }
        string ProductFamily { get; set; }
    }

    /// <summary>
    /// Contract terms for an appliance: number, type and optional start and end dates.
    /// </summary>
    public interface ICustomerApplianceContract
    {
        string ContractNo { get; set; }
        System.DateTime? ContractEnd { get; set; }
        string ContractType { get; set; }
        System.DateTime? ContractStart { get; set; }

    }

    public interface ICustomerApplianceHistory
    {
        int Id { get; set; }
    }
}
