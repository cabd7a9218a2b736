/*
 * A ButtonBasic subtype adding no members; it works just like its base.
 */
namespace TELRELOR
{
	public class ButtonGeneral : ButtonBasic
	{
	}
}
