/*
 * Declares EObjectsToCheck, whose only member is All.
 */
namespace SolvoTix
{
	public enum EObjectsToCheck
	{
		All
	}
}
