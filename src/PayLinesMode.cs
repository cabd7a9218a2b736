/*
 * Enumerates three pay line modes, basic, half and full, valued 0 to 2.
 */
namespace TELRELOR
{
	public enum PayLinesMode
	{
		basic,
		half,
		full
	}
}
