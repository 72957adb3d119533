/*
 * Process-wide static slots: WMI connection options, the window that owns dialogs, and the frame
 * name that pages pass when navigating.
 */
namespace App {
    internal sealed class ManagementSettings {
        internal static System.Management.ConnectionOptions Options = null;
    }
    internal sealed class OwnerWindowHolder {
        internal static System.Windows.Window OwnerWindow = null;
    }
    internal sealed class FrameTarget {
        internal static string TargetFrame = "";
    }
}
