/*
 * Event arguments that carry a list of performed services.
 */
using System;
using System.Collections.Generic;

namespace MOT.ViewModel.Task.Services
{
    public class ServiceAddArgs : EventArgs
    {
        public List<MOT.Storage.OM.PerformedService> Services { get; set; }
    }
}
