/*
 * Carries a contract's numbers, type, validity dates and balance as change-notifying properties,
 * each setter routing through SetProperty with its own name. getJavaEntityClassName returns the
 * matching Java class name.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using System;

namespace EvveTra.Communication.Datatypes.Task
{
  public class MWCContractData : BindableBase, IBean
  {
    /// <summary>
    /// Nullable, so a missing balance (null) stays distinct from a balance of zero.
    /// </summary>
    private double? _Balance;

    /// <summary>
    /// Start and end dates are independent nullable values; nothing here checks that the end date
    /// falls after the start date.
    /// </summary>
    private DateTime? _ContractEndDate;

    private string _ContractNumber;

    private DateTime? _ContractStartDate;

    private string _ContractType;

    private string _CustomerNumber;

    public virtual string getJavaEntityClassName()
    {
      return "ch.evvirel.peltaren.monomot.comm.datatypes.task.MWCContractData";
    }

    public double? Balance
    {
      get
      {
        return this._Balance;
      }
      set
      {
        // The name string must match the property name exactly, because SetProperty receives the
        // change under that string.
        base.SetProperty<double?>(ref this._Balance, value, "Balance");
      }
    }

    public DateTime? ContractEndDate
    {
      get
      {
        return this._ContractEndDate;
      }
      set
      {
        base.SetProperty<DateTime?>(ref this._ContractEndDate, value, "ContractEndDate");
      }
    }

    public string ContractNumber
    {
      get
      {
        return this._ContractNumber;
      }
      set
      {
        base.SetProperty<string>(ref this._ContractNumber, value, "ContractNumber");
      }
    }

    public DateTime? ContractStartDate
    {
      get
      {
        return this._ContractStartDate;
      }
      set
      {
        base.SetProperty<DateTime?>(ref this._ContractStartDate, value, "ContractStartDate");
      }
    }

    public string ContractType
    {
      get
      {
        return this._ContractType;
      }
      set
      {
        base.SetProperty<string>(ref this._ContractType, value, "ContractType");
      }
    }

    public string CustomerNumber
    {
      get
      {
        return this._CustomerNumber;
      }
      set
      {
        base.SetProperty<string>(ref this._CustomerNumber, value, "CustomerNumber");
      }
    }
  }
}
