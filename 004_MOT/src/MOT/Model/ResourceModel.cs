/*
 * Holds the logged-in resource's data through two storage objects that Initialize creates the
 * first time Storage or Calendars is read. Setters write through to ResourceStatusStorage,
 * ResourceCalendarStorage or SmallStuffStorage and then raise PropertyChanged so bound views
 * refresh. As an ISynchronizationHandler it sends its stored hash with each resource status
 * request. In Accept it takes over status, trip status, credits and calendars when the server's
 * hash differs. SynchronizeChangedStatus forces that sync early, and the trip and barcode methods
 * also call the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Communication;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.WeakEvents;
using EvviRel.AppBase.X;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Resourcecalendar;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.Storage;
using MOT.Synchronization;

namespace MOT.Model
{
    /// <summary>
    /// The logged-in resource (technician): user, status, trip status, credits, grants and the
    /// current and planned resource calendar. The values live in ResourceStatusStorage and
    /// ResourceCalendarStorage; the resource status sync keeps them up to date.
    /// </summary>
    public class ResourceModel : BindableBase, ISynchronizationHandler
    {
        /// <summary>
        /// Key of this handler; ForceNow gets it to run this sync at once.
        /// </summary>
        public const string SYNC_KEY = "RESOURCESTATUS";

        /// <summary>
        /// Timeout passed to every RPC of this class.
        /// </summary>
        private const int RpcTimeout = 60;

        /// <summary>
        /// Key of the user in SmallStuffStorage.
        /// </summary>
        private const string UserKey = "RESOURCE_USER";

        private ResourceStatusStorage _storage;
        private ResourceCalendarStorage _calendars;
        private MUser _user;
        /// <summary>
        /// Grant name to access letter, rebuilt by ReloadGrants.
        /// </summary>
        private Dictionary<string, string> _grants;

        /// <summary>
        /// Calling it again replaces both storage objects with new ones, and ReloadGrants(null)
        /// always raises a Grants change.
        /// </summary>
        public void Initialize()
        {
            _storage = new ResourceStatusStorage();
            _calendars = new ResourceCalendarStorage();
            ReloadGrants(null);
        }

        private ResourceStatusStorage Storage
        {
            get
            {
                // Lazy start: the first read of Storage or Calendars runs Initialize, which sets
                // both fields.
                if (_storage == null) Initialize();
                return _storage;
            }
        }

        private ResourceCalendarStorage Calendars
        {
            get
            {
                if (_calendars == null) Initialize();
                return _calendars;
            }
        }

        #region user

        public MUserInfo UserInfo => Storage.UserInfo;

        public MSessionInfo SessionInfo { get; private set; }

        public void SetUserInfo(MUserInfo userInfo, bool store)
        {
            // The communication manager is told after the change is raised; the null checks let
            // this run before the application or its manager exist.
            Storage.SetUserInfo(userInfo, store);
            OnPropertyChanged(nameof(UserInfo));
            MLApplication.MLInstance?.MainCommunicationManager?.UserInfoUpdated();
        }

        public void SetUserInfo(MUserInfo userInfo, bool store, MSessionInfo session)
        {
            // SessionInfo is kept in memory only and is never stored.
            SessionInfo = session;
            SetUserInfo(userInfo, store);
        }

        /// <summary>
        /// Kept in the small-data store beside the stored user info, so that the start's automatic
        /// login finds it after a restart.
        /// </summary>
        public MUser User
        {
            // A null read is not cached, so each get asks SmallStuffStorage again until a user is
            // stored.
            get { return _user ?? (_user = SmallStuffStorage.Instance.Get<MUser>(UserKey)); }
            set
            {
                _user = value;
                // Null is stored too, replacing the stored user.
                SmallStuffStorage.Instance.Store(UserKey, SmallStuffStorage.DEFAULT_PARTITION, value);
                if (value != null)
                {
                    // First name Max with a null last name gives "Max", since Trim drops the
                    // trailing space; with a null user the stored full name stays as it was.
                    Storage.SetFullName((value.FirstName + " " + value.LastName).Trim(), true);
                }
                OnPropertyChanged(nameof(User));
                OnPropertyChanged(nameof(FullName));
            }
        }

        public string FullName => Storage.FullName;

        public string FullUserInfo
        {
            get
            {
                var username = UserInfo?.Username;
                if (string.IsNullOrEmpty(username)) return FullName;
                // FullName "Full Name" with username "user1" gives "Full Name (user1)"; without a
                // username only FullName is shown, and without a FullName only the username.
                return string.IsNullOrEmpty(FullName) ? username : FullName + " (" + username + ")";
            }
        }

        public void PrintUser()
        {
            EvviRel.AppBase.Log.Logger.info("User: " + FullUserInfo + ", status " + Status + ", trip status " + TripStatus);
        }

        /// <summary>
        /// The server asks for a new password: the password screen is shown before anything else.
        /// </summary>
        public void UpdateUserPasswordForced()
        {
            // The navigation runs later through PostponeExecuteInUI, not during this call.
            MApplication.Instance.PostponeExecuteInUI(() =>
            {
                var vm = MLApplication.MLInstance.MLViewModelFactory.CreateChangePasswortViewModel();
                XApplication.Instance.NavigateTo(MLApplication.MLInstance.XViewFatory.CreateChangePasswordView(vm));
            }, null);
        }

        public void SetResourceLastUsedBarcode(string barcode, bool store = false)
        {
            var resource = User?.Resource;
            // Without a user or resource nothing is set or sent.
            if (resource == null) return;
            resource.LastUsedBarcode = barcode;
            if (store)
            {
                // The barcode goes to the server only with store; the local value is set either
                // way.
                MLApplication.MLInstance.MainCommunicationManager.ExecRpcSynch("setResourceLastUsedBarcode", RpcTimeout, true, false, barcode);
            }
        }

        #endregion

        #region grants

        /// <summary>
        /// Grant name to "r" (read) or "w" (write).
        /// </summary>
        public Dictionary<string, string> Grants => _grants;

        /// <summary>
        /// Grants of a login, as "NAME_r" or "NAME_w".
        /// </summary>
        public void SetGrantedRoles(List<string> grants)
        {
            // A null list is stored as empty, so later reads find no grants.
            SmallStuffStorage.Instance.Store(SmallStuffStorage.GRANTS, SmallStuffStorage.DEFAULT_PARTITION, grants ?? new List<string>());
            // Passing null as the old list always raises the Grants change.
            ReloadGrants(null);
        }

        /// <summary>
        /// Reads the stored grants again; listeners hear of it when they differ from the old list.
        /// </summary>
        public void ReloadGrants(List<string> oldGrantList)
        {
            var list = SmallStuffStorage.Instance.Get<List<string>>(SmallStuffStorage.GRANTS) ?? new List<string>();
            var grants = new Dictionary<string, string>();
            foreach (var entry in list)
            {
                // The text after the last underscore is the access: "ORDER_w" gives ORDER with w
                // and "A_B_r" gives A_B with r; an entry with no underscore, or with one only at
                // the start, is kept whole with "r". A repeated name keeps its last value.
                int pos = entry.LastIndexOf('_');
                if (pos <= 0) grants[entry] = "r";
                else grants[entry.Substring(0, pos)] = entry.Substring(pos + 1);
            }
            _grants = grants;
            // The compare ignores order, so ["A_r","B_w"] against ["B_w","A_r"] raises nothing.
            if (oldGrantList == null || !oldGrantList.OrderBy(x => x).SequenceEqual(list.OrderBy(x => x)))
            {
                OnPropertyChanged(nameof(Grants));
            }
        }

        #endregion

        #region status

        public int Status => Storage.Status;

        public int SubStatus => Storage.SubStatus;

        public int TripStatus => Storage.TripStatus;

        public int? Credits => Storage.Credits;

        public string StatusString => ((ResourceStatusEnum)Status).GetReourceStatusString();

        public bool IsInWork()
        {
            return Status == (int)ResourceStatusEnum.Working;
        }

        public bool IsBusy()
        {
            return Status == (int)ResourceStatusEnum.Busy;
        }

        public void SetTripStatus(int tripStatus)
        {
            // PropertyChanged is raised only when Storage.SetTripStatus returns true.
            if (Storage.SetTripStatus(tripStatus, true))
            {
                OnPropertyChanged(nameof(TripStatus));
            }
        }

        public void SetCredits(int? credits)
        {
            Storage.SetCredits(credits, true);
            OnPropertyChanged(nameof(Credits));
        }

        public void ChangeResSubStatus(int subStatus)
        {
            Storage.SetSubStatus(subStatus, true);
            OnPropertyChanged(nameof(SubStatus));
        }

        public void Store()
        {
            Storage.Store();
        }

        /// <summary>
        /// Subscriptions go straight to the storage object, which is created on first use.
        /// </summary>
        public event EventHandler<EventArgs> StorageResourceStausEventNotification
        {
            add { Storage.StorageResourceStausEvent += value; }
            remove { Storage.StorageResourceStausEvent -= value; }
        }

        public event EventHandler<EventArgs> StorageResourceCalendarEventNotification
        {
            add { Calendars.StorageResourceCalendarEvent += value; }
            remove { Calendars.StorageResourceCalendarEvent -= value; }
        }

        /// <summary>
        /// Tells the server that the resource drives home; the status is set at once.
        /// </summary>
        public void StartTripToHome(IAsyncResultHandler<object> handler)
        {
            // The trip status changes locally before the call and stays set whatever the server
            // answers; the handler gets the result.
            SetTripStatus((int)ResourceTripStatusEnum.Back);
            MLApplication.MLInstance.MainCommunicationManager.ExecRpcAsynch<object>("startTripToHome", true, handler, RpcTimeout, false, DateTime.Now);
        }

        /// <summary>
        /// Ends the trip home; unless keepScreen is set, the screen stack goes back to the stack mark.
        /// </summary>
        public void EndTripToHome(IAsyncResultHandler<object> handler, string stackmark, bool keepScreen)
        {
            // The local status is cleared before the server call, as in StartTripToHome.
            SetTripStatus((int)ResourceTripStatusEnum.None);
            MLApplication.MLInstance.MainCommunicationManager.ExecRpcAsynch<object>("endTripToHome", true, handler, RpcTimeout, false, DateTime.Now);
            // An empty stack mark also keeps the current screen.
            if (!keepScreen && !string.IsNullOrEmpty(stackmark))
            {
                MApplication.Instance.PostponeExecuteInUI(() => XApplication.Instance.BackToPreviousMarker(stackmark, true, null), null);
            }
        }

        #endregion

        #region calendars

        public int? CurrentResourceCalendarId => Storage.CurrentCalendarId;

        public MResourceCalendar CurrentResourceCalendar
        {
            get
            {
                var id = CurrentResourceCalendarId;
                return id.HasValue ? Calendars.FindById(id.Value) : null;
            }
        }

        public MResourceCalendar PlannedResourceCalendar
        {
            get
            {
                var id = CurrentResourceCalendarId;
                // The first calendar that is not the current one; with no current id it is the
                // first calendar of all, and null when none is stored.
                return Calendars.ResourceCalendars.FirstOrDefault(rc => !id.HasValue || rc.Id != id.Value);
            }
        }

        public void UpdateCurrentResourceCalendar(MResourceCalendar current, int status)
        {
            if (current != null)
            {
                // Adds the calendar, or replaces the one with the same id.
                if (Calendars.FindById(current.Id) != null) Calendars.Update(current);
                else Calendars.Add(current);
            }
            // A null current clears the id; the setters get false, and the single Store after them
            // writes all values together.
            Storage.SetCurrentCalendarId(current?.Id, false);
            Storage.SetStatus(status, false);
            Storage.Store();
            OnPropertyChanged(nameof(CurrentResourceCalendar));
            OnPropertyChanged(nameof(Status));
        }

        public void RemoveCurrentResourceCalendar()
        {
            var id = CurrentResourceCalendarId;
            // Nothing happens when there is no current calendar.
            if (!id.HasValue) return;
            Calendars.Remove(id.Value);
            Storage.SetCurrentCalendarId(null, true);
            OnPropertyChanged(nameof(CurrentResourceCalendar));
        }

        /// <summary>
        /// After a time clock action: where the server's new status hash differs from the one held,
        /// the resource status is synchronised (the new current and planned calendar with their stamps).
        /// </summary>
        public void SynchronizeChangedStatus(long newHash)
        {
            // Compared with the hash stored by the last Accept; equal hashes skip the sync.
            if (newHash != Storage.Hash)
                MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow(new[] { SYNC_KEY });
        }

        #endregion

        #region ISynchronizationHandler

        public string GetDisplayLabel()
        {
            return MApplication.Translate("Synchronization.Info.ResourceStatus", "Resource status");
        }

        public string GetKey()
        {
            return SYNC_KEY;
        }

        public MSyncRequest CreateSyncRequest()
        {
            // Sends the held hash so the server can leave out an unchanged status.
            return new MResourceStatusSyncRequest { Key = GetKey(), Hash = Storage.Hash };
        }

        /// <summary>
        /// The server sends the resource status only when its hash differs from ours.
        /// </summary>
        public MSyncRequest Accept(MSyncResult value)
        {
            // Other result types and an unchanged hash are ignored; no further request ever
            // follows, since the method always returns null.
            if (!(value is MResourceStatusSyncResult result) || result.Hash == Storage.Hash)
                return null;

            // Calendars come first, then the values and the hash last, and one Store writes them;
            // the next identical hash is then skipped.
            Calendars.Update(result.CurrResCal, result.PlanResCal);
            Storage.SetStatus(result.Status, false);
            Storage.SetSubStatus(result.Substatus, false);
            Storage.SetTripStatus(result.TripStatus, false);
            Storage.SetCredits(result.Credits, false);
            Storage.SetCurrentCalendarId(result.CurrResCal?.Id, false);
            Storage.SetHash(result.Hash, false);
            Storage.Store();

            // Raised only after the values are stored, so listeners read the new state.
            OnPropertyChanged(nameof(Status));
            OnPropertyChanged(nameof(TripStatus));
            OnPropertyChanged(nameof(Credits));
            OnPropertyChanged(nameof(CurrentResourceCalendar));
            return null;
        }

        public int Frequency()
        {
            return 1;
        }

        #endregion
    }
}
