/*
 * Plain holder pairing an MEventHandler with an MEvent.
 */
namespace EvviRel.AppBase
{
  public class MEventHandlerContext
  {
    private MEventHandler eh;
    private MEvent        ev;

    public MEventHandler Eh
    {
      get { return eh; }
      set { eh = value; }
    }

    public MEvent Ev
    {
      get { return ev; }
      set { ev = value; }
    }
  }
}
