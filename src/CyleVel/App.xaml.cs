/*
 * Keeps the application to a single instance by process name. A second launch brings the earlier
 * instance's window forward, tells the user, and shuts itself down before normal startup runs.
 */
using System;
using System.Linq;
using System.Windows;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace CyleVel
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
		const int WS_SHOWNORMAL = 1;
		[DllImport("User32.dll")]
		static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);
		[DllImport("User32.dll")]
		static extern bool SetForegroundWindow(IntPtr hWnd);

		protected override void OnStartup(StartupEventArgs e)
		{
			Process currentProcess = Process.GetCurrentProcess();
			// This is a deferred query, enumerated by both Count and the foreach. The count
			// includes the current process, so a count above one means another instance exists.
			var runningProcess =  from process in Process.GetProcesses()
                     where
                         (process.ProcessName == currentProcess.ProcessName)
                     select process;
			if (runningProcess.Count() > 1)
			{
				foreach (var process in runningProcess)
				{
					if (process.Id != currentProcess.Id)
					{
						// Command value 1 restores a minimized window before it is activated; a
						// message box is shown once for each other instance found.
						ShowWindowAsync(process.MainWindowHandle, WS_SHOWNORMAL);
						SetForegroundWindow(process.MainWindowHandle);
						MessageBox.Show("Приложение уже было запущено и доступно с помощью иконки в трее.", "Внимание!",
							MessageBoxButton.OK, MessageBoxImage.Asterisk);
					}
				}
				// Returning without calling base.OnStartup means the Startup event is not raised
				// for this instance.
				Application.Current.Shutdown();
				return;
			}
			base.OnStartup(e);
		}
	}
}
