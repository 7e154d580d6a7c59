/*
 * Hosts the ActiveX player control inside a WPF user control through a Windows Forms host; callers
 * use FlashControl directly and call Dispose to release it.
 */
using System.Windows.Controls;
using AxShockwaveFlashObjects;
using System.Security.Permissions;
using System.Windows.Forms;

namespace WPF_FLASH
{
	public partial class WPFFlashPlayer : System.Windows.Controls.UserControl
	{
		public AxShockwaveFlashObjects.AxShockwaveFlash FlashControl;
		public WPFFlashPlayer()
		{
			InitializeComponent();

			FlashControl = new AxShockwaveFlashObjects.AxShockwaveFlash();
            FlashFormHost.Child = FlashControl;
		}

		public void Dispose()
		{
			FlashControl.Dispose();
		}
	}
}
