/*
 * Allows the transition, with both flags true, when the ENABLE_INWORK_FROM_ACCEPTED parameter is
 * true globally or on the current user's resource; otherwise both flags are false.
 */
using MOT.Communication.Datatypes.Task;
using MOT.Model;
using MOT.Storage;

namespace MOT.Bl.TaskFSM
{
    public class StartWorkFromAcceptedValidation : TaskFsmTransitionValidation
    {
        public override TaskFsmTransitionState Validate(MTask task)
        {
            if (ParametersStorage.Instance.IsParameterTrue("ENABLE_INWORK_FROM_ACCEPTED")
                || MLApplication.MLInstance.ResourceModel.User.Resource.IsParameterTrue("ENABLE_INWORK_FROM_ACCEPTED"))
            {
                return new TaskFsmTransitionState(true, true);
            }

            return new TaskFsmTransitionState(false, false);
        }
    }
}
