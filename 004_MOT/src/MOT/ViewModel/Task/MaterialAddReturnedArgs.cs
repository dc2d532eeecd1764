using System;

namespace MOT.ViewModel.Task
{
    /// <summary>
    /// Event data of the returned material added to a task on the add-returned page.
    /// </summary>
    public class MaterialAddReturnedArgs : EventArgs
    {
    }
}
