/*
 * Adds a position text to the shared task type and overrides the Java class name, so this subtype
 * reports its own name. Types derived from it report the same name unless they override it again.
 */
using MOT.Communication.Datatypes.Task;

namespace EvveTra.Communication.Datatypes.Task
{
  public class MWCTask : MTask
  {
    private string _PositionText;

    public override string getJavaEntityClassName()
    {
      return "ch.evvirel.peltaren.monomot.comm.datatypes.task.MWCTask";
    }

    public string PositionText
    {
      get
      {
        return this._PositionText;
      }
      set
      {
        base.SetProperty<string>(ref this._PositionText, value, "PositionText");
      }
    }
  }
}
