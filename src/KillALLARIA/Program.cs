/*
 * Finds a window by its title, kills every other process with a given name, then asks the shell to
 * delete tray icon 1 owned by that window, so the icon does not linger after its process dies.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Threading;

namespace KillALLARIA {
	static class Program {
		#region Windows API stuff
		internal enum NotifyCommand {
			Add,
			Modify,
			Delete
		}
		internal enum NotifyFlags {
			Message = 1,
			Icon = 2,
			Tip = 4,
			State = 8,
			Info = 16
		}
		internal enum NotifyState {
			Hidden = 1
		}
		[StructLayout(LayoutKind.Sequential)]
		internal class NOTIFYICONDATA {
			internal int cbSize;
			internal IntPtr hWnd;
			internal int uID;
			internal NotifyFlags uFlags;
			internal int uCallbackMessage;
			internal IntPtr hIcon;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=0x80)]
			internal string szTip;
			internal NotifyState dwState;
			internal NotifyState dwStateMask;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=0x100)]
			internal string szInfo;
			internal int uTimeoutOrVersion;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=0x40)]
			internal string szInfoTitle;
			internal int dwInfoFlags;
			[SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode=true)]
			internal NOTIFYICONDATA() {
				// Shell_NotifyIcon reads cbSize to tell which layout of the structure it receives,
				// so it must hold the marshaled size, including the inline string buffers.
				this.cbSize = Marshal.SizeOf(typeof(NOTIFYICONDATA));
			}
		}
		[DllImport("user32.dll")]
		internal static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
		[DllImport("shell32.Dll", EntryPoint = "Shell_NotifyIcon")]
		internal static extern int Shell_NotifyIcon(NotifyCommand cmd, NOTIFYICONDATA data);
		#endregion Windows API stuff

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() {
			// Any exception, such as being denied permission to kill a process, is swallowed and
			// the program just exits.
			try {
				// Find ALLARIA's Hidden Window
				const string window_name = "Dordevan's Background Switcher Hidden Window";
				// The handle is taken before the kill, since the window is destroyed with its
				// process and FindWindow would then return zero.
				IntPtr hwnd = FindWindow(null, window_name);

				// Close all other occurances of ALLARIA
				int current_id = Process.GetCurrentProcess().Id;
				Process[] ps = Process.GetProcessesByName(@"BackgroundSwitcher");
				foreach (Process p in ps) {
					// Skips this process in case it runs under the same name.
					if (p.Id != current_id) {
						p.Kill();
					}
				}

				// Delete the tray icon
				if (hwnd != IntPtr.Zero) {
					NOTIFYICONDATA data = new NOTIFYICONDATA();
					data.hWnd = hwnd;
					// The shell removes an icon only when hWnd and uID both match the values it
					// was added with.
					data.uID = 1;
					Shell_NotifyIcon(NotifyCommand.Delete, data);
				}

				// Wait 1.5 seconds before exiting.
				Thread.Sleep(1500);
			} catch { }
		}
	}
}
