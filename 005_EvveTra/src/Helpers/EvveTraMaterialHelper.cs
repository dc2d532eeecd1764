using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.Storage;

using System;
using System.Collections.Generic;
using System.Linq;

namespace EvveTra.Helpers;

/// <summary>
/// Decides spare-part status from a comma-separated key list stored in the parameter
/// MATERIALALLOWED_EXTERNALKEYS_SPARE_PART.
/// </summary>
public static class EvveTraMaterialHelper
{
    /// <summary>
    /// Checks if a material is a spare part by checking if its MaterialMasterKey
    /// is inside the configured parameters.
    /// </summary>
    /// <param name="mm">Material Master being analysed</param>
    /// <returns>Returns true if the material is a spare part, otherwise retudns false.</returns>
    public static bool IsDummyMaterial(MMaterialMaster mm)
    {
        // A null material is never treated as a spare part.
        if (mm == null)
        {
            return false;
        }

        return IsDummyMaterial(mm.MaterialKey);
    }

    /// <summary>
    /// Checks if a material is a spare part by checking if its MaterialMasterKey
    /// is present with in the parameter Storage.
    /// </summary>
    /// <param name="materialMasterKey">Unique identifier (MaterialKey) of the ,aterial.</param>
    /// <returns>Returns true if the material is a spare part, otherwise retudns false.</returns>
    public static bool IsDummyMaterial(string materialMasterKey)
    {
        if (string.IsNullOrWhiteSpace(materialMasterKey))
        {
            return false;
        }

        // The parameter is read again on every call, so a changed setting takes effect without a
        // restart.
        var value = ParametersStorage.Instance.Get("", "MATERIALALLOWED_EXTERNALKEYS_SPARE_PART");

        if (string.IsNullOrWhiteSpace(value))
        {
            return false;
        }

        // Only the outer ends are trimmed. With "A, B" the second entry is " B", so keys match
        // only when written with no spaces after commas.
        value = value.Trim();

        // Empty entries are dropped, so ",A,,B" gives {A, B}. The match is exact and
        // case-sensitive.
        HashSet<string> dummyList = new HashSet<string>(value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));

        return dummyList.Contains(materialMasterKey);
    }
}
