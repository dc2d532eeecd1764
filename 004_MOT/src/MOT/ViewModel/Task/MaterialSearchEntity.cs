using MOT.Storage;

namespace MOT.ViewModel.Task
{
    /// <summary>
    /// One choice of the material search of a task ("All" by default): its caption and the kind of
    /// inventory it searches.
    /// </summary>
    public class MaterialSearchEntity
    {
        public string Caption { get; set; }
        public InventorySearchFilterType InventorySearchFilterType { get; set; }
    }
}
