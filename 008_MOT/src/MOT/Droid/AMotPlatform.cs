/*
 * Lets the user's forced layout preference override phone detection: Auto defers to the base
 * platform check, while Phone and Tablet fix the answer.
 */
using System;

namespace MOT.Droid
{
    public class AMotPlatform : EvviRel.PlatformAndroid.APlatform
    {
        public override bool IsPhone()
        {
            switch( MOT.MLApplication.MLInstance.Preferences.SelectedForceLayout )
            {
                case MOT.LayoutOptionType.Auto:
                    return base.IsPhone();
                case MOT.LayoutOptionType.Phone:
                    return true;
                case MOT.LayoutOptionType.Tablet:
                    return false;
                default:
                    // Values outside the three known options throw rather than guess a layout.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
