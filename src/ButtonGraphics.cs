/*
 * A ButtonBasic subtype with an empty body, so all its behaviour comes from the base class.
 */
namespace TELRELOR
{
	public class ButtonGraphics : ButtonBasic
	{
	}
}
