using System;
using System.Collections.Generic;
using MOT.Storage.OM;

namespace MOT.ViewModel.Task
{
    /// <summary>
    /// Event data carrying the used materials added to a task on the add-used page.
    /// </summary>
    public class MaterialAddArgs : EventArgs
    {
        public List<UsedMaterial> Materials { get; set; }
    }
}
