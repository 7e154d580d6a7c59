using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Interop;

namespace WPF_FLASH
{
	public partial class Screen : Window
	{
		private const int WM_MOUSEMOVE = 0x0200;
		private const int WM_MOUSEWHEEL = 0x020A;
		private LC_send lc;

		public Screen()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The ActiveX exists only once the WindowsFormsHost has created it, so the movie is set here.
		/// </summary>
		private void screenLoaded(object sender, RoutedEventArgs e)
		{
			FlashPlayer.FlashControl.Movie = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Screen.swf");
			lc = new LC_send("WPF_FLASH");
			ComponentDispatcher.ThreadFilterMessage += filterMessage;
		}

		/// <summary>
		/// WPF raises no mouse events over a WindowsFormsHost, so the mouse is read from the
		/// thread's message loop; pt_x and pt_y are screen coordinates.
		/// </summary>
		private void filterMessage(ref MSG msg, ref bool handled)
		{
			MultipointMousePosition mouse;
			mouse.id = "0";
			if(msg.message == WM_MOUSEMOVE)
			{
				mouse.pos = PointFromScreen(new Point(msg.pt_x, msg.pt_y));
				lc.sendMessageLC(mouse.id, mouse.pos.X.ToString(CultureInfo.InvariantCulture), mouse.pos.Y.ToString(CultureInfo.InvariantCulture));
			}
			else if(msg.message == WM_MOUSEWHEEL)
			{
				lc.sendWheelLC(mouse.id, ((short)((long)msg.wParam >> 16)).ToString());
			}
		}

		private void screenClosed(object sender, EventArgs e)
		{
			ComponentDispatcher.ThreadFilterMessage -= filterMessage;
			FlashPlayer.Dispose();
		}
	}
}
