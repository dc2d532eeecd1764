/*
 * Lets the user choose the calendar's default view, stored as the CALENDAR_PREFERENCE user
 * setting. The constructor starts from the validated stored value. Save first asks for
 * confirmation, then stores the choice in the background and returns to the previous screen.
 */
using System;
using MOT.Storage;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;

namespace MOT.ViewModel.ResourceCalendar
{
    public class CalendarPreferencesVm : XViewModel
    {
        private const string _viewHtmlName = "resource/CalendarPreferences.html";
        public static readonly string STACKMARK = "CalendarPreferences";
        private const string DefaultCalendarViewType = "week";
        public string ViewHtmlName => _viewHtmlName;
        public string Stackmark => STACKMARK;
        #region Menu Commands

        public MMenuCommand MiSaveCommand = new MMenuCommand(MApplication.GuiTranslate("CalendarPreferencesVm_Save", "Save"), null);

        private string _checkedPref;

        public string CheckedPref
        {
            get { return _checkedPref; }
            set { SetProperty(ref _checkedPref, value, "CheckedPref"); }
        }

        #endregion
        #region Constructor
        public CalendarPreferencesVm()
        {
            MiSaveCommand.OnEvent.OnEventPre = OnCommandSavePre;
            CheckedPref = GetDefaultcalendarPref();
            OnPropertyChanged("CheckedPref");
        }
        #endregion
        /// <summary>
        /// Returns the stored preference only when it is day, week, month or agenda; otherwise it
        /// returns week, so a stored "year", a non-string value or no setting all give "week".
        /// </summary>
        public static string GetDefaultcalendarPref()
        {
            string defaultPref = DefaultCalendarViewType;
            object res = UserSettingsStorage.Instance.GetSettingsByKey("CALENDAR_PREFERENCE");
            if (res != null)
            {
                string preforance = res as String;
                if ("day".Equals(preforance) || DefaultCalendarViewType.Equals(preforance) || "month".Equals(preforance) || "agenda".Equals(preforance))
                {
                    defaultPref = preforance;
                }
            }
            return defaultPref;
        }

        private EventResult OnCommandSavePre(MEvent ev)
        {
            MApplication.Instance.ShowConfirmMessage(MApplication.Translate("Confirm", "Confirm"),
                MApplication.Translate("CalendarPreferencesVm_Confirm_Save", "Do you want to save the preferences?"), new MEventHandler(ConfirmSaveBackground, ConfirmSavePost), null);
            // Canceled keeps the command from going on itself; the save runs only through the
            // confirmation handler.
            return EventResult.Canceled();
        }

        private EventResult ConfirmSaveBackground(MEvent ev, EventResult param)
        {
            // Compares with the validated stored value and writes only on change, so confirming
            // the current preference stores nothing.
            if (GetDefaultcalendarPref() != CheckedPref)
            {
                UserSettingsStorage.Instance.Store("CALENDAR_PREFERENCE", CheckedPref);
            }
            return EventResult.OK(null);
        }

        private void ConfirmSavePost(MEvent ev, EventResult param)
        {
            XApplication.Instance.BackToPreviousScreen();
        }

        #region XViewModel implementation
        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(MiSaveCommand);
        }
        #endregion
    }
}
