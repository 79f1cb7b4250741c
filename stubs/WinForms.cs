// Stand-in for System.Windows.Forms, which does not exist on .NET for Linux. TinyGame only asks
// Form.FromHandle(Window.Handle).WindowState to tell a minimised window; on DesktopGL the handle is the
// SDL window, so the state is read from SDL_GetWindowFlags.
using System;
using System.Runtime.InteropServices;

namespace System.Windows.Forms
{
	public enum FormWindowState
	{
		Normal,
		Minimized,
		Maximized,
	}

	public class Form
	{
		private const uint SdlWindowMinimized = 0x40;
		private const uint SdlWindowMaximized = 0x80;
		private readonly IntPtr handle;

		private Form(IntPtr handle)
		{
			this.handle = handle;
		}

		public FormWindowState WindowState
		{
			get
			{
				var flags = SDL_GetWindowFlags(handle);
				if ((flags & SdlWindowMinimized) != 0) return FormWindowState.Minimized;
				if ((flags & SdlWindowMaximized) != 0) return FormWindowState.Maximized;
				return FormWindowState.Normal;
			}
		}

		public static Form FromHandle(IntPtr handle)
		{
			return handle == IntPtr.Zero ? null : new Form(handle);
		}

		[DllImport("libSDL2-2.0.so.0", CallingConvention = CallingConvention.Cdecl)]
		private static extern uint SDL_GetWindowFlags(IntPtr window);
	}
}
