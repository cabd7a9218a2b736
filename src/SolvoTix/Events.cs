namespace SolvoTix
{
	/// <summary>
	/// LeanTween event ids of the in-game menus.
	/// </summary>
	public enum Events
	{
		SMILE_SELECTED_IN_MENU = 201
	}
}
