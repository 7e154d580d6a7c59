// Stand-in for the wrapper that Windows' aximp tool generates from the Flash Player ActiveX control.
// It only lets the project build: it plays nothing. On Windows, the wrapper made by aximp from the
// installed Flash Player takes its place.
namespace AxShockwaveFlashObjects
{
	public class AxShockwaveFlash : System.Windows.Forms.Control
	{
		/// <summary>
		/// The path of the movie to play.
		/// </summary>
		public string Movie { get; set; }
	}
}
