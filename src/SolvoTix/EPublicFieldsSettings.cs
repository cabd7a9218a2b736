/*
 * Declares EPublicFieldsSettings, whose only member is All.
 */
namespace SolvoTix
{
	public enum EPublicFieldsSettings
	{
		All
	}
}
