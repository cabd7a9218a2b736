using UnityEngine;

namespace TELRELOR
{
	/// <summary>
	/// Keeps its text mesh no wider than size, scaling the text down when it is longer.
	/// </summary>
	public class TextMeshSized : MonoBehaviour
	{
		public float size;

		private tk2dTextMesh textMesh;
		private string shownText;

		public tk2dTextMesh TextMesh
		{
			get
			{
				if (textMesh == null)
				{
					textMesh = GetComponent<tk2dTextMesh>();
				}
				return textMesh;
			}
		}

		public string Text
		{
			get { return TextMesh.text; }
			set { SetText(value); }
		}

		protected virtual void Awake()
		{
			Libs.Assert.IsAssigned(TextMesh);
		}

		/// <summary>
		/// Refits text written straight to the text mesh.
		/// </summary>
		protected virtual void Update()
		{
			if (TextMesh.text != shownText)
			{
				Refresh();
			}
		}

		public virtual void SetText(string txt)
		{
			TextMesh.text = txt;
			Refresh();
		}

		public void SetSize(float sz, bool refresh = true)
		{
			size = sz;
			if (refresh)
			{
				Refresh();
			}
		}

		protected virtual void Refresh()
		{
			shownText = TextMesh.text;
			if (size > 0f)
			{
				TextMesh.ScaleToSize(size);
			}
		}
	}
}
