/*
 * Translation component for a tk2dTextMesh on the same GameObject. The base class calls SetText
 * and supplies showModifier. SetText applies the text and then rescales the mesh by a fixed
 * percentage, to a fixed width, or to the width of the parent sprite.
 */
using UnityEngine;
using SolvoTix;
using TELRELOR;
using Libs;
using tk2d;

namespace TELRELOR
{
	public class tk2dTextMeshTranslation : CTextMeshTranslationBase
	{
		private tk2dTextMesh textMesh;

		protected override void Awake() 
		{
			base.Awake();
			
			// Awake asserts that the tk2dTextMesh is on this GameObject, since SetText uses it.
			textMesh = GetComponent<tk2dTextMesh>();
			Assert.IsAssigned(textMesh);
		}
		
		protected override void SetText(string text)
		{
			// A null text is ignored, so the previous text and scale stay as they were.
			if (text == null) return;
		
			textMesh.text = text;
			RefreshByModifier(textMesh);
		}
		
		private void RefreshByModifier(tk2dTextMesh tm)
		{
			if (showModifier.modifier == CTranslation.TextShowModifier.none) return;

			switch (showModifier.modifier)
			{
				case CTranslation.TextShowModifier.scale:
					// The value is a percentage: 150 gives a scale of (1.5, 1.5, 1).
					float s = showModifier.value * 0.01f;
					tm.scale = new Vector3(s, s, 1); 
				break;
				
				case CTranslation.TextShowModifier.scaleToWidth:
					tm.ScaleToSize(showModifier.value); 
				break;
				
				case CTranslation.TextShowModifier.scaleToParentSprite:
					Transform parentTransform = gameObject.transform.parent;
					if (parentTransform != null)
					{
						var parentSprite = parentTransform.gameObject.GetComponent<tk2dBaseSprite>();
						if (parentSprite != null)
						{
							float width = 0;
							// The fit width is the parent's width less 40: a sliced sprite 240
							// wide gives 200. Other sprites use their bounds width.
							if (parentSprite is tk2dSlicedSprite) width = (parentSprite as tk2dSlicedSprite).dimensions.x - 40; 
							else width = parentSprite.GetBounds().size.x - 40;
							tm.ScaleToSize(width); 
							parentSprite = null;
						}
						parentTransform = null;
					}
					break;
			}
		}

		protected override void OnDestroy() 
		{
			base.OnDestroy();
			textMesh = null;
		}
	}
}
