/*
 * Event arguments that carry one task missing-material entry to handlers.
 */
using System;
using System.Threading.Tasks;

namespace MOT.ViewModel.Task
{
    public class MaterialAddMissingArgs : EventArgs
    {
        public Storage.OM.TaskMissingMaterial Material { get; set; }
    }
}
