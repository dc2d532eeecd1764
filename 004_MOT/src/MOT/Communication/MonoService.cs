/*
 * Maps each back-end command onto one call of the CommunicationManager. The call passes the
 * command's string name, the shared Timeout, two boolean flags and the caller's arguments in
 * parameter order, so the string and the order form the whole contract with the server. Three
 * entry points are used: ExecRpcSynch returns a typed result or nothing, ExecCancellableRpcSynch
 * does the same while also taking a nullable CancellationToken, and ExecRpcAsynch delivers the
 * result to an IAsyncResultHandler. Several overloads share one command name and differ only in
 * how many arguments they send. Apart from the manager given to the constructor and the static
 * Instance, the class holds no state, so any order between calls is kept by callers and the
 * server.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Calendar;
using MOT.Communication.Datatypes.Decision;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Form.Store;
using MOT.Communication.Datatypes.Genericattachment;
using MOT.Communication.Datatypes.Messaging;
using MOT.Communication.Datatypes.Project;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Resourcecalendar;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.Taskduration;
using MOT.Communication.Datatypes.Taskstatus;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Communication.Datatypes.Warehousing.Delivery;
using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.Communication.Datatypes.Warehousing.Purchaseorder;

namespace MOT.Communication
{
    /// <summary>
    /// Service facade of the back-end: each method sends one remote command through the
    /// CommunicationManager, under the command's name, with its timeout and its arguments.
    /// Methods taking a result handler queue the command and return at once (the handler gets the
    /// result); the others block until the server answers. Commands that change server data are
    /// queued persistently, so they are sent again after a restart.
    /// </summary>
    public class MonoService
    {
        /// <summary>
        /// Timeout in seconds of every command.
        /// </summary>
        protected const int Timeout = 60;

        /// <summary>
        /// The most recently constructed service.
        /// </summary>
        public static MonoService Instance { get; private set; }

        /// <summary>
        /// Set only by the constructor and never checked for null. A null manager is stored as
        /// given, and the first command sent then fails with a NullReferenceException.
        /// </summary>
        protected CommunicationManager CommMgr { get; private set; }

        /// <summary>
        /// Each construction overwrites the static Instance. Code reading Instance therefore gets
        /// the last service built, and gets null until the first one exists.
        /// </summary>
        public MonoService(CommunicationManager commMgr)
        {
            CommMgr = commMgr;
            Instance = this;
        }

        #region Session and login

        /// <summary>Sent before a session exists, so it runs with default authentication and, as every login
        /// command, at the head of the queue (the only place where a call passes while authentication is needed).</summary>
        public virtual MApplicationVersionSyncResult VerifyMotVersion(int applicationType, int applicationSubType, string applicationVersion)
        {
            // Sends the same true, true flag pair as DoLogin, DoCancellableLogin, DoPrelogin and
            // SwitchUser; the other session calls below use different pairs.
            return CommMgr.ExecRpcSynch<MApplicationVersionSyncResult>("verifyMotVersion", Timeout, true, true, applicationType, applicationSubType, applicationVersion);
        }

        public virtual MApplicationVersionSyncResult VerifyMotVersion(int applicationType, string applicationVersion)
        {
            // Same command with two arguments instead of three. The sub type is left out of the
            // call rather than sent as a default value, so the server receives a shorter argument
            // list under the same name.
            return CommMgr.ExecRpcSynch<MApplicationVersionSyncResult>("verifyMotVersion", Timeout, true, true, applicationType, applicationVersion);
        }

        public virtual MLoginInfo DoLogin(MApplicationInfo appInfo, MDeviceInfo deviceInfo)
        {
            return CommMgr.ExecRpcSynch<MLoginInfo>("doLogin", Timeout, true, true, appInfo, deviceInfo);
        }

        public virtual MLoginInfo DoCancellableLogin(CancellationToken? ct, MLoginRequest request, MApplicationInfo appInfo, MDeviceInfo deviceInfo)
        {
            // The token is passed through exactly as given, null included; any cancelling happens
            // inside ExecCancellableRpcSynch, not in this method.
            return CommMgr.ExecCancellableRpcSynch<MLoginInfo>("doCancellableLogin", ct, Timeout, true, true, request, appInfo, deviceInfo);
        }

        public virtual MLongLoginInfo DoPrelogin(CancellationToken? ct, MLoginRequest request)
        {
            return CommMgr.ExecCancellableRpcSynch<MLongLoginInfo>("doPrelogin", ct, Timeout, true, true, request);
        }

        public virtual void ConfirmLongToken(CancellationToken? ct, MConfirmLongSessionRequest request)
        {
            // Runs with the false, false flags of an ordinary call, unlike DoPrelogin and the
            // other login commands. It asks for an object result only to drop it, so the method
            // returns nothing.
            CommMgr.ExecCancellableRpcSynch<object>("confirmLongToken", ct, Timeout, false, false, request);
        }

        public virtual MLongSessionResponse CreateLongSession(MLongSessionRequest request)
        {
            // CreateLongSession and RefreshSession also pass false, false. They are therefore not
            // among the head-of-queue calls, even though they deal with the session.
            return CommMgr.ExecRpcSynch<MLongSessionResponse>("createLongSession", Timeout, false, false, request);
        }

        public virtual MSessionInfo RefreshSession(string refreshToken)
        {
            return CommMgr.ExecRpcSynch<MSessionInfo>("refreshSession", Timeout, false, false, refreshToken);
        }

        public virtual MLoginInfo SwitchUser(string username, string profile)
        {
            return CommMgr.ExecRpcSynch<MLoginInfo>("switchUser", Timeout, true, true, username, profile);
        }

        public virtual List<string> GetProfiles()
        {
            return CommMgr.ExecRpcSynch<List<string>>("getProfiles", Timeout, false, false);
        }

        public virtual MProfilesAndSessionResult GetProfilesAndCreateSession()
        {
            // Passes true then false, the same pair as StoreResourceLogFile, where the other
            // session-creating calls pass true, true.
            return CommMgr.ExecRpcSynch<MProfilesAndSessionResult>("getProfilesAndCreateSession", Timeout, true, false);
        }

        public virtual void ChangePassword(string oldPassword, string newPassword)
        {
            // Uses the ExecRpcSynch overload without a type argument, as every void blocking
            // command here does, so no answer is read back.
            CommMgr.ExecRpcSynch("changePassword", Timeout, false, false, oldPassword, newPassword);
        }

        public virtual void MotRestarted<THandler>(THandler handler, MApplicationInfo appInfo, MDeviceInfo deviceInfo)
            where THandler : IAsyncResultHandler<object>
        {
            // MotRestarted and NotifyLogout are the only handler methods that pass false before
            // the handler; every other handler method passes true. A change to how that flag is
            // handled therefore affects exactly these two.
            CommMgr.ExecRpcAsynch<object>("motRestarted", false, handler, Timeout, false, appInfo, deviceInfo);
        }

        public virtual void NotifyLogout<THandler>(THandler handler, object resourceInfo, MApplicationInfo appInfo, MDeviceInfo deviceInfo)
            where THandler : IAsyncResultHandler<object>
        {
            // resourceInfo is typed object and passed on unchanged, so its shape is set by the
            // caller and not checked here.
            CommMgr.ExecRpcAsynch<object>("notifyLogout", false, handler, Timeout, false, resourceInfo, appInfo, deviceInfo);
        }

        public virtual void SetCacheCleared<THandler>(THandler handler)
            where THandler : IAsyncResultHandler<object>
        {
            CommMgr.ExecRpcAsynch<object>("setCacheCleared", true, handler, Timeout, false);
        }

        public virtual void UpdateEndpoint<THandler>(THandler handler, string endpoint, DateTime expirationTime, int applicationType, int applicationSubType)
            where THandler : IAsyncResultHandler<object>
        {
            CommMgr.ExecRpcAsynch<object>("updateEndpoint", true, handler, Timeout, false, endpoint, expirationTime, applicationType, applicationSubType);
        }

        public virtual void StoreStartupLog<THandler>(THandler handler, object startupLog)
            where THandler : IAsyncResultHandler<object>
        {
            CommMgr.ExecRpcAsynch<object>("storeStartupLog", true, handler, Timeout, false, startupLog);
        }

        /// <summary>Also sent from the login screen's settings with the user name and password typed there, before a
        /// session exists, so at the head of the queue as the login commands.</summary>
        public virtual void StoreResourceLogFile(object logFile)
        {
            CommMgr.ExecRpcSynch("storeResourceLogFile", Timeout, true, false, logFile);
        }

        public virtual void LogTelemetry<THandler>(THandler handler, object telemetry)
            where THandler : IAsyncResultHandler<object>
        {
            CommMgr.ExecRpcAsynch<object>("logTelemetry", true, handler, Timeout, false, telemetry);
        }

        public virtual void SaveResourcePosition<THandler>(THandler handler, double latitude, double longitude, double? accuracy, int? taskId, DateTime timestamp)
            where THandler : IAsyncResultHandler<object>
        {
            // accuracy and taskId are nullable and go out as null when unknown. The timestamp is
            // supplied by the caller rather than taken here, so a position keeps the time it was
            // measured even if it is sent later.
            CommMgr.ExecRpcAsynch<object>("saveResourcePosition", true, handler, Timeout, false, latitude, longitude, accuracy, taskId, timestamp);
        }

        public virtual void SetNotificationMessagesStatus<THandler>(THandler handler, List<int?> ids, int status, DateTime timestamp)
            where THandler : IAsyncResultHandler<object>
        {
            // ids is a list of nullable ints passed on unchanged, so null entries reach the server
            // as they are; status is a plain int code.
            CommMgr.ExecRpcAsynch<object>("setNotificationMessagesStatus", true, handler, Timeout, false, ids, status, timestamp);
        }

        public virtual int GoOffline(List<int?> taskIds)
        {
            // Blocks for the server's int answer. GoOnline is the counterpart: it sends back the
            // offline task infos and calendar work activities as two lists.
            return CommMgr.ExecRpcSynch<int>("goOffline", Timeout, false, false, taskIds);
        }

        public virtual int GoOnline(List<MOfflineTaskInfo> taskInfos, List<MOfflineCalendarWorkActivity> workActivities)
        {
            return CommMgr.ExecRpcSynch<int>("goOnline", Timeout, false, false, taskInfos, workActivities);
        }

        #endregion

        #region Tasks

        public virtual MTask GetTask(long taskId)
        {
            // The only task command that takes a long id. The value is passed as a long, while the
            // other task commands pass int ids.
            return CommMgr.ExecRpcSynch<MTask>("getTask", Timeout, false, false, taskId);
        }

        public virtual MTask GetTaskHistory(int calendarItemId)
        {
            // Takes a calendar item id, not a task id, although it answers an MTask.
            return CommMgr.ExecRpcSynch<MTask>("getTaskHistory", Timeout, false, false, calendarItemId);
        }

        public virtual MDecisionNode GetTaskDecisionNode(int taskId, string hid)
        {
            // hid is passed through unchanged; the same string parameter recurs in the work basket
            // commands further down.
            return CommMgr.ExecRpcSynch<MDecisionNode>("getTaskDecisionNode", Timeout, false, false, taskId, hid);
        }

        public virtual List<MDecision> GetDecisionForNode(int nodeId)
        {
            return CommMgr.ExecRpcSynch<List<MDecision>>("getDecisionForNode", Timeout, false, false, nodeId);
        }

        public virtual MActiveTaskInfo GetActiveTaskInfo(MActiveTaskSyncInfo syncInfo)
        {
            return CommMgr.ExecRpcSynch<MActiveTaskInfo>("getActiveTaskInfo", Timeout, false, false, syncInfo);
        }

        public virtual TaskArchiveResponse GetTaskArchive(MTimeInterval interval)
        {
            return CommMgr.ExecRpcSynch<TaskArchiveResponse>("getTaskArchive", Timeout, false, false, interval);
        }

        public virtual List<MTask> PlannedTasks(string sorting)
        {
            return CommMgr.ExecRpcSynch<List<MTask>>("plannedTasks", Timeout, false, false, sorting);
        }

        public virtual List<MTask> RetrievePendingReportTasks()
        {
            return CommMgr.ExecRpcSynch<List<MTask>>("retrievePendingReportTasks", Timeout, false, false);
        }

        public virtual List<MTaskTemplateHistory> ExecuteTaskTemplateSqlQuery(int taskId, string queryName)
        {
            return CommMgr.ExecRpcSynch<List<MTaskTemplateHistory>>("executeTaskTemplateSqlQuery", Timeout, false, false, taskId, queryName);
        }

        public virtual AcknowledgeTaskResult AcknowledgeTask(int taskId, DateTime motTime)
        {
            // motTime is required here, whereas AcknowledgeTaskInWorkbasket accepts null for it.
            // All three acknowledge commands block and answer an AcknowledgeTaskResult.
            return CommMgr.ExecRpcSynch<AcknowledgeTaskResult>("acknowledgeTask", Timeout, false, false, taskId, motTime);
        }

        public virtual AcknowledgeTaskResult AcknowledgeTaskInWorkbasket(int taskId, int plannedDuration, bool computeTripTime, DateTime? motTime)
        {
            // plannedDuration and computeTripTime are passed as given, zero or negative durations
            // included; motTime goes last and may be null.
            return CommMgr.ExecRpcSynch<AcknowledgeTaskResult>("acknowledgeTaskInWorkbasket", Timeout, false, false, taskId, plannedDuration, computeTripTime, motTime);
        }

        public virtual AcknowledgeTaskResult TaskRequestAcknowledgePull(int taskId)
        {
            return CommMgr.ExecRpcSynch<AcknowledgeTaskResult>("taskRequestAcknowledgePull", Timeout, false, false, taskId);
        }

        public virtual PromoteToCurrentTaskResult PromoteToCurrentTask(int taskId, int status, DateTime motTime)
        {
            // Two blocking overloads and one handler form all send promoteToCurrentTask. This one
            // sends three arguments. The next sends five, inserting the calendar creation flag and
            // the external activity id between status and motTime.
            return CommMgr.ExecRpcSynch<PromoteToCurrentTaskResult>("promoteToCurrentTask", Timeout, false, false, taskId, status, motTime);
        }

        public virtual PromoteToCurrentTaskResult PromoteToCurrentTask(int taskId, int status, bool createAndStartCalendar, string calendarActivityExternalId, DateTime motTime)
        {
            return CommMgr.ExecRpcSynch<PromoteToCurrentTaskResult>("promoteToCurrentTask", Timeout, false, false, taskId, status, createAndStartCalendar, calendarActivityExternalId, motTime);
        }

        public virtual void PromoteToCurrentTaskAsync<THandler>(THandler handler, int taskId, int status, DateTime motTime)
            where THandler : IAsyncResultHandler<PromoteToCurrentTaskResult>
        {
            // Sends the same three arguments as the first blocking overload, but through
            // ExecRpcAsynch with the true flag, so the answer arrives in the handler instead of
            // being returned.
            CommMgr.ExecRpcAsynch<PromoteToCurrentTaskResult>("promoteToCurrentTask", true, handler, Timeout, false, taskId, status, motTime);
        }

        public virtual void ChangeTaskStatus<THandler>(THandler handler, ChangeTaskStatusRequest request, DateTime motTime)
            where THandler : IAsyncResultHandler<ChangeTaskStatusResult>
        {
            // The request object carries the status change itself; motTime travels beside it as a
            // separate second argument.
            CommMgr.ExecRpcAsynch<ChangeTaskStatusResult>("changeTaskStatus", true, handler, Timeout, false, request, motTime);
        }

        public virtual void ChangeTaskSubStatus<THandler>(THandler handler, int taskId, int? taskAllocId, string destinationSubstateName)
            where THandler : IAsyncResultHandler<ChangeTaskStatusResult>
        {
            // taskAllocId may be null and is then sent as null. The target substate is named by a
            // string, not a number.
            CommMgr.ExecRpcAsynch<ChangeTaskStatusResult>("changeTaskSubStatus", true, handler, Timeout, false, taskId, taskAllocId, destinationSubstateName);
        }

        public virtual void ChangeTaskDuration<THandler>(THandler handler, int taskId, object newDuration)
            where THandler : IAsyncResultHandler<ChangeTaskDurationResult>
        {
            // newDuration is typed object and passed through, so its actual type is decided by the
            // caller.
            CommMgr.ExecRpcAsynch<ChangeTaskDurationResult>("changeTaskDuration", true, handler, Timeout, false, taskId, newDuration);
        }

        public virtual void TaskDurationAdjustment<THandler>(THandler handler, int taskId, string adjustmentText, DateTime? newTaskEndTime)
            where THandler : IAsyncResultHandler<TaskDurationAdjustmentResult>
        {
            // newTaskEndTime is optional, but a null value is still sent as the third argument, so
            // the argument count stays fixed at three.
            CommMgr.ExecRpcAsynch<TaskDurationAdjustmentResult>("taskDurationAdjustment", true, handler, Timeout, false, taskId, adjustmentText, newTaskEndTime);
        }

        public virtual void ChangeLocationRequest<THandler>(THandler handler, int taskId, object location, object requests, DateTime motTime)
            where THandler : IAsyncResultHandler<object>
        {
            // location and requests are untyped and forwarded unchanged between taskId and
            // motTime.
            CommMgr.ExecRpcAsynch<object>("changeLocationRequest", true, handler, Timeout, false, taskId, location, requests, motTime);
        }

        public virtual void SetTaskCheckedOnMOT<THandler>(THandler handler, int taskId)
            where THandler : IAsyncResultHandler<object>
        {
            CommMgr.ExecRpcAsynch<object>("setTaskCheckedOnMOT", true, handler, Timeout, false, taskId);
        }

        public virtual void MarkTaskRead<THandler>(THandler handler, int taskId)
            where THandler : IAsyncResultHandler<object>
        {
            CommMgr.ExecRpcAsynch<object>("markTaskRead", true, handler, Timeout, false, taskId);
        }

        public virtual void AddTaskNotice<THandler>(THandler handler, int taskId, MTaskNotice notice)
            where THandler : IAsyncResultHandler<MTaskNotice>
        {
            CommMgr.ExecRpcAsynch<MTaskNotice>("addTaskNotice", true, handler, Timeout, false, taskId, notice);
        }

        public virtual void RefuseTask<THandler>(THandler handler, int taskId, string notice)
            where THandler : IAsyncResultHandler<object>
        {
            CommMgr.ExecRpcAsynch<object>("refuseTask", true, handler, Timeout, false, taskId, notice);
        }

        public virtual void SupportTaskRequest<THandler>(THandler handler, int taskId, string note, DateTime motTime)
            where THandler : IAsyncResultHandler<object>
        {
            CommMgr.ExecRpcAsynch<object>("supportTaskRequest", true, handler, Timeout, false, taskId, note, motTime);
        }

        public virtual void CompleteActivityReport<THandler>(THandler handler, object startNodeId, object nodeId, object decisions)
            where THandler : IAsyncResultHandler<object>
        {
            // All three arguments are typed object, so the method adds no type check on what is
            // sent.
            CommMgr.ExecRpcAsynch<object>("completeActivityReport", true, handler, Timeout, false, startNodeId, nodeId, decisions);
        }

        public virtual void AddPositionToTask(int taskId, object positionId, int duration, string positionText)
        {
            // Blocking and void even though it adds data to the task; positionId is untyped, and
            // duration is an int passed as given.
            CommMgr.ExecRpcSynch("addPositionToTask", Timeout, false, false, taskId, positionId, duration, positionText);
        }

        public virtual long PutTaskInWorkBasket(int taskId, string hid)
        {
            // Answers a long. RemoveFromWb, ForwardToWb and SplitToWb take the same taskId and
            // hid; the last two insert the target user name between them.
            return CommMgr.ExecRpcSynch<long>("putTaskInWorkBasket", Timeout, false, false, taskId, hid);
        }

        public virtual void RemoveFromWb(int taskId, string hid)
        {
            CommMgr.ExecRpcSynch("removeFromWb", Timeout, false, false, taskId, hid);
        }

        public virtual void ForwardToWb(int taskId, string username, string hid)
        {
            CommMgr.ExecRpcSynch("forwardToWb", Timeout, false, false, taskId, username, hid);
        }

        public virtual void SplitToWb(int taskId, string username, string hid)
        {
            CommMgr.ExecRpcSynch("splitToWb", Timeout, false, false, taskId, username, hid);
        }

        public virtual List<MAppointmentSlot> GetPlanningAppointments(int taskId, DateTime? from, DateTime? to, int slotType, bool resourceConstrained, object constraints = null)
        {
            // constraints defaults to null and is sent even when omitted, so the server always
            // receives six arguments; from and to may be null as well.
            return CommMgr.ExecRpcSynch<List<MAppointmentSlot>>("getPlanningAppointments", Timeout, false, false, taskId, from, to, slotType, resourceConstrained, constraints);
        }

        public virtual long? SetAppointment(MAppointmentSlot slot, int taskId, bool isPureKey)
        {
            // Answers a nullable long, so callers must handle a null result; isPureKey is passed
            // as given.
            return CommMgr.ExecRpcSynch<long?>("setAppointment", Timeout, false, false, slot, taskId, isPureKey);
        }

        public virtual MNetworkLocationResponse GetNetworkLocations(string search, int maxResults)
        {
            // search and maxResults go out unchanged; an empty search or a zero maxResults is not
            // intercepted here.
            return CommMgr.ExecRpcSynch<MNetworkLocationResponse>("getNetworkLocations", Timeout, false, false, search, maxResults);
        }

        public virtual void AcceptProjectTask<THandler>(THandler handler, int projectTaskAllocId)
            where THandler : IAsyncResultHandler<ProjectTaskAllocChangeStatusResponse>
        {
            // Both project task commands take the allocation id, not the task id. StartProjectTask
            // also sends the duration in minutes.
            CommMgr.ExecRpcAsynch<ProjectTaskAllocChangeStatusResponse>("acceptProjectTask", true, handler, Timeout, false, projectTaskAllocId);
        }

        public virtual void StartProjectTask<THandler>(THandler handler, int projectTaskAllocId, int durationMin)
            where THandler : IAsyncResultHandler<ProjectTaskAllocChangeStatusResponse>
        {
            CommMgr.ExecRpcAsynch<ProjectTaskAllocChangeStatusResponse>("startProjectTask", true, handler, Timeout, false, projectTaskAllocId, durationMin);
        }

        #endregion

        #region Reports, forms and attachments

        public virtual void SendReport<THandler>(THandler handler, int taskId, object reports, DateTime motTime)
            where THandler : IAsyncResultHandler<object>
        {
            // reports is untyped. SendCalendarReport sends the same shape with a calendar id in
            // the first position instead of the task id.
            CommMgr.ExecRpcAsynch<object>("sendReport", true, handler, Timeout, false, taskId, reports, motTime);
        }

        public virtual void UpdateTaskReport<THandler>(THandler handler, MTaskReport taskReport, DateTime motTime)
            where THandler : IAsyncResultHandler<object>
        {
            CommMgr.ExecRpcAsynch<object>("updateTaskReport", true, handler, Timeout, false, taskReport, motTime);
        }

        public virtual void SendCalendarReport<THandler>(THandler handler, int calendarId, object reports, DateTime motTime)
            where THandler : IAsyncResultHandler<object>
        {
            CommMgr.ExecRpcAsynch<object>("sendCalendarReport", true, handler, Timeout, false, calendarId, reports, motTime);
        }

        /// <summary>The time clock's action on a work day (start, suspend, restart, end); answers the resource's new status.</summary>
        public virtual MResourceCalendarActionResult ResourceCalendarAction(MResourceCalendarAction action)
        {
            return CommMgr.ExecRpcSynch<MResourceCalendarActionResult>("resourceCalendarAction", Timeout, false, false, action);
        }

        public virtual MSyncResult SynchronizeForms(MSyncRequest request)
        {
            // SynchronizeForms, FormStore and ExecuteJms each wrap a single request object and
            // block until its typed result arrives.
            return CommMgr.ExecRpcSynch<MSyncResult>("synchronizeForms", Timeout, false, false, request);
        }

        public virtual MFormStoreResult FormStore(MFormStoreRequest request)
        {
            return CommMgr.ExecRpcSynch<MFormStoreResult>("formStore", Timeout, false, false, request);
        }

        public virtual MJmsResponse ExecuteJms(MJmsRequest request)
        {
            return CommMgr.ExecRpcSynch<MJmsResponse>("executeJms", Timeout, false, false, request);
        }

        public virtual void StoreAttachment<THandler>(THandler handler, int taskId, MAttachment attachment)
            where THandler : IAsyncResultHandler<MAttachment>
        {
            CommMgr.ExecRpcAsynch<MAttachment>("storeAttachment", true, handler, Timeout, false, taskId, attachment);
        }

        /// <summary>
        /// Stores the attachment and tells whether the server syncs it with the EIS; without that
        /// choice it is stored as the overload without it does.
        /// </summary>
        public virtual void StoreAttachment<THandler>(THandler handler, int taskId, MAttachment attachment, bool? syncWithEis)
            where THandler : IAsyncResultHandler<MAttachment>
        {
            // Null routes to the three-argument overload, so the server gets (taskId, attachment);
            // true or false is sent as a third argument, for example (7, attachment, false).
            // Because that overload is virtual, a subclass overriding it also changes what the
            // null case does here.
            if (syncWithEis == null)
                StoreAttachment(handler, taskId, attachment);
            else
                CommMgr.ExecRpcAsynch<MAttachment>("storeAttachment", true, handler, Timeout, false, taskId, attachment, syncWithEis);
        }

        public virtual void DeleteAttachment<THandler>(THandler handler, MAttachment attachment)
            where THandler : IAsyncResultHandler<object>
        {
            // Identifies the attachment by the MAttachment object alone, without a task id.
            CommMgr.ExecRpcAsynch<object>("deleteAttachment", true, handler, Timeout, false, attachment);
        }

        public virtual void AddGenericAttachmentRequestAsync<THandler>(THandler handler, MAddGenericAttachmentRequest request)
            where THandler : IAsyncResultHandler<object>
        {
            CommMgr.ExecRpcAsynch<object>("addGenericAttachmentRequest", true, handler, Timeout, false, request);
        }

        public virtual MMlogisticsAlertAttach GetMLogisticsAlertsAttachById(CancellationToken? ct, long attachId)
        {
            // A cancellable blocking fetch by a long id. Outside login, GetSubstitutionList is the
            // only other command that uses the cancellable form.
            return CommMgr.ExecCancellableRpcSynch<MMlogisticsAlertAttach>("getMLogisticsAlertsAttachById", ct, Timeout, false, false, attachId);
        }

        public virtual void MarkAlertAsRead(long alertId)
        {
            CommMgr.ExecRpcSynch("markAlertAsRead", Timeout, false, false, alertId);
        }

        public virtual MPrintDeviceResponse GetprintDevicesByNetLocId(int networkLocationId, int maxResults)
        {
            return CommMgr.ExecRpcSynch<MPrintDeviceResponse>("getprintDevicesByNetLocId", Timeout, false, false, networkLocationId, maxResults);
        }

        public virtual void PrintTask<THandler>(THandler handler, int taskId, int printDeviceId, object attachments, object tasks, object materialReports)
            where THandler : IAsyncResultHandler<object>
        {
            // PrintTask, PrintOnFax and SendEmailAttachment share the trailing attachments, tasks
            // and materialReports objects. They differ in the target: a print device id, a fax
            // number or an email address; the email form has no task id.
            CommMgr.ExecRpcAsynch<object>("printTask", true, handler, Timeout, false, taskId, printDeviceId, attachments, tasks, materialReports);
        }

        public virtual void PrintOnFax<THandler>(THandler handler, int taskId, string faxNumber, object attachments, object tasks, object materialReports)
            where THandler : IAsyncResultHandler<object>
        {
            CommMgr.ExecRpcAsynch<object>("printOnFax", true, handler, Timeout, false, taskId, faxNumber, attachments, tasks, materialReports);
        }

        public virtual void SendEmailAttachment<THandler>(THandler handler, string email, object attachments, object tasks, object materialReports)
            where THandler : IAsyncResultHandler<object>
        {
            CommMgr.ExecRpcAsynch<object>("sendEmailAttachment", true, handler, Timeout, false, email, attachments, tasks, materialReports);
        }

        public virtual void StoreCardPayment<THandler>(THandler handler, int? taskId, object receipt)
            where THandler : IAsyncResultHandler<object>
        {
            // taskId is nullable, so a receipt can be stored without a task; null is then sent in
            // that position.
            CommMgr.ExecRpcAsynch<object>("storeCardPayment", true, handler, Timeout, false, taskId, receipt);
        }

        #endregion

        #region Personal texts, conversations, expenses, calendar

        public virtual void AddPersonalText<THandler>(THandler handler, string groupName, string name, string description, int motId)
            where THandler : IAsyncResultHandler<MPersonalText>
        {
            // Only AddPersonalText gets a typed MPersonalText back through its handler; update and
            // remove answer an untyped object. motId is an int here but a long in
            // RemoveAbsenceRequest.
            CommMgr.ExecRpcAsynch<MPersonalText>("addPersonalText", true, handler, Timeout, false, groupName, name, description, motId);
        }

        public virtual void UpdatePersonalText<THandler>(THandler handler, int id, string name, string description)
            where THandler : IAsyncResultHandler<object>
        {
            CommMgr.ExecRpcAsynch<object>("updatePersonalText", true, handler, Timeout, false, id, name, description);
        }

        public virtual void RemovePersonalText<THandler>(THandler handler, int id)
            where THandler : IAsyncResultHandler<object>
        {
            CommMgr.ExecRpcAsynch<object>("removePersonalText", true, handler, Timeout, false, id);
        }

        public virtual MManageEntityConversationResponse CreateConversation(MCreateEntityConversationRequest request)
        {
            // A conversation is created with a blocking call, while adding and handling its items
            // are queued handler commands.
            return CommMgr.ExecRpcSynch<MManageEntityConversationResponse>("createConversation", Timeout, false, false, request);
        }

        public virtual void CreateEntityConversationItem<THandler>(THandler handler, MCreateEntityConversationItemRequest request)
            where THandler : IAsyncResultHandler<object>
        {
            CommMgr.ExecRpcAsynch<object>("createEntityConversationItem", true, handler, Timeout, false, request);
        }

        public virtual void HandleEntityConversationItem<THandler>(THandler handler, object requests)
            where THandler : IAsyncResultHandler<object>
        {
            CommMgr.ExecRpcAsynch<object>("handleEntityConversationItem", true, handler, Timeout, false, requests);
        }

        public virtual MExpense CreateExpense(MExpense expense)
        {
            // Both expense commands block, send the MExpense as their only argument and hand back
            // an MExpense from the server.
            return CommMgr.ExecRpcSynch<MExpense>("createExpense", Timeout, false, false, expense);
        }

        public virtual MExpense UpdateExpense(MExpense expense)
        {
            return CommMgr.ExecRpcSynch<MExpense>("updateExpense", Timeout, false, false, expense);
        }

        public virtual void RemoveExpenseAttachment<THandler>(THandler handler, int expenseId, long attachmentId, string clientQueryStreamHid)
            where THandler : IAsyncResultHandler<object>
        {
            // attachmentId is a long while expenseId is an int; clientQueryStreamHid is passed
            // through as given.
            CommMgr.ExecRpcAsynch<object>("removeExpenseAttachment", true, handler, Timeout, false, expenseId, attachmentId, clientQueryStreamHid);
        }

        public virtual List<MCalendarItem> CreateResourceCalendars(MResourceCalendarCreationRequest request)
        {
            return CommMgr.ExecRpcSynch<List<MCalendarItem>>("createResourceCalendars", Timeout, false, false, request);
        }

        public virtual void RemoveAbsenceRequest<THandler>(THandler handler, int absenceRequestId, long motId)
            where THandler : IAsyncResultHandler<MRemoveCalendarResponse>
        {
            // Answers through an MRemoveCalendarResponse handler; motId is sent as a long.
            CommMgr.ExecRpcAsynch<MRemoveCalendarResponse>("removeAbsenceRequest", true, handler, Timeout, false, absenceRequestId, motId);
        }

        #endregion

        #region Materials, stock and deliveries

        public virtual void StockAdjustment<THandler>(THandler handler, MStockAdjustmentRequest request)
            where THandler : IAsyncResultHandler<object>
        {
            CommMgr.ExecRpcAsynch<object>("stockAdjustment", true, handler, Timeout, false, request);
        }

        public virtual void InventoryAdjustment<THandler>(THandler handler, MInventoryAdjustmentRequest request)
            where THandler : IAsyncResultHandler<object>
        {
            CommMgr.ExecRpcAsynch<object>("inventoryAdjustment", true, handler, Timeout, false, request);
        }

        /// <summary>Moves stock between two storage locations, keeping its stock type.</summary>
        public virtual void MoveMaterial<THandler>(THandler handler, int materialMasterId, string serialNumber, object quantity, int sourceStorageLocationId, int destinationStorageLocationId, IStockType stockType)
            where THandler : IAsyncResultHandler<MMovementRes>
        {
            // Three overloads share moveMaterial. This one sends six arguments ending in an
            // IStockType and answers an MMovementRes; the vanstock form below sends eight, and the
            // blocking form sends three. They differ only in argument count and order.
            CommMgr.ExecRpcAsynch<MMovementRes>("moveMaterial", true, handler, Timeout, false, materialMasterId, serialNumber, quantity, sourceStorageLocationId, destinationStorageLocationId, stockType);
        }

        /// <summary>Moves stock between bin locations of vanstocks.</summary>
        public virtual void MoveMaterial<THandler>(THandler handler, int materialMasterId, string serialNumber, object quantity, int sourceVanstockId, object sourceBinLocationId, int destinationVanstockId, object destinationBinLocationId, object stockType = null)
            where THandler : IAsyncResultHandler<object>
        {
            // stockType defaults to null and is still sent as the eighth argument. Moving between
            // vanstocks 3 and 5 without it sends (id, serial, quantity, 3, sourceBin, 5,
            // destinationBin, null). The bin location ids are untyped.
            CommMgr.ExecRpcAsynch<object>("moveMaterial", true, handler, Timeout, false, materialMasterId, serialNumber, quantity, sourceVanstockId, sourceBinLocationId, destinationVanstockId, destinationBinLocationId, stockType);
        }

        /// <summary>Moves the counted materials from a storage location to another and waits for the result.</summary>
        public virtual MMovementRes MoveMaterial(int sourceStorageLocationId, int destinationStorageLocationId, List<MInventoryCount> materials)
        {
            // The only blocking moveMaterial form; it sends the two storage location ids before
            // the list of counted materials.
            return CommMgr.ExecRpcSynch<MMovementRes>("moveMaterial", Timeout, false, false, sourceStorageLocationId, destinationStorageLocationId, materials);
        }

        public virtual void MoveMaterialReturnToWarehouse(int materialMasterId, object quantity, int destinationStorageLocationId, string serialNumber, object stockType, string batchNumber, int? splitValue)
        {
            // batchNumber and splitValue may be null and are sent in the last two positions either
            // way. stockType is untyped here, unlike the IStockType of MoveMaterial.
            CommMgr.ExecRpcSynch("moveMaterialReturnToWarehouse", Timeout, false, false, materialMasterId, quantity, destinationStorageLocationId, serialNumber, stockType, batchNumber, splitValue);
        }

        public virtual void SetBackFlowTracking<THandler>(THandler handler, object taskId, object reference, List<MReturnedMaterial> returnedMaterials)
            where THandler : IAsyncResultHandler<object>
        {
            CommMgr.ExecRpcAsynch<object>("setBackFlowTracking", true, handler, Timeout, false, taskId, reference, returnedMaterials);
        }

        public virtual void ReserveMaterial<THandler>(THandler handler, int materialMasterId, string serialNumber, object quantity, int storageLocationId, IStockType stockType, int taskId)
            where THandler : IAsyncResultHandler<object>
        {
            // Sends the same material, serial, quantity, location and IStockType values as the
            // first MoveMaterial overload, with the task id appended last.
            CommMgr.ExecRpcAsynch<object>("reserveMaterial", true, handler, Timeout, false, materialMasterId, serialNumber, quantity, storageLocationId, stockType, taskId);
        }

        public virtual List<MAvailableMaterial> AvailabilityCheck(AvailabilityCheckRequest request)
        {
            return CommMgr.ExecRpcSynch<List<MAvailableMaterial>>("availabilityCheck", Timeout, false, false, request);
        }

        public virtual void CancelMaterialDemandLine<THandler>(THandler handler, int demandLineId, string reservationId)
            where THandler : IAsyncResultHandler<object>
        {
            CommMgr.ExecRpcAsynch<object>("cancelMaterialDemandLine", true, handler, Timeout, false, demandLineId, reservationId);
        }

        public virtual List<MSubstitutionSearchResult> GetSubstitutionList(CancellationToken? ct, int materialMasterId, int maxResults)
        {
            // Cancellable through the nullable token, like GetMLogisticsAlertsAttachById;
            // maxResults is passed as given.
            return CommMgr.ExecCancellableRpcSynch<List<MSubstitutionSearchResult>>("getSubstitutionList", ct, Timeout, false, false, materialMasterId, maxResults);
        }

        public virtual void SetCurrentVanStock(int vanstockId)
        {
            // Blocking, so calls made after it on the same thread are issued only once it has been
            // answered.
            CommMgr.ExecRpcSynch("setCurrentVanStock", Timeout, false, false, vanstockId);
        }

        public virtual void CreateBinLocation<THandler>(THandler handler, int vanstockId, string name)
            where THandler : IAsyncResultHandler<object>
        {
            CommMgr.ExecRpcAsynch<object>("createBinLocation", true, handler, Timeout, false, vanstockId, name);
        }

        public virtual void RenameBinLocation<THandler>(THandler handler, int vanstockId, string oldName, string newName)
            where THandler : IAsyncResultHandler<object>
        {
            // Renames by name, not by id: the old name identifies the bin location within the
            // given vanstock.
            CommMgr.ExecRpcAsynch<object>("renameBinLocation", true, handler, Timeout, false, vanstockId, oldName, newName);
        }

        public virtual void CreateReplenishmentEntry(MReplenishmentEntry entry)
        {
            // Create and modify send the same MReplenishmentEntry shape under different command
            // names, each blocking and returning nothing.
            CommMgr.ExecRpcSynch("createReplenishmentEntry", Timeout, false, false, entry);
        }

        public virtual void ModifyReplenishmentEntry(MReplenishmentEntry entry)
        {
            CommMgr.ExecRpcSynch("modifyReplenishmentEntry", Timeout, false, false, entry);
        }

        public virtual MStartInventoryCountResult StartInventoryCount(int? taskId = null)
        {
            // taskId defaults to null and is sent as null, so the call without arguments still
            // passes one argument.
            return CommMgr.ExecRpcSynch<MStartInventoryCountResult>("startInventoryCount", Timeout, false, false, taskId);
        }

        public virtual MStartInventoryCountResult GetExpectedInventoryCounts(int taskId)
        {
            return CommMgr.ExecRpcSynch<MStartInventoryCountResult>("getExpectedInventoryCounts", Timeout, false, false, taskId);
        }

        public virtual void StoreInventoryCount(int taskId, List<MInventoryCount> inventoryCounts, bool confirmed = false)
        {
            // confirmed defaults to false and is always sent, so a caller that omits it sends an
            // explicit false; FinishInventoryCount handles its own flag the same way.
            CommMgr.ExecRpcSynch("storeInventoryCount", Timeout, false, false, taskId, inventoryCounts, confirmed);
        }

        public virtual List<MInventoryCountDifference> FinishInventoryCount(int taskId, bool confirmed = false)
        {
            // Answers the list of count differences. AbortInventoryCount is the blocking
            // alternative that takes only the task id.
            return CommMgr.ExecRpcSynch<List<MInventoryCountDifference>>("finishInventoryCount", Timeout, false, false, taskId, confirmed);
        }

        public virtual void AbortInventoryCount(int taskId)
        {
            CommMgr.ExecRpcSynch("abortInventoryCount", Timeout, false, false, taskId);
        }

        public virtual MInventoryTask CreateInventoryTask(int storageLocationId, bool partialCount)
        {
            // partialCount is passed as given along with the storage location id; the answer is
            // the created MInventoryTask.
            return CommMgr.ExecRpcSynch<MInventoryTask>("createInventoryTask", Timeout, false, false, storageLocationId, partialCount);
        }

        public virtual void SaveDelivery<THandler>(THandler handler, DateTime? motTime, int deliveryId, List<MDeliveryLine> deliveryLines)
            where THandler : IAsyncResultHandler<object>
        {
            // SaveDelivery and FinishDelivery send identical arguments, with motTime first and
            // possibly null, and differ only in the command name.
            CommMgr.ExecRpcAsynch<object>("saveDelivery", true, handler, Timeout, false, motTime, deliveryId, deliveryLines);
        }

        public virtual void FinishDelivery<THandler>(THandler handler, DateTime? motTime, int deliveryId, List<MDeliveryLine> deliveryLines)
            where THandler : IAsyncResultHandler<object>
        {
            CommMgr.ExecRpcAsynch<object>("finishDelivery", true, handler, Timeout, false, motTime, deliveryId, deliveryLines);
        }

        public virtual void PostponeDelivery<THandler>(THandler handler, int deliveryId, int nrOfDays)
            where THandler : IAsyncResultHandler<object>
        {
            // nrOfDays is passed as given, zero or negative included.
            CommMgr.ExecRpcAsynch<object>("postponeDelivery", true, handler, Timeout, false, deliveryId, nrOfDays);
        }

        public virtual void ReadyToPickUp(MDemand demand)
        {
            // ReadyToPickUp and Picked send the same MDemand as their only argument under
            // different command names, and both block until answered.
            CommMgr.ExecRpcSynch("readyToPickUp", Timeout, false, false, demand);
        }

        public virtual void Picked(MDemand demand)
        {
            CommMgr.ExecRpcSynch("picked", Timeout, false, false, demand);
        }

        public virtual void ClosePurchaseOrder(MPurchaseOrder purchaseOrder)
        {
            CommMgr.ExecRpcSynch("closePurchaseOrder", Timeout, false, false, purchaseOrder);
        }

        public virtual void DiscardPurchaseOrder(int purchaseOrderId)
        {
            // Discarding takes only the id, while ClosePurchaseOrder sends the whole
            // MPurchaseOrder object.
            CommMgr.ExecRpcSynch("discardPurchaseOrder", Timeout, false, false, purchaseOrderId);
        }

        public virtual GetDeliveryExpectedDateResponse GetPurchaseOrderDeliveryExpectedDate()
        {
            return CommMgr.ExecRpcSynch<GetDeliveryExpectedDateResponse>("getPurchaseOrderDeliveryExpectedDate", Timeout, false, false);
        }

        public virtual void SetRecallOrderLinesReturnedQuantity<THandler>(THandler handler, object request, string comment)
            where THandler : IAsyncResultHandler<object>
        {
            // request is untyped; comment follows it as a separate string argument.
            CommMgr.ExecRpcAsynch<object>("setRecallOrderLinesReturnedQuantity", true, handler, Timeout, false, request, comment);
        }

        public virtual void SendPackageBox(MPackageBoxInfo packageBox)
        {
            CommMgr.ExecRpcSynch("sendPackageBox", Timeout, false, false, packageBox);
        }

        public virtual List<MInstrument> GetInstruments(string filter, bool onlyMine)
        {
            return CommMgr.ExecRpcSynch<List<MInstrument>>("getInstruments", Timeout, false, false, filter, onlyMine);
        }

        public virtual List<MInstrument> ReserveInstrument(List<long?> instrumentIds)
        {
            // Reserving and returning both take lists of nullable long ids and answer the
            // resulting instrument list; returning also sends the warehouse id.
            return CommMgr.ExecRpcSynch<List<MInstrument>>("reserveInstrument", Timeout, false, false, instrumentIds);
        }

        public virtual List<MInstrument> ReturnInstrument(List<long?> instrumentIds, int warehouseId)
        {
            return CommMgr.ExecRpcSynch<List<MInstrument>>("returnInstrument", Timeout, false, false, instrumentIds, warehouseId);
        }

        #endregion
    }
}
