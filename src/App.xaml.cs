/*
 * Starts the WPF application on an STA thread and opens Screen.xaml as its first window.
 * MultipointMousePosition pairs a point with a string id.
 */
using System;
using System.Windows;

namespace WPF_FLASH
{
	public class App : System.Windows.Application
	{
		[System.Diagnostics.DebuggerNonUserCode()]
		public void InitializeComponent()
		{
			this.StartupUri = new System.Uri("Screen.xaml", System.UriKind.Relative);
		}
		
		[System.STAThreadAttribute()]
		[System.Diagnostics.DebuggerNonUserCode()]
		public static void Main()
		{
			App app = new App();
			app.InitializeComponent();
			app.Run();
		}
	}

	internal struct MultipointMousePosition
	{
		public Point pos;
		public string id;
	}

}
