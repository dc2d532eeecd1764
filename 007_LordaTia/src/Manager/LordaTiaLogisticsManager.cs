/*
 * Before the base validation runs, sets a used material's BinLocationKey to the name of the bin
 * found by its BinLocationId, when an id is set.
 */
using MOT.Managers;
using MOT.Storage.OM;

namespace LordaTia.Manager;

public class LordaTiaLogisticsManager : LogisticsManager
{
    public override bool ValidateUsedMaterial(UsedMaterial used)
    {
        if (used.BinLocationId.HasValue)
        {
            used.BinLocationKey = BinLocationManager.GetById(used.BinLocationId.Value).Name;
        }

        return base.ValidateUsedMaterial(used);
    }
}
