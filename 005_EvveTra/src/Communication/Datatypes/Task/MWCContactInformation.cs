/*
 * Extends the shared contact record with seven extra address and tax fields, each stored through
 * SetProperty under its own name. A second constructor builds an instance from a plain
 * MContactInformation by copying its fields one by one. The added fields are not copied and start
 * out null.
 */
using MOT.Communication.Datatypes.Task;

namespace EvveTra.Communication.Datatypes.Task
{
  public class MWCContactInformation : MContactInformation
  {
    private string _AddressNote;

    private string _District;

    private string _PeppolId;

    private string _StrSuppl1;

    private string _StrSuppl2;

    private string _StrSuppl3;

    private string _TaxNumber;

    /// <summary>
    /// Declared explicitly because adding the copying constructor removes the implicit
    /// parameterless one.
    /// </summary>
    public MWCContactInformation()
    {
    }

    /// <summary>
    /// Copies exactly the 28 base properties listed below. A property later added to
    /// MContactInformation is not picked up unless it is added here too. A null ci throws
    /// NullReferenceException on the first assignment.
    /// </summary>
    public MWCContactInformation(MContactInformation ci)
    {
      this.AdditionalLine = ci.AdditionalLine;
      this.Building = ci.Building;
      this.City = ci.City;
      this.Company = ci.Company;
      this.Contact = ci.Contact;
      this.CountryCode = ci.CountryCode;
      this.Email = ci.Email;
      this.FirstName = ci.FirstName;
      this.Floor = ci.Floor;
      this.HouseNr = ci.HouseNr;
      this.HouseNrInternal = ci.HouseNrInternal;
      this.Language = ci.Language;
      this.LastName = ci.LastName;
      this.Location = ci.Location;
      this.MediaType = ci.MediaType;
      this.Name = ci.Name;
      this.Name2 = ci.Name2;
      this.Name3 = ci.Name3;
      this.NationalIdNr = ci.NationalIdNr;
      this.Organization = ci.Organization;
      this.Phone = ci.Phone;
      this.Phone2 = ci.Phone2;
      this.Phone3 = ci.Phone3;
      this.Room = ci.Room;
      this.Street = ci.Street;
      this.SubCity = ci.SubCity;
      this.Title = ci.Title;
      this.Zipcode = ci.Zipcode;
    }

    /// <summary>
    /// Overrides the base method so this subtype reports its own class name instead of the one
    /// MContactInformation returns.
    /// </summary>
    public override string getJavaEntityClassName()
    {
      return "ch.evvirel.peltaren.monomot.comm.datatypes.task.MWCContactInformation";
    }

    /// <summary>
    /// This and the six fields below are left null by the copying constructor; callers fill them
    /// separately.
    /// </summary>
    public string AddressNote
    {
      get
      {
        return this._AddressNote;
      }
      set
      {
        base.SetProperty<string>(ref this._AddressNote, value, "AddressNote");
      }
    }

    public string District
    {
      get
      {
        return this._District;
      }
      set
      {
        base.SetProperty<string>(ref this._District, value, "District");
      }
    }

    public string PeppolId
    {
      get
      {
        return this._PeppolId;
      }
      set
      {
        base.SetProperty<string>(ref this._PeppolId, value, "PeppolId");
      }
    }

    public string StrSuppl1
    {
      get
      {
        return this._StrSuppl1;
      }
      set
      {
        base.SetProperty<string>(ref this._StrSuppl1, value, "StrSuppl1");
      }
    }

    public string StrSuppl2
    {
      get
      {
        return this._StrSuppl2;
      }
      set
      {
        base.SetProperty<string>(ref this._StrSuppl2, value, "StrSuppl2");
      }
    }

    public string StrSuppl3
    {
      get
      {
        return this._StrSuppl3;
      }
      set
      {
        base.SetProperty<string>(ref this._StrSuppl3, value, "StrSuppl3");
      }
    }

    public string TaxNumber
    {
      get
      {
        return this._TaxNumber;
      }
      set
      {
        base.SetProperty<string>(ref this._TaxNumber, value, "TaxNumber");
      }
    }
  }
}
