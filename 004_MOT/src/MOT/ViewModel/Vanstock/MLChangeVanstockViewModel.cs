/*
 * Lists other vanstocks from the local tbvscache table, pages them 50 rows at a time, and
 * reassigns the current vanstock once the user confirms a choice. RefreshAvailableVanstocks builds
 * one WHERE clause from Filter and the current vanstock id. It counts matching rows only when
 * called without a page, loads the page on a pool thread and posts the rows into
 * AvailableVanstocks on the UI thread. SetSelectedVanstockId stores the chosen id and asks for
 * confirmation. okHnd then runs ExecChange in the background and OnChangeVanstockPost, which
 * updates Vanstock, reloads the list and raises OnVanstochChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Managers;
using MOT.Sql.QrSwitchVanstockOwned.sql;
using MOT.Storage;
using MOT.Storage.OM;

namespace MOT.ViewModel.Vanstock
{
    public class MLChangeVanstockViewModel : XViewModel
    {
        public const string STACKMARK = "MLChangeVanstockViewModel";

        public bool AbortVisible { get; set; }

        public Storage.OM.Vanstock Vanstock { get; private set; }

        public ObservableRangeCollection<VanInfo> AvailableVanstocks { get; private set; }

        private MEventHandler okHnd;

        private string _filter;
        public string Filter
        {
            get
            {
                return _filter;
            }
            set
            {
                // A new filter goes back to the first page and passes null so the row count is
                // computed again for the new filter.
                SetProperty(ref _filter, value);
                CurrentPage = 0;
                RefreshAvailableVanstocks(null);
            }
        }

        /// <summary>
        /// Raised after a successful change and by the Abort menu item; OnAbortPre invokes it
        /// without a null check, so it must be assigned before Abort can be chosen.
        /// </summary>
        public Action OnVanstochChanged { get; set; }

        public RelayCommand PrevPageClick { get; private set; }
        public RelayCommand NextPageClick { get; private set; }

        #region paging
        public const int PAGE_SIZE = 50;

        private int _RowCount;
        public int RowCount
        {
            get
            {
                return _RowCount;
            }
            set
            {
                SetProperty(ref _RowCount, value);
            }
        }

        private int _CurrentPage;
        public int CurrentPage
        {
            get
            {
                return _CurrentPage;
            }
            set
            {
                // PrevVisible, NextVisible and PagingLabel are derived from CurrentPage, so they
                // are raised together with it.
                SetProperty(ref _CurrentPage, value);
                OnPropertyChanged("NextVisible");
                OnPropertyChanged("PrevVisible");
                OnPropertyChanged("PagingLabel");
            }
        }

        public string PagingLabel
        {
            get
            {
                // With the default texts, 120 rows on the first page give "Pag. 1 of 3".
                return MApplication.Translate("ChangeVanstockView_PaginatorPag.", " Pag. ") + (CurrentPage + 1) + MApplication.Translate("ChangeVanstockView_PaginatorOf", " of ") + GetPagNumber();
            }
        }

        public bool PrevVisible
        {
            get
            {
                return CurrentPage > 0;
            }
        }

        public bool NextVisible
        {
            get
            {
                // With 120 rows the pages are 0 to 2, so Next is shown on pages 0 and 1 only.
                return CurrentPage < GetPagNumber() - 1;
            }
        }

        /// <summary>
        /// Fewer than 50 rows, zero included, count as one page; otherwise the count is rounded up,
        /// e.g. 50 rows give 1 page and 101 rows give 3.
        /// </summary>
        public int GetPagNumber()
        {
            if (RowCount < PAGE_SIZE)
            {
                return 1;
            }
            return (int)Math.Ceiling((RowCount / 50.0f));
        }
        #endregion

        /// <summary>
        /// Row type shared by both list sources: the SQL query fills Id, LicensePlateNr and
        /// AttachedResourceName, the switch subclass fills Id, LicensePlateNr, ExternalId and
        /// LogisticsProvider.
        /// </summary>
        public class VanInfo
        {
            public int Id { get; set; }
            public string ExternalId { get; set; }
            public string LicensePlateNr { get; set; }
            public string AttachedResourceName { get; set; }
            public string LogisticsProvider { get; set; }
        }

        public MLChangeVanstockViewModel()
        {
            // While an inventory count is running the screen cannot be built at all; the caller
            // receives the StorageException.
            if (VanstockManager.Instance.VanInventoryCountStarted())
            {
                throw new StorageException(MApplication.Translate("ChangeVanstockView_NotAllowedBeacauseInventoryCountActive", "Change vanstock not allowed because an inventory counting already started!"));
            }

            // One handler pair is reused for every confirmation: ChangeVanstockBack runs in the
            // background, OnChangeVanstockPost afterwards.
            okHnd = new MEventHandler(ChangeVanstockBack, OnChangeVanstockPost);

            Vanstock = VanstockManager.Instance.Vanstock;
            AvailableVanstocks = new ObservableRangeCollection<VanInfo>();

            RefreshAvailableVanstocks(null);

            PrevPageClick = new RelayCommand(OnPrevPageClick);
            NextPageClick = new RelayCommand(OnNextPageClick);

            // Abort starts hidden; AssignMenuCommands reads AbortVisible, so it must be set before
            // the menu is assigned.
            miAbort.Set(OnAbortPre, null, null);
            AbortVisible = false;

            miLogout.Set(Logout, null, null);
        }

        private EventResult OnAbortPre(MEvent ev)
        {
            OnVanstochChanged();
            return null;
        }

        public MMenuCommand miAbort = new MMenuCommand(MApplication.GuiTranslate("ChangeVanstoc.Abort", "Abort"));
        public MMenuCommand miLogout = new MMenuCommand(MApplication.GuiTranslate("ChangeVanstoc.Logout", "Logout"));
        public override void AssignMenuCommands(XScreen screen)
        {
            if (AbortVisible)
            {
                screen.AddMenuElement(miAbort);
            }
            else
            {
                screen.AddMenuElement(miLogout);
            }
        }

        public void OnNextPageClick(Object userData)
        {
            if (CurrentPage > GetPagNumber())
            {
                return;
            }

            // The page is raised first because the query reads its offset from CurrentPage;
            // passing a page skips the recount.
            ++CurrentPage;
            RefreshAvailableVanstocks(CurrentPage);
        }

        public void OnPrevPageClick(Object userData)
        {
            if (CurrentPage <= 0)
            {
                return;
            }
            --CurrentPage;
            RefreshAvailableVanstocks(CurrentPage);
        }

        protected virtual void RefreshAvailableVanstocks(int? page)
        {
            // The count and page queries run on a pool thread; AvailableVanstocks is only changed
            // through PostponeExecuteInUI.
            System.Threading.Tasks.Task.Run(() =>
            {
                var whereQuery = new System.Text.StringBuilder();
                // Single quotes are doubled so the filter fits inside the SQL string literals
                // below.
                var escapedFilter = (Filter ?? string.Empty).Replace("'", "''");

                whereQuery.Append("FROM ").Append("tbvscache");
                whereQuery.AppendFormat(" WHERE ");
                // When a vanstock is assigned it is left out of the list.
                if (Vanstock != null)
                {
                    whereQuery.AppendFormat(" Id<>{0}", Vanstock.Id);
                    whereQuery.Append(" AND ");
                }
                whereQuery.Append("(");
                // Matches the filter as a case-insensitive substring of name1, pvbnumber or
                // licenseplatenr; an empty filter gives '%%', which matches every non-null value.
                whereQuery.AppendFormat(" (upper(name1) like upper('%{0}%')", escapedFilter);
                whereQuery.AppendFormat(" OR upper(pvbnumber) like upper('%{0}%')", escapedFilter);
                whereQuery.AppendFormat(" OR upper(licenseplatenr) like upper('%{0}%'))", escapedFilter);
                whereQuery.Append(")");
                whereQuery.Append(" AND licenseplatenr IS NOT NULL");
                whereQuery.Append(" ORDER BY name1");

                var dbMgr = MLApplication.MLInstance.DB.DatabasePool.GetOne();
                // Only a null page recounts, so paging keeps the count from the last filter.
                if (!page.HasValue)
                {
                    using (var cursor = dbMgr.ExecuteQuery("SELECT count(*) " + whereQuery))
                    {
                        cursor.Next();
                        RowCount = cursor.GetInt(0);
                    }
                }

                var list = new List<VanInfo>();

                // The offset comes from CurrentPage, not from the page argument; page 2 gives
                // OFFSET 100.
                using (var cursor = dbMgr.ExecuteQuery("SELECT Id,LicensePlateNr,AttachedResourceName " + whereQuery + " LIMIT " + PAGE_SIZE + " OFFSET " + (CurrentPage * PAGE_SIZE)))
                {
                    while (cursor.Next())
                    {
                        list.Add(new VanInfo
                        {
                            Id = cursor.GetInt("id"),
                            LicensePlateNr = cursor.GetString("LicensePlateNr"),
                            AttachedResourceName = cursor.GetString("AttachedResourceName")
                        });
                    }
                }

                return list;
            }).ContinueWith((Task<List<VanInfo>> task) =>
            {
                // If the query failed, task.Result throws an AggregateException here and the list
                // is not updated.
                List<VanInfo> tmp = task.Result;
                MLApplication.MLInstance.PostponeExecuteInUI(() =>
                {
                    AvailableVanstocks.Set(tmp ?? Enumerable.Empty<VanInfo>());

                    // Raised again because RowCount may have changed after CurrentPage was last
                    // set.
                    OnPropertyChanged("CurrentPage");
                    OnPropertyChanged("PagingLabel");
                    OnPropertyChanged("NextVisible");
                    OnPropertyChanged("PrevVisible");
                });
            });
        }

        /// <summary>
        /// Removes the assigned vanstock from an in-memory list, the same exclusion the SQL applies
        /// with Id&lt;&gt;.
        /// </summary>
        private IEnumerable<VanstockCache> GetFilteredVanstocks(IEnumerable<VanstockCache> allVanStocks)
        {
            if (Vanstock == null)
            {
                return allVanStocks;
            }

            return allVanStocks.Where(vs => vs.Id != Vanstock.Id);

        }

        /// <summary>
        /// -1 until a vanstock has been picked.
        /// </summary>
        private int _selectedVanId = -1;

        public virtual void SetSelectedVanstockId(int id)
        {
            _selectedVanId = id;

            var confirmMessage = MApplication.Translate("ChangeVanstockView_ConfirmMessage", "Is the selected vanstock the new assigned?");
            var selectedVan = AvailableVanstocks.FirstOrDefault(x => x.Id == id);
            // When the picked van is attached to someone, the confirmation also names that
            // resource.
            if (selectedVan != null && !string.IsNullOrEmpty(selectedVan.AttachedResourceName))
            {
                confirmMessage += string.Format("\n\n{0}{1}", MApplication.Translate("ChangeVanstockView_AssignedTo", "Vanstock currently assigned to "), selectedVan.AttachedResourceName);
            }
            MLApplication.MLInstance.ShowConfirmMessage(MApplication.Translate("ChangeVanstockView_ConfirmTitle", "Confirm"), confirmMessage, okHnd);
        }

        private EventResult ChangeVanstockBack(MEvent ev, EventResult param)
        {
            // The vanstock returned by ExecChange reaches OnChangeVanstockPost as ResultValue.
            return EventResult.OK(ChangeVanstockManager.ExecChange(Vanstock, _selectedVanId));
        }

        protected virtual void OnChangeVanstockPost(MEvent ev, EventResult param)
        {
            // If a vanstock was already held, Assign writes the new values into that same
            // instance, so the object the Vanstock property returns stays the same.
            var newVanstock = param.ResultValue as Storage.OM.Vanstock;
            if (Vanstock == null)
            {
                Vanstock = newVanstock;
            }
            else
            {
                Vanstock.Assign(newVanstock);
            }

            // Reloads with a recount because the excluded id has changed.
            RefreshAvailableVanstocks(null);

            if (OnVanstochChanged != null)
            {
                OnVanstochChanged();
            }
        }

        /// <summary>
        /// The menu event is always canceled; logout only happens in OnLogoutConfirmed after the
        /// user agrees.
        /// </summary>
        private EventResult Logout(MEvent ev)
        {
            var eventConfirmed = new MEventHandler(OnLogoutConfirmed, null, null);
            var eventCanceled = new MEventHandler(OnLogoutCanceled, null, null);

            string title = MApplication.Translate("ConfirmLogout", "Confirm");
            string message = MApplication.Translate("LogoutMessageFromVanStockScreen", "Do you really want to logout?");
            MApplication.Instance.ShowConfirmMessage(title, message, eventConfirmed, eventCanceled);

            return EventResult.Canceled();
        }

        private EventResult OnLogoutConfirmed(MEvent ev)
        {
            MLApplication.MLInstance.Logout();

            return EventResult.Canceled();
        }

        private EventResult OnLogoutCanceled(MEvent ev)
        {
            return EventResult.Canceled();
        }
    }
}
