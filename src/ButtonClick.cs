/*
 * Declares a button type with no members of its own, so it behaves exactly as ButtonBasic does.
 */
namespace TELRELOR
{
	public class ButtonClick : ButtonBasic
	{
	}
}
