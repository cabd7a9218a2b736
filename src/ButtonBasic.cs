using UnityEngine;

namespace TELRELOR
{
	/// <summary>
	/// A button whose input and look are switched together: a disabled button is greyed.
	/// </summary>
	public class ButtonBasic : MonoBehaviour
	{
		private tk2dUIItem uiItem;

		public tk2dUIItem UIItem
		{
			get
			{
				if (uiItem == null)
				{
					uiItem = GetComponent<tk2dUIItem>();
				}
				return uiItem;
			}
		}

		public virtual void EnableButton(bool en)
		{
			UIItem.enabled = en;
			Color c = en ? Color.white : Color.gray;
			foreach (tk2dBaseSprite sprite in GetComponentsInChildren<tk2dBaseSprite>(true))
			{
				sprite.color = new Color(c.r, c.g, c.b, sprite.color.a);
			}
		}

		protected virtual void OnDestroy()
		{
			uiItem = null;
		}
	}
}
