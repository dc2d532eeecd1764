/*
 * Holds two image file names used as icon name constants.
 */
using System;

namespace MOT
{
    public class MLIconNameConstants
    {
		public const String CONFIRM_SETTING = "confirm.png";
		public const String ABORT_SETTING = "abort.png";
	}
}
