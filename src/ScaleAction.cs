using UnityEngine;

namespace TELRELOR
{
	/// <summary>
	/// Holds the win that the bonus game's win animation shows.
	/// </summary>
	public class ScaleAction : MonoBehaviour
	{
		public static int numberIsWin;
	}
}
