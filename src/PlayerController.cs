using UnityEngine;

namespace TELRELOR
{
	/// <summary>
	/// The figure of a table bonus game; its animator plays "idle" and takes the "win" flag.
	/// </summary>
	public class PlayerController : MonoBehaviour
	{
		public Animator anim;
	}
}
