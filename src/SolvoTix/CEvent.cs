namespace SolvoTix
{
	/// <summary>
	/// LeanTween event ids of the network dialogs, sent when each dialog closes.
	/// </summary>
	public static class CEvent
	{
		public const int NetworkLostConnection = 1;
		public const int NetworkNewVersionAvailable = 2;
	}
}
