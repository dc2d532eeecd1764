/*
 * Gives form scripts the current user's names and partner data, read from ResourceModel.User on
 * each call; the constructor only stores a callback.
 */
namespace MOT.ViewModel.Forms.Script
{
    using MOT.Communication.Datatypes.Task;
    using MOT.Helpers;
    using System;
    using System.Collections.Generic;

    public class UserJSAdapter
    {
        public UserJSAdapter(Action<string, Dictionary<string, string>[]> onCallCompletedExecJs)
        {
            this.onCallCompletedExecJs = onCallCompletedExecJs;
        }

        public string getUsername()
        {
            // Unlike UtilJSAdapter's getters, these have no null checks along the path to the
            // user.
            return MLApplication.MLInstance.ResourceModel.User.Username;
        }

        public string getFullname()
        {
            // A null part concatenates as empty, e.g. first name "Anna" and no last name give
            // "Anna ".
            return MLApplication.MLInstance.ResourceModel.User.FirstName + " " + MLApplication.MLInstance.ResourceModel.User.LastName;
        }
        public string getFirstName()
        {
            return MLApplication.MLInstance.ResourceModel.User.FirstName;
        }
        public string getLastName()
        {
            return MLApplication.MLInstance.ResourceModel.User.LastName;
        }
        public string GetPartnerCompanyName()
        {
            return MLApplication.MLInstance.ResourceModel.User.PartnerCompanyName;
        }
        public string GetPartnerSupplierId()
        {
            return MLApplication.MLInstance.ResourceModel.User.PartnerSupplierId;
        }

        private Action<string, Dictionary<string, string>[]> onCallCompletedExecJs;
    }
}
