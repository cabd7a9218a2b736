namespace SolvoTix
{
	/// <summary>
	/// LeanTween event ids the tutorial waits for (a step's waitForEvent).
	/// </summary>
	public enum CEvents
	{
		OnSetSuitcaseElements = 101,
		OnShowWildTutorialInfoWindow = 102,
		TutorialCloseMyCards = 103,
		TutorialUpgradeBoost = 104
	}
}
