// Stand-in for WindowsFormsIntegration (see the project file): WPF does not run on Mono, so the
// host of WPF content is a plain, empty Windows Forms control.
namespace System.Windows.Forms.Integration
{
    public class ElementHost : Control
    {
    }
}
