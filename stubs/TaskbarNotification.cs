// Stand-in for the part of Hardcodet.NotifyIcon.Wpf that H.NotifyIcon.Wpf lacks: the BalloonIcon
// enumeration and TaskbarIcon.ShowBalloonTip, handed on to H.NotifyIcon's ShowNotification.
// The tray icon itself (tb:TaskbarIcon in XAML) is H.NotifyIcon's.
using H.NotifyIcon;
using H.NotifyIcon.Core;

namespace Hardcodet.Wpf.TaskbarNotification
{
    public enum BalloonIcon
    {
        None = NotificationIcon.None,
        Info = NotificationIcon.Info,
        Warning = NotificationIcon.Warning,
        Error = NotificationIcon.Error
    }
}

// In the global namespace, so that callers find the method without a using directive.
public static class TaskbarIconBalloonTip
{
    public static void ShowBalloonTip(this TaskbarIcon taskbarIcon, string title, string message, Hardcodet.Wpf.TaskbarNotification.BalloonIcon symbol)
    {
        taskbarIcon.ShowNotification(title, message, (NotificationIcon)symbol);
    }
}
