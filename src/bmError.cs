namespace TELRELOR
{
	/// <summary>
	/// Error numbers the game server puts in a reply's error element; compared with XMLResult.Error.
	/// </summary>
	public static class bmError
	{
		public const int none = 0;
		public const int socialClientUnidentified = 5;
	}
}
