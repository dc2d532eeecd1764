/*
 * Inventory task on a storage location, given by SlId and SlName, with a van flag, type, status,
 * ITHID and an optional BoId.
 */
namespace MOT.Sql.sync
{
    using System.Collections.Generic;

    public interface IInventoryTask
    {
        string Description { get; set; }

        int SlId { get; set; }

        string SlName { get; set; }

        bool SlVan { get; set; }

        int Status { get; set; }

        int TaskId { get; set; }

        int Type { get; set; }

        string ITHID { get; set; }

        /// <summary>
        /// Get-only, so callers can change the dictionary's entries but cannot replace the
        /// dictionary.
        /// </summary>
        Dictionary<int, string> FixedPlaceLayoutDictionary { get; }
        int? BoId { get; set; }
    }
}
