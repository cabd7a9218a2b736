using SolvoTix;

namespace TELRELOR
{
	/// <summary>
	/// The dialog shown while the server connection is lost; windows and input wait while it is
	/// visible.
	/// </summary>
	public class LostConnectionDialog : CSingleton<LostConnectionDialog>
	{
		public static bool isVisible;
	}
}
