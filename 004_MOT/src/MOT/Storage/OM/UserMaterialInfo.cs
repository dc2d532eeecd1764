/*
 * Holds two decimal price values, FinalPrice and FinalPriceNet, each set through SetProperty. The
 * class carries no table attribute and keeps no relation between the two values.
 */
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;

namespace MOT.Storage.OM
{
  public class UserMaterialInfo : BindableBase
  {
    private decimal _finalPrice;
    private decimal _finalPriceNet;

    public decimal FinalPrice
    {
      get
      {
        return _finalPrice;
      }
      set
      {
        SetProperty(ref _finalPrice, value);
      }
    }

    public decimal FinalPriceNet
    {
      get
      {
        return _finalPriceNet;
      }
      set
      {
        SetProperty(ref _finalPriceNet, value);
      }
    }
  }
}
