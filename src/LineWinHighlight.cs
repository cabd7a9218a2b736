/*
 * Shows a signed win amount on a text mesh and a shadow copy, and sizes a sliced background sprite
 * to fit the text. Init sets the width to the estimated text width plus the sprite borders plus
 * dx. The Animate overloads count the number up over half of the machine's WinHighlightTime, widen
 * the background over a quarter of it when the final text needs more room, and call OnEnd when the
 * count finishes.
 */
using UnityEngine;
using Libs;

namespace TELRELOR {
	public class LineWinHighlight : MonoBehaviourGM {
		public tk2d.tk2dTextMesh textMesh;
		public tk2d.tk2dTextMesh textMeshShadow;
		/// <summary>
		/// Extra horizontal padding added to every computed width.
		/// </summary>
		public float dx = 20;
		
		tk2d.tk2dSlicedSprite sprite;
		
		void Start() {
			Assert.IsAssigned(textMesh);
			Assert.IsAssigned(textMeshShadow);
		}
		
		public override void OnDestroy() {
			base.OnDestroy();
			sprite = null;
		}
		
		/// <summary>
		/// The sprite comes from this same GameObject and is switched to "lineHighlight" only when
		/// machine collection data exists.
		/// </summary>
		void Awake () {
			sprite = gameObject.GetComponent<tk2d.tk2dSlicedSprite>();
			Assert.IsAssigned(sprite);
			
			if (gm.MachineCollectionData != null) {
				sprite.SetSprite(gm.MachineCollectionData, "lineHighlight");
			}
		}
		
		/// <summary>
		/// For example, text 100 wide, borders 0.1 and 0.1, and sprite bounds 50 wide give 100 + 10
		/// + 20 = 130. The height is kept.
		/// </summary>
		public void Init(string txt) {
			Bounds b = textMesh.GetEstimatedMeshBoundsForString(txt);
			// Fetched again if the reference is missing, so Init still works when called before
			// Awake has set it.
			if (!sprite) {
				sprite = gameObject.GetComponent<tk2d.tk2dSlicedSprite>();
			}
			Bounds sp = sprite.CurrentSprite.GetBounds();
			float newXSize = b.size.x + (sprite.borderLeft + sprite.borderRight)*sp.size.x + dx;		
			sprite.dimensions = new Vector2(newXSize, sprite.dimensions.y);
		}
		
		public void SetValue(int val) {
			textMesh.text = Utils.GetNumberWithSign(val);
			textMeshShadow.text = textMesh.text;
			Init(textMesh.text);
		}
		
		public void SetText(string txt) {
			textMesh.text = txt;
			textMeshShadow.text = textMesh.text;
			Init(txt);
		}

		/// <summary>
		/// The width is measured for the final total and only ever grows. The count runs from
		/// startWin to startWin + payWin, and OnEnd fires when it completes.
		/// </summary>
		public void Animate(int payWin, int startWin, System.Action OnEnd) {
			string txt = Utils.GetNumberWithSign(startWin + payWin);
			
			
			Bounds b = textMesh.GetEstimatedMeshBoundsForString(txt);
			Bounds sp = sprite.CurrentSprite.GetBounds();
			
			float neededXSize = b.size.x + (sprite.borderLeft + sprite.borderRight)*sp.size.x + dx;
			float currentXSize = sprite.dimensions.x;
			if (neededXSize > currentXSize) {
				// This cancels only the width tweens on this object; the text tween lives on
				// textMesh's object.
				LeanTween.cancel(gameObject);
				LeanTween.value(gameObject, SetSpriteDimensions, currentXSize, neededXSize, gm.machine.WinHighlightTime*0.25f).setEase(LeanTweenType.easeInOutQuad);
			}


            LeanTween.value(textMesh.gameObject, SetText, startWin, startWin + payWin, gm.machine.WinHighlightTime*0.5f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(OnEnd);
		}

        public void Animate(float start, float end, System.Action OnEnd) {
            // The end value is truncated to an int only to measure the final text width.
            string txt = Utils.GetNumberWithSign((int)end);


            Bounds b = textMesh.GetEstimatedMeshBoundsForString(txt);
            Bounds sp = sprite.CurrentSprite.GetBounds();

            float neededXSize = b.size.x + (sprite.borderLeft + sprite.borderRight) * sp.size.x + dx;
            float currentXSize = sprite.dimensions.x;
            if (neededXSize > currentXSize) {
                LeanTween.cancel(gameObject);
                LeanTween.value(gameObject, SetSpriteDimensions, currentXSize, neededXSize, gm.machine.WinHighlightTime * 0.25f).setEase(LeanTweenType.easeInOutQuad);
            }


            LeanTween.value(textMesh.gameObject, SetText, start, end, gm.machine.WinHighlightTime * 0.5f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(OnEnd);
        }
		
		private void SetSpriteDimensions(float x) {
			sprite.dimensions = new Vector2(x, sprite.dimensions.y);
		}
		/// <summary>
		/// Called with every tweened value, and keeps the shadow text identical to the main text.
		/// </summary>
		private void SetText(float x) {
            textMesh.SetTextWithSign(x);
			textMeshShadow.text = textMesh.text;
		}
	}	
}
