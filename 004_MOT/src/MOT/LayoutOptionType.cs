/*
 * Layout choice: automatic, or fixed to phone or tablet.
 */
using EvviRel.AppBase;

namespace MOT
{
  public enum LayoutOptionType
  {
    Auto,
    Phone,
    Tablet
  }
}
