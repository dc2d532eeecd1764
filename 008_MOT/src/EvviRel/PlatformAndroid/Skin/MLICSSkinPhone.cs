/*
 * Sets the phone header title the same way: the app version and the selected server's name joined
 * by "@", next to the user's full info.
 */
using System.Linq;

namespace EvviRel.PlatformAndroid.Skin
{
    public class MLICSSkinPhone : ICSSkinPhone
    {
        public MLICSSkinPhone(MainActivity a) : base(a) { }

        public override void SetHeaderTitle()
        {
            var version = AppBase.MApplication.Instance.Platform.ApplicationVersion;

            var selectedAddressName = MOT.MLApplication.MLInstance.Preferences.ServerAddresses?.FirstOrDefault(sa => sa.Address == MOT.MLApplication.MLInstance.Preferences?.SelectedServerAddress)?.Name ?? MOT.MLApplication.MLInstance.Preferences?.SelectedServerAddress;

            // Null or empty parts are skipped, so version "1.2" with no server gives just "1.2"
            // with no separator.
            var headerText = string.Join("@", new[] { version, selectedAddressName }.Where(s => !string.IsNullOrEmpty(s)));
            SetUserLabelInTitle(MOT.MLApplication.MLInstance.ResourceModel?.FullUserInfo, headerText);
        }
    }
}
