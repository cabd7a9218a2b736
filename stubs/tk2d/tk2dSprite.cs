// Stand-in for 2D Toolkit (tk2d): the sprite kinds the game uses (plain, sliced, tiled, clipped)
// and the sprite made from a texture at run time. They hold their values; nothing is drawn.
using UnityEngine;

namespace tk2d
{
	public class tk2dSprite : tk2dBaseSprite
	{
	}

	public class tk2dSlicedSprite : tk2dBaseSprite
	{
		public float borderLeft;
		public float borderRight;

		public Vector2 dimensions = tk2dSpriteDefinition.PlaceholderSize;

		protected override Vector2 UnscaledSize
		{
			get { return dimensions; }
		}
	}

	public class tk2dTiledSprite : tk2dBaseSprite
	{
		public Vector2 dimensions = tk2dSpriteDefinition.PlaceholderSize;

		protected override Vector2 UnscaledSize
		{
			get { return dimensions; }
		}
	}

	public class tk2dClippedSprite : tk2dBaseSprite
	{
		// The visible part of the sprite, in 0..1 of its width and height.
		public Rect ClipRect = new Rect(0f, 0f, 1f, 1f);

		protected override Vector2 UnscaledSize
		{
			get { return new Vector2(tk2dSpriteDefinition.PlaceholderSize.x * ClipRect.width, tk2dSpriteDefinition.PlaceholderSize.y * ClipRect.height); }
		}
	}

	public class tk2dSpriteFromTexture : MonoBehaviour
	{
		public tk2dSpriteCollectionSize spriteCollectionSize;
		public tk2dBaseSprite.Anchor anchor = tk2dBaseSprite.Anchor.MiddleCenter;

		Texture currentTexture;

		public Texture texture
		{
			get { return currentTexture; }
			set { currentTexture = value; }
		}

		public void Create(tk2dSpriteCollectionSize spriteCollectionSize, Texture texture, tk2dBaseSprite.Anchor anchor)
		{
			this.spriteCollectionSize = spriteCollectionSize;
			this.anchor = anchor;
			currentTexture = texture;
		}
	}
}
