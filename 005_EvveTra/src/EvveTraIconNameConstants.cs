/*
 * Icon file names for EvveTra menu commands, held as public static fields that any code may
 * reassign. Confirm, ConfirmReport and Skip all name the same file. EvveTraAddAttachmentViewModel
 * gives its Ok and Cancel commands the Confirm and Cancel icons.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;
using MOT.Storage.OM;
using MOT.Communication.Datatypes;
using MOT.ViewModel.Attachment;
using XApplication = EvviRel.AppBase.X.XApplication;
using MOT.Storage;
using MOT.ViewModel.Task;

namespace EvveTra
{
    public class EvveTraIconNameConstants
    {
        public static string CompleteTask = "complete.png";
        public static string CloseTask = "close.png";
        public static string StarttripTask = "goingto.png";
        public static string StatrworkTask = "startwork.png";
        public static string ConfirmReport = "confirm.png";
        public static string AddSpare = "addspare.png";
        public static string OpenMedia = "media.png";
        public static string SaveChanges = "save.png";
        public static string Confirm = "confirm.png";
        public static string Cancel = "abort.png";
        public static string ConfirmAndPrintReport = "confirm_print.png";
        public static string ConfirmAndEmailReport = "confirm_email.png";
        public static string ConfirmSkipReport = "confirm_skip.png";
        public static string GpsNav = "gpsnav.png";
        public static string Skip = "confirm.png";
    }
}
