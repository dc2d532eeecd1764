using MOT.Storage;

namespace MOT.ViewModel.AbsenceRequest
{
    /// <summary>
    /// The user's absence preferences, kept in the user settings table.
    /// </summary>
    public class AbsencePreferencesVm
    {
        /// <summary>
        /// Whether the absence list shows the extended information; false while nothing is stored.
        /// </summary>
        public static bool GetExtendedInfoPref()
        {
            object res = UserSettingsStorage.Instance.GetSettingsByKey(UserSettingsStorage.AbsExtendedInfoPrefKey);
            return res is bool allowed && allowed;
        }
    }
}
