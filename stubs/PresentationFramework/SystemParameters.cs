// Run-time stand-in for PresentationFramework (see the project file): WPF does not run on Mono.
// Only the screen metrics that MainForm reads, taken from the Windows Forms screen.
using System.Windows.Forms;

namespace System.Windows
{
    public static class SystemParameters
    {
        /// <summary>Width of a maximized window on the primary screen: its working area.</summary>
        public static double MaximizedPrimaryScreenWidth => Screen.PrimaryScreen.WorkingArea.Width;

        /// <summary>Height of a maximized window on the primary screen: its working area.</summary>
        public static double MaximizedPrimaryScreenHeight => Screen.PrimaryScreen.WorkingArea.Height;

        public static double PrimaryScreenHeight => Screen.PrimaryScreen.Bounds.Height;
    }
}
