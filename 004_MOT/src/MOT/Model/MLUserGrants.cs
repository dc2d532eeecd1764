/*
 * Maps named permission keys to yes/no checks and holds the top-level model that owns the task
 * model and the synchronization manager. Every grant check goes through the static hasGrant, which
 * reads the Grants dictionary of the current application's resource model on each call; nothing is
 * cached, so answers follow that dictionary as soon as it changes. The Can* accessors take an
 * optional write flag that asks for write access on top of the key being present, while the Is*
 * accessors ask only for presence. MOTModel needs TaskModel assigned before Initialize runs,
 * because Initialize calls TaskModel.Initialize either directly or through a platform event.
 * DropSyncManager stops and releases the manager, so the next Initialize creates a fresh one.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase.Model;

namespace MOT.Model {
    /// <summary>
    /// Each grant pairs a private key string with a virtual accessor that forwards to hasGrant.
    /// Because the accessors are virtual, a subclass can override a single answer while the shared
    /// lookup stays in one place.
    /// </summary>
    public class MLUserGrants
	{
		#region park task
		/// <summary>
		/// Key strings are looked up verbatim in the Grants dictionary, so they must match its keys
		/// exactly under that dictionary's comparer. Renaming a constant is safe, but editing its
		/// text changes which grant is read.
		/// </summary>
		private const string PARK_TASK_ALLOWED = "MonoMOT.PARK_TASK";		

		/// <summary>
		/// With write left false, the result is true whenever the key exists, whatever its right
		/// string holds. With write true, the right string must also contain "w". For example, a
		/// right of "r" gives true for read and false for write.
		/// </summary>
		public virtual bool CanPARK_TASK_ALLOWED(bool write = false) { return hasGrant(PARK_TASK_ALLOWED, write); }
		#endregion

		#region Workbasket
		private const string WORKBASKET_ENABLED = "MonoMOT.WORKBASKET";

		public virtual bool CanWORKBASKET_ENABLED(bool write = false) { return hasGrant(WORKBASKET_ENABLED, write); }

		#endregion

		#region TaskWorkBasket
		private const string TASKWORKBASKET_AGENDA_ALLOWED = "MonoMOT.TASKWORKBASKET_AGENDA_ALLOWED";

		public virtual bool CanTASKWORKBASKET_AGENDA_ALLOWED(bool write = false) { return hasGrant(TASKWORKBASKET_AGENDA_ALLOWED, write); }

		#endregion

		#region TaskList Planning
		private const string TASKLIST_PLANNING_ENABLED = "MonoMOT.TASKLIST_PLANNING";		

		public virtual bool CanTASKLIST_PLANNING_ENABLED(bool write = false) { return hasGrant(TASKLIST_PLANNING_ENABLED, write); }
		#endregion

		#region TaskList Pulled
		private const string TASKLIST_PULLED_ENABLED = "MonoMOT.TASKLIST_PULLED_ENABLED";

		public virtual bool CanTASKLIST_PULLED_ENABLED(bool write = false) { return hasGrant(TASKLIST_PULLED_ENABLED, write); }
		#endregion

		#region TaskList master and detail
		/// <summary>
		/// The constant name and the key text differ here: TASKLIST_ENABLED reads the
		/// MANAGE_TASK_LIST key. Callers use the accessor name, and the lookup uses the string.
		/// </summary>
		private const string TASKLIST_ENABLED = "MonoMOT.MANAGE_TASK_LIST";

		public virtual bool CanTASKLIST_ENABLED(bool write = false) { return hasGrant(TASKLIST_ENABLED, write); }
		#endregion

		#region NHours TaskList master and detail
		/// <summary>
		/// Like the plain task list, this reads a MANAGE_ key (MANAGE_NHOURS_TASK_LIST) rather than
		/// one ending in _ENABLED.
		/// </summary>
		private const string NHOURSTASKLIST_ENABLED = "MonoMOT.MANAGE_NHOURS_TASK_LIST";

		public virtual bool CanNHOURSTASKLIST_ENABLED(bool write = false) { return hasGrant(NHOURSTASKLIST_ENABLED, write); }
		#endregion

		#region ManageCloseTaskList
		private const string MANAGE_CLOSE_TASK_LIST_ENABLED = "MonoMOT.MANAGE_CLOSE_TASK_LIST";

		public virtual bool CanMANAGE_CLOSE_TASK_LIST_ENABLED(bool write = false) { return hasGrant(MANAGE_CLOSE_TASK_LIST_ENABLED, write); }
		#endregion

		#region TaskWorkList
		private const string TASKWORK_LIST_ENABLED = "MonoMOT.TASKWORK_LIST_ENABLED";

		public virtual bool CanTASKWORK_LIST_ENABLED(bool write = false) { return hasGrant(TASKWORK_LIST_ENABLED, write); }
		#endregion

		#region Project Task List
		private const string PROJECT_TASK_LIST = "MonoMOT.PROJECT_TASK_LIST";

		public virtual bool CanPROJECT_TASK_LIST(bool write = false) { return hasGrant(PROJECT_TASK_LIST, write); }
		#endregion

		#region Logistics
		private const string LOGISTICS_ENABLED = "MonoMOT.LOGISTICS";
		/// <summary>
		/// The accessor for this key is named CanCHANGE_VANSTOCK_ENABLED, which adds _ENABLED to
		/// the constant's name.
		/// </summary>
		private const string CHANGE_VANSTOCK = "MonoMOT.CHANGE_VANSTOCK";
		private const string PICKING_ALLOWED = "MonoMOT.PICKING_ALLOWED";
		private const string USE_FIXED_VANSTOCK = "MonoMOT.USE_FIXED_VANSTOCK";
		private const string MATERIAL_RECEIVING_ENABLED = "MonoMOT.MATERIAL_RECEIVING";
		/// <summary>
		/// MATERIAL_RETURN_ENABLED reads the RETURN_MATERIAL_PACKAGING_ALLOWED key, so the accessor
		/// name does not reveal the key text.
		/// </summary>
		private const string MATERIAL_RETURN_ENABLED = "MonoMOT.RETURN_MATERIAL_PACKAGING_ALLOWED";
		
		private const string AVAILABILITYCHECK_ALLOWED = "MonoMOT.AVAILABILITYCHECK_ALLOWED";

		private const string ABSENCEREQUEST_ALLOWED = "MonoMOT.ABSENCEREQUEST_ALLOWED";

		private const string CONVERSATIONS = "MonoMOT.CONVERSATIONS";
		private const string USER_NOTIFICATIONS = "MonoMOT.USER_NOTIFICATIONS";

		private const string TASKALLOCS_AGENDA_ALLOWED = "MonoMOT.TASKALLOCS_AGENDA_ALLOWED";
		private const string TASKWORKS_AGENDA_ALLOWED = "MonoMOT.TASKWORKS_AGENDA_ALLOWED";
		private const string CAN_SET_TASKAPPOINTMENT = "MonoMOT.CAN_SET_TASKAPPOINTMENT";
		private const string CAN_SET_TASKAPPOINTMENT_ASSIGN = "MonoMOT.CAN_SET_TASKAPPOINTMENT_ASSIGN";
		private const string TRIP_TO_HOME_ENABLED = "MonoMOT.TRIP_TO_HOME_ENABLED";
		private const string EXPENSES = "MonoMOT.EXPENSES";
		private const string DOWNGRADE_ENABLED = "MonoMOT.DOWNGRADE_ENABLED";
		private const string INSTRUMENT_MANAGMENT = "MonoMOT.INSTRUMENT_MANAGMENT";
		private const string REQUIRED_INSTRUMENTS_ENABLED = "MonoMOT.REQUIRED_INSTRUMENTS_ENABLED";
		private const string USE_TASK_MATERIALS = "MonoMOT.USE_TASK_MATERIALS";
		private const string RETURN_TASK_MATERIALS = "MonoMOT.RETURN_TASK_MATERIALS";
		private const string MISSING_TASK_MATERIALS = "MonoMOT.MISSING_TASK_MATERIALS";
		private const string INVENTORY_COUNT = "MonoMOT.INVENTORY_COUNT";
		private const string CAN_CREATE_INVENTORY_TASKS = "MonoMOT.CAN_CREATE_INVENTORY_TASKS";
		private const string MATERIALS_LIST_OF_DAY = "MonoMOT.MATERIALS_LIST_OF_DAY";
		private const string PENDING_REPORT = "MonoMOT.PENDING_REPORT";
		private const string CAN_CREATE_WORK_CALENDARS = "MonoMOT.CAN_CREATE_WORK_CALENDARS";
		private const string CAN_RESTART_WORK_CALENDARS = "MonoMOT.CAN_RESTART_WORK_CALENDARS";
		private const string APPOINTMENT_BOOKING = "MonoMOT.APPOINTMENT_BOOKING";
		private const string WB_FORWARD = "MonoMOT.WB_FORWARD";
		private const string WB_RETURN_DISPO = "MonoMOT.WB_RETURN_DISPO";
		/// <summary>
		/// The check does not invert anything: CanDENY_STOCK_ADJUSTMENT returns true when this key
		/// is present, so true means the restriction applies.
		/// </summary>
		private const string DENY_STOCK_ADJUSTMENT = "MonoMOT.DENY_STOCK_ADJUSTMENT";
		private const string WORKHISTORY_ALLOWED = "MonoMOT.WORKHISTORY_ALLOWED";
		private const string RESOURCE_AGENDA = "MonoMOT.RESOURCE_AGENDA";
		private const string RESOURCE_PLANNING = "MonoMOT.RESOURCE_PLANNING";
		/// <summary>
		/// This key is the only one without the prefix the others share, but it is still looked up
		/// in the same Grants dictionary.
		/// </summary>
		private const string ADM_SWITCHUSER = "ADM.SWITCHUSER";
		private const string SWITCH_PROFILE = "MonoMOT.SWITCH_PROFILE";
		private const string SHOW_BINLOCATION_NAME = "MonoMOT.SHOW_BINLOCATION_NAME";
		private const string START_FIRST_PLANNED_TASK = "MonoMOT.START_FIRST_PLANNED_TASK";
		/// <summary>
		/// The constant name is singular and the key text is plural (PURCHASE_ORDERS_ALLOWED); only
		/// the string matters for the lookup.
		/// </summary>
		private const string PURCHASE_ORDER_ALLOWED = "MonoMOT.PURCHASE_ORDERS_ALLOWED";
		private const string REPLENISHMENT_ALLOWED = "MonoMOT.REPLENISHMENT_ALLOWED";
		private const string TASKAPPOINTMENT_AND_ONHOLD = "MonoMOT.TASKAPPOINTMENT_AND_ONHOLD";
		/// <summary>
		/// As with DENY_STOCK_ADJUSTMENT, a present key makes the accessor return true, which here
		/// signals that password change is disabled.
		/// </summary>
		private const string DISABLE_PASSWORD_CHANGE = "MonoMOT.DISABLE_PASSWORD_CHANGE";
		private const string CAN_REMOVE_ATTACHMENTS = "MonoMOT.CAN_REMOVE_ATTACHMENTS";
		/// <summary>
		/// This key is separate from CAN_REMOVE_ATTACHMENTS, and each is checked on its own. Any
		/// combination of the two therefore comes straight from which keys the dictionary holds.
		/// </summary>
		private const string ALLOW_REMOVE_ONLY_OWN_ATTACHMENTS = "MonoMOT.ALLOW_REMOVE_ONLY_OWN_ATTACHMENTS";
		private const string CAN_ADD_ATTACHMENTS = "MonoMOT.CAN_ADD_ATTACHMENTS";
		private const string BARCODE_SCANNING = "MonoMOT.ENABLE_BARCODE_SCANNING";
		private const string GOOGLE_MAPS = "MonoMOT.GOOGLE_MAPS";
		private const string SUPPORT_TASK_REQUEST = "MonoMOT.SUPPORT_TASK_REQUEST";
		private const string PERSONAL_TEXT = "MonoMOT.PERSONAL_TEXT";
		private const string MLOGISTICS_ALERT = "MonoMOT.MLOGISTICS_ALERT";
		private const string CAN_CHANGE_TASKDURATION = "MonoMOT.CAN_CHANGE_TASKDURATION";
		private const string DONT_ALLOW_END_WORK_WITH_ASSIGNED_ORDERS = "MonoMOT.DONT_ALLOW_END_WORK_WITH_ASSIGNED_ORDERS";
		private const string VANSTOCK_CONFIG = "MonoMOT.VANSTOCK_CONFIG";
		private const string INVENTORY_MOVEMENT_TO_VANSTOCK = "MonoMOT.INVENTORY_MOVEMENT_TO_VANSTOCK";
		private const string BACKTRACING_ACTIVATED = "MonoMOT.BACKTRACING_ACTIVATED";

		/// <summary>
		/// VANSTOCK is a separate key from CHANGE_VANSTOCK, USE_FIXED_VANSTOCK and VANSTOCK_CONFIG,
		/// and each accessor reads only its own key.
		/// </summary>
		private const string VANSTOCK = "MonoMOT.VANSTOCK";
		public virtual bool CanLOGISTICS_ENABLED(bool write = false) { return hasGrant(LOGISTICS_ENABLED, write); }
		public virtual bool CanCHANGE_VANSTOCK_ENABLED(bool write = false) { return hasGrant(CHANGE_VANSTOCK, write); }
		public virtual bool CanPICKING_ALLOWED(bool write = false) { return hasGrant(PICKING_ALLOWED, write); }
		public virtual bool CanUSE_FIXED_VANSTOCK(bool write = false) { return hasGrant(USE_FIXED_VANSTOCK, write); }
		public virtual bool CanMATERIAL_RECEIVING_ENABLED(bool write = false) { return hasGrant(MATERIAL_RECEIVING_ENABLED, write); }
		public virtual bool CanMATERIAL_RETURN_ENABLED(bool write = false) { return hasGrant(MATERIAL_RETURN_ENABLED, write); }
		public virtual bool CanAVAILABILITYCHECK_ALLOWED(bool write = false) { return hasGrant(AVAILABILITYCHECK_ALLOWED, write); }

		public virtual bool CanABSENCEREQUEST_ALLOWED(bool write = false) { return hasGrant(ABSENCEREQUEST_ALLOWED, write); }
		public virtual bool CanCONVERSATIONS(bool write = false) { return hasGrant(CONVERSATIONS, write); }
		public virtual bool CanUSER_NOTIFICATIONS(bool write = false) { return hasGrant(USER_NOTIFICATIONS, write); }

		public virtual bool CanTASKALLOCS_AGENDA_ALLOWED(bool write = false) { return hasGrant(TASKALLOCS_AGENDA_ALLOWED, write); }
		public virtual bool CanTASKWORKS_AGENDA_ALLOWED(bool write = false) { return hasGrant(TASKWORKS_AGENDA_ALLOWED, write); }
		public virtual bool CanCAN_SET_TASKAPPOINTMENT(bool write = false) { return hasGrant(CAN_SET_TASKAPPOINTMENT, write); }
		public virtual bool CanCAN_SET_TASKAPPOINTMENT_ASSIGN(bool write = false) { return hasGrant(CAN_SET_TASKAPPOINTMENT_ASSIGN, write); }
		public virtual bool CanTRIP_TO_HOME_ENABLED(bool write = false) { return hasGrant(TRIP_TO_HOME_ENABLED, write); }
		public virtual bool CanEXPENSES(bool write = false) { return hasGrant(EXPENSES, write); }
		public virtual bool CanDOWNGRADE_ENABLED(bool write = false) { return hasGrant(DOWNGRADE_ENABLED, write); }
		public virtual bool CanINSTRUMENT_MANAGMENT(bool write = false) { return hasGrant(INSTRUMENT_MANAGMENT, write); }
		public virtual bool CanREQUIRED_INSTRUMENTS_ENABLED(bool write = false) { return hasGrant(REQUIRED_INSTRUMENTS_ENABLED, write); }

		public virtual bool CanUSE_TASK_MATERIALS(bool write = false) { return hasGrant(USE_TASK_MATERIALS, write); }
			
		public virtual bool CanRETURN_TASK_MATERIALS(bool write = false) { return hasGrant(RETURN_TASK_MATERIALS, write); }
		
		public virtual bool CanMISSING_TASK_MATERIALS(bool write = false) { return hasGrant(MISSING_TASK_MATERIALS, write); }
					
		public virtual bool CanINVENTORY_COUNT(bool write = false) { return hasGrant(INVENTORY_COUNT, write); }
		
		public virtual bool CanCAN_CREATE_INVENTORY_TASKS(bool write = false) { return hasGrant(CAN_CREATE_INVENTORY_TASKS, write); }

		public virtual bool CanMATERIALS_LIST_OF_DAY(bool write = false) { return hasGrant(MATERIALS_LIST_OF_DAY, write); }
		
		public virtual bool CanPENDING_REPORT(bool write = false) { return hasGrant(PENDING_REPORT, write); }
		public virtual bool CanCAN_CREATE_WORK_CALENDARS(bool write = false) { return hasGrant(CAN_CREATE_WORK_CALENDARS, write); }
		public virtual bool CanCAN_RESTART_WORK_CALENDARS(bool write = false) { return hasGrant(CAN_RESTART_WORK_CALENDARS, write); }
		public virtual bool CanAPPOINTMENT_BOOKING(bool write = false) { return hasGrant(APPOINTMENT_BOOKING, write); }
		public virtual bool CanWB_FORWARD(bool write = false) { return hasGrant(WB_FORWARD, write); }
		public virtual bool CanWB_RETURN_DISPO(bool write = false) { return hasGrant(WB_RETURN_DISPO, write); }
		public virtual bool CanDENY_STOCK_ADJUSTMENT(bool write = false) { return hasGrant(DENY_STOCK_ADJUSTMENT, write); }
		public virtual bool CanWORKHISTORY_ALLOWED(bool write = false) { return hasGrant(WORKHISTORY_ALLOWED, write); }
		public virtual bool CanRESOURCE_AGENDA(bool write = false) { return hasGrant(RESOURCE_AGENDA, write); }
		public virtual bool CanRESOURCE_PLANNING(bool write = false) { return hasGrant(RESOURCE_PLANNING, write); }
		public virtual bool CanADM_SWITCHUSER(bool write = false) { return hasGrant(ADM_SWITCHUSER, write); }
		public virtual bool CanSWITCH_PROFILE(bool write = false) { return hasGrant(SWITCH_PROFILE, write); }
		public virtual bool CanSHOW_BINLOCATION_NAME(bool write = false) { return hasGrant(SHOW_BINLOCATION_NAME, write); }
		public virtual bool CanSTART_FIRST_PLANNED_TASK(bool write = false) { return hasGrant(START_FIRST_PLANNED_TASK, write); }
		public virtual bool CanPURCHASE_ORDER_ALLOWED(bool write = false) { return hasGrant(PURCHASE_ORDER_ALLOWED, write); }
		public virtual bool CanREPLENISHMENT_ALLOWED(bool write = false) { return hasGrant(REPLENISHMENT_ALLOWED, write); }
		public virtual bool CanTASKAPPOINTMENT_AND_ONHOLD(bool write = false) { return hasGrant(TASKAPPOINTMENT_AND_ONHOLD, write); }
		public virtual bool CanDISABLE_PASSWORD_CHANGE(bool write = false) { return hasGrant(DISABLE_PASSWORD_CHANGE, write); }
		public virtual bool CanCAN_REMOVE_ATTACHMENTS(bool write = false) { return hasGrant(CAN_REMOVE_ATTACHMENTS, write); }
		public virtual bool CanALLOW_REMOVE_ONLY_OWN_ATTACHMENTS(bool write = false) { return hasGrant(ALLOW_REMOVE_ONLY_OWN_ATTACHMENTS, write); }
		public virtual bool CanCAN_ADD_ATTACHMENTS(bool write = false) { return hasGrant(CAN_ADD_ATTACHMENTS, write); }
		public virtual bool CanBARCODE_SCANNING(bool write = false) { return hasGrant(BARCODE_SCANNING, write); }
		public virtual bool CanGOOGLE_MAPS(bool write = false) { return hasGrant(GOOGLE_MAPS, write); }
		public virtual bool CanSUPPORT_TASK_REQUEST(bool write = false) { return hasGrant(SUPPORT_TASK_REQUEST, write); }
		public virtual bool CanPERSONAL_TEXT(bool write = false) { return hasGrant(PERSONAL_TEXT, write); }
		public virtual bool CanMLOGISTICS_ALERT(bool write = false) { return hasGrant(MLOGISTICS_ALERT, write); }
		public virtual bool CanCAN_CHANGE_TASKDURATION(bool write = false) { return hasGrant(CAN_CHANGE_TASKDURATION, write); }
		public virtual bool CanDONT_ALLOW_END_WORK_WITH_ASSIGNED_ORDERS(bool write = false) { return hasGrant(DONT_ALLOW_END_WORK_WITH_ASSIGNED_ORDERS, write); }
		public virtual bool CanVANSTOCK_CONFIG(bool write = false) { return hasGrant(VANSTOCK_CONFIG, write); }
		public virtual bool CanINVENTORY_MOVEMENT_TO_VANSTOCK(bool write = false) { return hasGrant(INVENTORY_MOVEMENT_TO_VANSTOCK, write); }
		public virtual bool CanBACKTRACING_ACTIVATED(bool write = false) { return hasGrant(BACKTRACING_ACTIVATED, write); }

		public virtual bool CanVANSTOCK(bool write = false) { return hasGrant(VANSTOCK, write); }
		#endregion

		/// <summary>
		/// Unlike most keys, this one is mixed case (RecallOrders). It is matched exactly as
		/// written under the dictionary's comparer.
		/// </summary>
		private const string RECALL_ORDERS = "MonoMOT.RecallOrders";

		public virtual bool CanRECALL_ORDERS(bool write = false) { return hasGrant(RECALL_ORDERS, write); }

		private const string SENDMATERIAL_ONCOMPLETE = "MonoMOT.SENDMATERIAL_ONCOMPLETE";
		public virtual bool CanSENDMATERIAL_ONCOMPLETE(bool write = false) { return hasGrant(SENDMATERIAL_ONCOMPLETE, write); }

		private const string SHOW_TASK_INVOICE_POSITIONS = "MonoMOT.SHOW_TASK_INVOICE_POSITIONS";
		public virtual bool CanSHOW_TASK_INVOICE_POSITIONS(bool write = false) { return hasGrant(SHOW_TASK_INVOICE_POSITIONS, write); }

		private const string TRACKING_ENABLED = "MonoMOT.TRACKING_ENABLED";
		public virtual bool CanTRACKING_ENABLED(bool write = false) { return hasGrant(TRACKING_ENABLED, write); }

		private const string TASK_POSITION_TRACKING_ENABLED = "MonoMOT.TASK_POSITION_TRACKING_ENABLED";
		public virtual bool CanTASK_POSITION_TRACKING_ENABLED(bool write = false) { return hasGrant(TASK_POSITION_TRACKING_ENABLED, write); }

		private const string ENABLE_START_FUTURE_TASK = "MonoMOT.ENABLE_START_FUTURE_TASK";
		public virtual bool CanENABLE_START_FUTURE_TASK(bool write = false) { return hasGrant(ENABLE_START_FUTURE_TASK, write); }

		private const string ACTIVE_TASK_SYNC = "MonoMOT.ACTIVE_TASK_SYNC";
		public virtual bool CanACTIVE_TASK_SYNC(bool write = false) { return hasGrant(ACTIVE_TASK_SYNC, write); }

		/// <summary>
		/// The accessor name matches the constant here, but the key is distinct from
		/// CHANGE_VANSTOCK. Holding one grant says nothing about the other.
		/// </summary>
		private const string CHANGE_CURRENT_VANSTOCK_FROM_OWNED = "MonoMOT.CHANGE_CURRENT_VANSTOCK_FROM_OWNED";
		public virtual bool CanCHANGE_CURRENT_VANSTOCK_FROM_OWNED(bool write = false) { return hasGrant(CHANGE_CURRENT_VANSTOCK_FROM_OWNED, write); }

		/// <summary>
		/// ENABLE_DOCUMENTS reads the shorter DOCUMENTS key.
		/// </summary>
		private const string ENABLE_DOCUMENTS = "MonoMOT.DOCUMENTS";
		public virtual bool CanENABLE_DOCUMENTS(bool write = false) { return hasGrant(ENABLE_DOCUMENTS, write); }

		/// <summary>
		/// Unlike the other keys, this constant is public, so code outside the class can reference
		/// it or pass it straight to the static hasGrant.
		/// </summary>
		public const string DISABLE_AUTOCORRECTION = "MonoMOT.DISABLE_AUTOCORRECTION";
		public virtual bool CanDISABLE_AUTOCORRECTION(bool write = false) { return hasGrant(DISABLE_AUTOCORRECTION, write); }

		private const string FORM_TEST = "MonoMOT.FORM_TEST";
		public virtual bool CanFORM_TEST(bool write = false) { return hasGrant(FORM_TEST, write); }

		private const string HIDE_INVENTORY_RETURNED_MATERIAL_INVENTORY_RELEVANT_CHOICE = "MonoMOT.HIDE_INVENTORY_RETURNED_MATERIAL_INVENTORY_RELEVANT_CHOICE";
		public virtual bool CanHIDE_INVENTORY_RETURNED_MATERIAL_INVENTORY_RELEVANT_CHOICE(bool write = false) { return hasGrant(HIDE_INVENTORY_RETURNED_MATERIAL_INVENTORY_RELEVANT_CHOICE, write); }

		private const string POSTPONE_AUTHENTICATION_ALLOWED = "MonoMOT.POSTPONE_AUTHENTICATION_ALLOWED";
		public virtual bool CanPOSTPONE_AUTHENTICATION_ALLOWED(bool write = false) { return hasGrant(POSTPONE_AUTHENTICATION_ALLOWED, write); }

		private const string SPLIT_TASK_ALLOWED = "MonoMOT.SPLIT_TASK_ALLOWED";
		/// <summary>
		/// This accessor is spelled CANSPLIT_TASK_ALLOWED, with an upper-case prefix and no
		/// underscore, so callers must use that exact name.
		/// </summary>
		public virtual bool CANSPLIT_TASK_ALLOWED(bool write = false) { return hasGrant(SPLIT_TASK_ALLOWED, write); }

		private const string OFFLINE_MODE_AVAILABLE = "MonoMOT.OFFLINE_MODE_AVAILABLE";
		public virtual bool CanOFFLINE_MODE_AVAILABLE(bool write = false) { return hasGrant(OFFLINE_MODE_AVAILABLE, write); }

		/// <summary>
		/// The key text has an extra TS. segment after the prefix, which the constant name does not
		/// show.
		/// </summary>
		private const string READONLY_QUANTITY_IN_DELIVERY = "MonoMOT.TS.READONLY_QUANTITY_IN_DELIVERY";
		public virtual bool CanREADONLY_QUANTITY_IN_DELIVERY(bool write = false) { return hasGrant(READONLY_QUANTITY_IN_DELIVERY, write); }

		/// <summary>
		/// ENABLE_ACTIVITY_REPORT reads the REPORT_ACTIVITY_WORKFLOW key.
		/// </summary>
		private const string ENABLE_ACTIVITY_REPORT = "MonoMOT.REPORT_ACTIVITY_WORKFLOW";
		public virtual bool CanENABLE_ACTIVITY_REPORT(bool write = false) { return hasGrant(ENABLE_ACTIVITY_REPORT, write); }

		private const string REQUIRE_RESOURCE = "MonoMOT.REQUIRE_RESOURCE";
		public virtual bool CanREQUIRE_RESOURCE(bool write = false) { return hasGrant(REQUIRE_RESOURCE, write); }

		/// <summary>
		/// This key is mixed case (Telemetry) and is read only through IsTelemetryActive.
		/// </summary>
		private const string TELEMETRY = "MonoMOT.Telemetry";

		/// <summary>
		/// There is no write parameter, so the result depends only on whether the key is present,
		/// whatever its right string holds.
		/// </summary>
		public virtual bool IsTelemetryActive()
		{
			return hasGrant(TELEMETRY);
		}

		#region CalendarBlockReportHandling
		private const string CALENDAR_ACTIONS_NOT_ALLOWED = "MonoMOT.CALENDAR_ACTIONS_NOT_ALLOWED";

		/// <summary>
		/// Returns true when the restricting key is present. Callers therefore get true when
		/// calendar actions are to be blocked.
		/// </summary>
		public virtual bool IsCalendarActionNotAllowed()
		{
			return hasGrant(CALENDAR_ACTIONS_NOT_ALLOWED);
		}
		#endregion
		#region Resource Settings
		/// <summary>
		/// The constant name and the key text are ordered differently
		/// (RESOURCECALENDAR_DISABLE_SUSPEND). The method returns true when the key is present,
		/// meaning suspend is disabled.
		/// </summary>
		private const string RESOURCE_CALENDAR_SUSPEND_DISABLED = "MonoMOT.RESOURCECALENDAR_DISABLE_SUSPEND";
		public virtual bool IsResourceCalendarSuspendDisabled()
		{
			return hasGrant(RESOURCE_CALENDAR_SUSPEND_DISABLED);
		}
		#endregion
		#region DARK_MODE
		private const string DARK_MODE = "MonoMOT.DARK_MODE";
        #endregion
		/// <summary>
		/// This accessor sits outside its region block but works like the others.
		/// </summary>
		public virtual bool CanDARK_MODE(bool write = false) { return hasGrant(DARK_MODE, write); }

        #region UIX
        private const string TOGGLE_UIX_VIEW = "MonoMOT.TOGGLE_UIX_VIEW";
        private const string TOGGLE_UIX_APP = "MonoMOT.TOGGLE_UIX_APP";
        private const string FORCE_UIX_APP = "MonoMOT.FORCE_UIX_APP";

		/// <summary>
		/// The three UIX keys are independent, and each accessor reads only its own key. Any link
		/// between viewing, toggling and forcing has to come from the callers.
		/// </summary>
		public virtual bool CanTOGGLE_UIX_VIEW(bool write = false) { return hasGrant(TOGGLE_UIX_VIEW, write); }
		public virtual bool CanTOGGLE_UIX_APP(bool write = false) { return hasGrant(TOGGLE_UIX_APP, write); }
		public virtual bool CanFORCE_UIX_APP(bool write = false) { return hasGrant(FORCE_UIX_APP, write); }
        #endregion
        #region Sync_Calendars
        private const string SYNCHRONIZE_CALENDARS = "MonoMOT.SYNCHRONIZE_CALENDARS";

		public virtual bool CanSYNCHRONIZE_CALENDARS(bool write = false) { return hasGrant(SYNCHRONIZE_CALENDARS, write); }
        #endregion
        #region Sync_Network_Locations
        private const string SYNCHRONIZE_NETWORK_LOCATIONS = "MonoMOT.SYNCHRONIZE_NETWORK_LOCATIONS";
        public virtual bool CanSYNCHRONIZE_NETWORK_LOCATIONS(bool write = false) { return hasGrant(SYNCHRONIZE_NETWORK_LOCATIONS, write); }
        #endregion
        #region Wakeup_on_Android_Doze
        private const string AWAKE_IN_ANDROID_DOZE = "MonoMOT.AWAKE_IN_ANDROID_DOZE";

		/// <summary>
		/// Presence only: a key with an empty or read-only right string still returns true.
		/// </summary>
		public virtual bool IsAwakeInDoze() { return hasGrant(AWAKE_IN_ANDROID_DOZE); }
        #endregion
        #region Fill_Calendar_With_Reports
        private const string FILL_CALENDAR_REPORTS = "MonoMOT.FILL_CALENDAR_REPORTS";

		public virtual bool CanFILL_CALENDAR_REPORTS(bool write = false) { return hasGrant(FILL_CALENDAR_REPORTS, false); }
        #endregion
        #region
        private const string INCLUDE_PREASSIGNED_TASKS = "MonoMOT.INCLUDE_PREASSIGNED_TASKS";
		public virtual bool CanINCLUDE_PREASSIGNED_TASKS(bool write = false) { return hasGrant(INCLUDE_PREASSIGNED_TASKS, write); }
		
		private const string SYNCHRONIZE_ZIPCITY = "MonoMOT.SYNCHRONIZE_ZIPCITY";
		public virtual bool CanSYNCHRONIZE_ZIPCITY(bool write = false) { return hasGrant(SYNCHRONIZE_ZIPCITY, write); }
		#endregion
		#region MobileUI
        #region Hide Menu Entries
        private const string HIDE_MENU_ACTIVE_TASK = "MonoMOT.HIDE_MENU_ACTIVE_TASK";
		/// <summary>
		/// Both hide-menu checks take no write flag. A present key means the entry is to be hidden.
		/// </summary>
		public virtual bool IsHIDE_MENU_ACTIVE_TASK() { return hasGrant(HIDE_MENU_ACTIVE_TASK); }

		private const string HIDE_MENU_TIME_CLOCK = "MonoMOT.HIDE_MENU_TIME_CLOCK";
		public virtual bool IsHIDE_MENU_TIME_CLOCK() { return hasGrant(HIDE_MENU_TIME_CLOCK); }
        #endregion
        #endregion
        /// <summary>
        /// Static, so it can be called with any key string without an instance. It returns false
        /// whenever the grant data cannot be reached. For example, with Grants holding "rw" for a
        /// key, a read check and a write check both return true. With "r" only the read check is
        /// true, and a missing key gives false for both.
        /// </summary>
        public static bool hasGrant(string grantName, bool write=false) {
            // Each guard checks one link of the chain before the next line reads through it.
            // UserInfo is checked but not used further: a null UserInfo makes every grant false
            // even if Grants is filled.
            if (MLApplication.MLInstance == null) return false;
            if (MLApplication.MLInstance.ResourceModel == null) return false;
            if (MLApplication.MLInstance.ResourceModel.UserInfo == null) return false;
            if (MLApplication.MLInstance.ResourceModel.Grants == null) return false;

            string right = null;
            // TryGetValue leaves right null when the key is missing, and a present key may also
            // map to null.
            bool bExists = MLApplication.MLInstance.ResourceModel.Grants.TryGetValue(grantName, out right);
            // The || short-circuits, so for a read check right is never inspected and a null right
            // still counts as granted. For a write check, string.Contains is ordinal and
            // case-sensitive, so "W" does not satisfy it.
            return bExists && (write == false || (right != null && right.Contains("w")));
        }
	}

    /// <summary>
    /// Derives from BindableBase and raises PropertyChanged when TaskModel or
    /// SynchronizationManager is replaced, so bound views can pick up the new instance.
    /// </summary>
    public class MOTModel : BindableBase
    {
        /// <summary>
        /// NewLogistics is fixed at construction because its setter is private.
        /// </summary>
        public MOTModel(bool newLogistics = false)
        {
            NewLogistics = newLogistics;
        }

        public bool NewLogistics { get; private set; }

        /// <summary>
        /// This is set only by Initialize, which creates it when it is null, and cleared by
        /// DropSyncManager.
        /// </summary>
        public MOT.Synchronization.SynchronizationManager SynchronizationManager { get; private set; }

        private MOT.Model.TasksModel _taskModel;
        /// <summary>
        /// The property goes through the private helpers. Every assignment raises PropertyChanged,
        /// even when the same instance is assigned again.
        /// </summary>
        public MOT.Model.TasksModel TaskModel
        {
            get { return GetTaskModel(); }
            set { SetTaskModel(value); }
        }

        private void SetTaskModel(TasksModel tm)
        {
            _taskModel = tm;
            OnPropertyChanged("TaskModel");
        }
        private MOT.Model.TasksModel GetTaskModel()
        {
            return _taskModel;
        }
        /// <summary>
        /// An auto-property, so assigning it raises no change notification.
        /// </summary>
        public MOT.ViewModel.ResourceStatus.ResourceStatusViewModel ResourceStatus { get; set; }

        /// <summary>
        /// Calling this again reuses an existing SynchronizationManager. TaskModel.Initialize still
        /// runs on every call, so the task model is initialized once per call. TaskModel must not
        /// be null, or the call throws NullReferenceException, either here or later inside the
        /// event.
        /// </summary>
        public void Initialize(bool bAsync = false)
        {
            if (SynchronizationManager == null)
            {
                // The manager comes from the application instance's factory, and the change is
                // announced only when a new manager is created.
                SynchronizationManager = MLApplication.MLInstance.CreateSynchronizationManager();
                OnPropertyChanged("SynchronizationManager");
            }

            if (bAsync)
            {
				// The lambda captures this and reads TaskModel when the platform runs the event,
				// not when it is built. A TaskModel assigned in between is the one that gets
				// initialized.
				EvviRel.AppBase.MEventHandler evt = new EvviRel.AppBase.MEventHandler(
					(par) =>
					{
						TaskModel.Initialize();
						// The handler returns EventResult.Canceled once TaskModel.Initialize has
						// returned. An exception from Initialize leaves the lambda before this
						// line.
						return EvviRel.AppBase.EventResult.Canceled();
					}
				);
				// The event is passed with a null argument, which the handler never reads.
				// Initialize returns without waiting for the handler.
				EvviRel.AppBase.MApplication.Instance.Platform.ExecuteEvent(evt, null);
			}
			else
            {
                // On the synchronous path, task model initialization finishes on the caller's
                // thread before Initialize returns.
                TaskModel.Initialize();
            }
        }

        /// <summary>
        /// The null-conditional Stop allows this to run when no manager exists. In that case it
        /// only logs, assigns null and raises the notification.
        /// </summary>
        public void DropSyncManager()
        {
            EvviRel.AppBase.Log.Logger.info($"{this}.DropSyncManager!");
            // The dropped manager's thread ends after its round instead of running on without a manager.
            SynchronizationManager?.Stop();
            // Clearing the field is what makes the next Initialize create a fresh manager instead
            // of reusing the stopped one.
            SynchronizationManager = null;
            OnPropertyChanged("SynchronizationManager");
        }
	}
}
