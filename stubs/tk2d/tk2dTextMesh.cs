// Stand-in for 2D Toolkit (tk2d): the text mesh. It holds its text, colours and scale; Commit
// builds nothing, and the mesh size is estimated from the character count and the scale.
using UnityEngine;

namespace tk2d
{
	[RequireComponent(typeof(MeshRenderer))]
	public class tk2dTextMesh : MonoBehaviour
	{
		// The size of one character of the placeholder font.
		const float CharWidth = 20f;
		const float LineHeight = 32f;

		string currentText = "";
		Color currentColor = Color.white;
		Color currentColor2 = Color.white;
		Vector3 currentScale = Vector3.one;

		public string text
		{
			get { return currentText; }
			set { currentText = value ?? ""; }
		}

		public Color color
		{
			get { return currentColor; }
			set { currentColor = value; }
		}

		public Color color2
		{
			get { return currentColor2; }
			set { currentColor2 = value; }
		}

		public Vector3 scale
		{
			get { return currentScale; }
			set { currentScale = value; }
		}

		public void Commit()
		{
		}

		public Bounds GetEstimatedMeshBoundsForString(string str)
		{
			string[] lines = (str ?? "").Split('\n');
			int longest = 0;
			foreach (string line in lines)
			{
				longest = Mathf.Max(longest, line.Length);
			}
			return new Bounds(Vector3.zero, new Vector3(Mathf.Abs(longest * CharWidth * currentScale.x), Mathf.Abs(lines.Length * LineHeight * currentScale.y), 0f));
		}
	}
}
