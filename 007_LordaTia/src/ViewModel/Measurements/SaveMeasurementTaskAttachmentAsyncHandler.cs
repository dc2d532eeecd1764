/*
 * Completes saving a measurement attachment. When the service replies, and only if the handler was
 * built with updateTask set, it finds the task by the returned id, marks it as measured,
 * recomputes the charging flag from the stored attachment, and pushes the task to the task model.
 * The charging rule is the same NO_MEASURE substring test that MeasurementViewModel applies.
 */
using EvviRel.AppBase.Log;
using MOT;
using MOT.Communication;
using System;
using EvveTra.Communication.Datatypes.Task;
using MOT.Communication.Datatypes;

namespace LordaTia.ViewModel.Measurements
{
    public class SaveMeasurementTaskAttachmentAsyncHandler : IAsyncResultHandler<long>
    {
        private string _messagePayload;
        private bool _updateTask;

        /// <summary>
        /// Leaves _updateTask false, so the callback does nothing.
        /// </summary>
        public SaveMeasurementTaskAttachmentAsyncHandler()
        {
        }

        public SaveMeasurementTaskAttachmentAsyncHandler(string messagePayload, bool updateTask)
        {
            this._messagePayload = messagePayload;
            this._updateTask = updateTask;
        }

        public void AsyncResultHandler(MRpcMessage msg, long taskId, Exception exception)
        {
            if (_updateTask)
            {
                MWCTaskSe lwcTaskSEMOTTaskModelLoadTaskIdAsyncHandlerLoadTask = MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(taskId) as MWCTaskSe;
                lwcTaskSEMOTTaskModelLoadTaskIdAsyncHandlerLoadTask.MeasurementAlreadyExists = true;
                lwcTaskSEMOTTaskModelLoadTaskIdAsyncHandlerLoadTask.ChargeMeasurementCost = _ComputeChargingMeasureCost(_messagePayload);
                MLApplication.MLInstance.MOTModel.TaskModel.UpdateTask(lwcTaskSEMOTTaskModelLoadTaskIdAsyncHandlerLoadTask);
            }
        }
        
        private bool _ComputeChargingMeasureCost(string messagePayload)
        {
            // Charging is off only when the attachment contains ResNoMeasure.
            return !messagePayload.Contains(MeasurementViewModel.ResNoMeasure);
        }
    }   
}   
