/*
 * Extends the task contact with an account number, Peppol id and VAT number, each a string stored
 * through SetProperty. It reports its own Java class name in place of the parent's.
 */
using MOT.Communication.Datatypes.Task;

namespace EvveTra.Communication.Datatypes.Task
{
  public class MWCTaskContact : MTaskContact
  {
    private string _AccountNumber;

    private string _AccountPeppolId;

    private string _AccountVATNr;

    public override string getJavaEntityClassName()
    {
      return "ch.evvirel.peltaren.monomot.comm.datatypes.task.MWCTaskContact";
    }

    public string AccountNumber
    {
      get
      {
        return this._AccountNumber;
      }
      set
      {
        base.SetProperty<string>(ref this._AccountNumber, value, "AccountNumber");
      }
    }

    /// <summary>
    /// Kept apart from the PeppolId on MWCContactInformation; nothing here keeps the two in step.
    /// </summary>
    public string AccountPeppolId
    {
      get
      {
        return this._AccountPeppolId;
      }
      set
      {
        base.SetProperty<string>(ref this._AccountPeppolId, value, "AccountPeppolId");
      }
    }

    public string AccountVATNr
    {
      get
      {
        return this._AccountVATNr;
      }
      set
      {
        base.SetProperty<string>(ref this._AccountVATNr, value, "AccountVATNr");
      }
    }
  }
}
