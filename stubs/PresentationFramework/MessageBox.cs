// Stand-in for WPF's System.Windows.MessageBox, which doesn't exist off Windows: it writes the text
// to standard error.
namespace System.Windows
{
	public static class MessageBox
	{
		public static void Show(string messageBoxText)
		{
			Console.Error.WriteLine(messageBoxText);
		}
	}
}
