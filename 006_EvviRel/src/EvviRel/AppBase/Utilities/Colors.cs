/*
 * Named 32-bit colours packed as 0xAARRGGBB with alpha in the top byte, plus helpers to replace
 * that alpha and to split a value into its four channels. The first block holds general palette
 * entries, some of them aliases of others. The Mlog block maps task and resource states to
 * background colours, and the Rero block gives title bar and background shades.
 */
namespace EvviRel.AppBase.Utilities
{
    public static class Colors
    {
        /// <summary>
        /// Alpha 0x00 makes this fully transparent; LightRed and the *_80 entries use alpha 0x80,
        /// about half opacity, on an otherwise opaque colour.
        /// </summary>
        public const uint Transparent		= 0x00000000;
        public const uint Black				= 0xFF000000;
        public const uint White				= 0xFFFFFFFF;
        public const uint Red				= 0xFFFF0000;
        public const uint LightRed			= 0x80FF0000;
        public const uint Green				= 0xFF00FF00;
        public const uint Blue				= 0xFF0000FF;
        public const uint Yellow			= 0xFFFFFF00;
        public const uint DarkGrey			= 0xFF555555;
        public const uint MediumGrey		= 0xFFAAAAAA;
        /// <summary>
        /// Holds the same value as UltraLightBlue, just as LightCornflowerBluishGray equals
        /// BlueLightMedium, so changing one of a pair does not change the other.
        /// </summary>
        public const uint VeryPaleBlue		= 0xFFD6D6FF;
        public const uint LightGoldishGray	= 0xFFEFEDDE;
        public const uint LightGreen_80     = 0x807AE27C;
        public const uint VeryLightOrange_80= 0x80FFCE9D;
        public const uint ModerateCobaltBlue_80 = 0x80316AC5;
        public const uint ModerateCobaltBlue = 0xFF316AC5;
        public const uint LightAmberishGray	= 0xFFE4E3DF;
        public const uint AmberishGray		= 0xFFC5C2B8;
        public const uint LightGray			= 0xFFE0E0E0;
        public const uint StrongGreen		= 0xFF00B700;
        public const uint LightBrilliantAzure= 0xFF6AB5FF;
        public const uint DarkGoldishGray	= 0xFF7A7867;
        public const uint LightCornflowerBluishGray = 0xFFB8D6E4;
        public const uint LightTurquoisishGray= 0xFFDFE3E2;
        public const uint VeryPaleChartreuseGreen = 0xFFEAFFD5;
        public const uint VividChartreuseGreen= 0xFF75EA00;
        public const uint VeryLightYellow	= 0xFFFFFF9F;
        public const uint VividCyan			= 0xFF00EAEA;
        public const uint GoldishGray		= 0xFFCFCDBE;
        public const uint ModerateAzure		= 0xFF285280;
        public const uint GrayishCornflowerBlue = 0xFF72AACF;
        public const uint LightGrayishGreen	= 0xFFA7DDA7;
        public const uint VeryPaleGreen		= 0xFFC6FFC6;
        public const uint VeryPalePink		= 0xFFFFC7C6;
        public const uint GrayishRed		= 0xFF906060;
        public const uint StrongBlue		= 0xFF0000BB;
        public const uint BlueLightMedium	= 0xFFB8D6E4;
        public const uint LightBlue			= 0xFFC6C6FF;
        public const uint UltraLightBlue	= 0xFFD6D6FF;
        public const uint ModerateBlue		= 0xFF2020AA;
        public const uint LuminousVividOrange= 0xFFff8000;
        public const uint LightYellowishGray= 0xFFFDFCCD;
        public const uint DefaultBackground = 0xFFffffff;
        /// <summary>
        /// This constant and DarkGray and GRAY_LIGHT reuse other constants, so they follow any
        /// change to the colour they name.
        /// </summary>
        public const uint UltraLightGray    = LightGoldishGray;
        public const uint DarkGray          = DarkGoldishGray;
        public const uint MediumGray        = 0xFFA0A0A0;
        public const uint GRAY_LIGHT        = AmberishGray;

        //MLog
        public const uint MlogBackgroundTaskNone = LightTurquoisishGray;
        /// <summary>
        /// None, New and ReadyToClean share LightTurquoisishGray, so these states look alike on
        /// screen.
        /// </summary>
        public const uint MlogBackgroundTaskNew = LightTurquoisishGray;
        /// <summary>
        /// 0xFFFFB56A is also used by CustomerPending, Rejected, OnHold and Pull, so these five
        /// states share one colour; each has its own line, so one can be given a new colour without
        /// changing the others.
        /// </summary>
        public const uint MlogBackgroundTaskWaiting = 0xFFFFB56A;
        public const uint MlogBackgroundTaskCustomerPending = 0xFFFFB56A;
        public const uint MlogBackgroundTaskReadyToClean = LightTurquoisishGray;
        public const uint MlogBackgroundTaskClean = 0xFFFFFFC4;
        public const uint MlogBackgroundTaskForwarded= 0xFFB7DBFF;
        public const uint MlogBackgroundTaskReady = VeryLightYellow;
        /// <summary>
        /// Defined through Forwarded, so the two stay the same colour when Forwarded changes.
        /// </summary>
        public const uint MlogBackgroundTaskAssigned = MlogBackgroundTaskForwarded;
        public const uint MlogBackgroundTaskPreassigned = 0xFFEEB088;
        public const uint MlogBackgroundTaskSuspended = 0xFFFF7171;
        public const uint MlogBackgroundTaskAcknowledged = 0xFFDEE2E4;

        public const uint MlogBackgroundTaskRejected = 0xFFFFB56A;
        public const uint MlogBackgroundTaskAccepted = 0xFFD5FFEA;
        public const uint MlogBackgroundTaskTripStarted = 0xFF00EA75;
        /// <summary>
        /// InWork and Restored both use StrongGreen, and Ready and Completed both use
        /// VeryLightYellow.
        /// </summary>
        public const uint MlogBackgroundTaskInWork = StrongGreen;
        public const uint MlogBackgroundTaskOnHold= 0xFFFFB56A;
        public const uint MlogBackgroundTaskRouting = 0xFFFFA346;
        public const uint MlogBackgroundTaskRestored = StrongGreen;
        public const uint MlogBackgroundTaskCompleted = VeryLightYellow;
        public const uint MlogBackgroundTaskClosed = 0xFFEAEA00;
        public const uint MlogBackgroundTaskPull = 0xFFFFB56A;
        public const uint MlogBackgroundTaskAborted = 0xFFD7D700;
        /// <summary>
        /// Canceled is defined through Aborted, so both change together.
        /// </summary>
        public const uint MlogBackgroundTaskCanceled = MlogBackgroundTaskAborted;
        public const uint MlogBackgroundTaskParked = 0xFFCC00FF;

        /// <summary>
        /// Resource states have their own opaque colours, separate from the task palette.
        /// </summary>
        public const uint MlogBackgroundResourceWork = 0xFF26485C;
        public const uint MlogBackgroundResourceIdle = 0xFFF0C432;
        public const uint MlogBackgroundResourcePending = 0xFFDE3C3C;

        public const uint ButtonDisabledBGColor = GoldishGray;
        public const uint ReroBackgroundLight = ModerateCobaltBlue;
        public const uint ReroBackgroundDark =  ModerateAzure;
        public const uint ReroTitlebarBackgroundLighted = 0xFFACA899;
        public const uint ReroTitlebarBackground = 0xFF808080;
        public const uint ReroTitlebarForeground  = 0xFF72AACF;

        /// <summary>
        /// Keeps the low 24 colour bits and puts alpha in the top byte; any alpha bits above the
        /// eighth are shifted out. ApplyAlpha(Red, 0x80) yields 0x80FF0000, the value of LightRed.
        /// </summary>
        public static uint ApplyAlpha(uint color, uint alpha) => (alpha << 24) | (0xFFFFFF & color);
        /// <summary>
        /// Returns the channels in A, R, G, B order, so LightRed gives {0x80, 0xFF, 0x00, 0x00}.
        /// </summary>
        public static byte[] UIntToArgb(uint color)
        {
            byte[] ret = new byte[4];

            byte a = (byte)((color >> 24) & 0xFF);
            byte r = (byte)((color >> 16) & 0xFF);
            byte g = (byte)((color >> 8) & 0xFF);
            byte b = (byte)((color >> 0) & 0xFF);

            ret[0] = a;
            ret[1] = r;
            ret[2] = g;
            ret[3] = b;

            return ret;
        }
    }
}
