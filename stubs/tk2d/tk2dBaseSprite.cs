// Stand-in for 2D Toolkit (tk2d): the common sprite base, sprite definitions and sprite collections.
// A sprite holds its sprite name (and so its id), colour and scale; nothing is drawn. A collection
// maps sprite names to ids and takes in each new name it is asked about, so any name "exists".
using System.Collections.Generic;
using UnityEngine;

namespace tk2d
{
	public class tk2dSpriteDefinition
	{
		public string name;

		// Missing art is a blank placeholder of one fixed size.
		internal static readonly Vector2 PlaceholderSize = new Vector2(100f, 100f);

		public Bounds GetBounds()
		{
			return new Bounds(Vector3.zero, new Vector3(PlaceholderSize.x, PlaceholderSize.y, 0f));
		}
	}

	public class tk2dSpriteCollectionData : MonoBehaviour
	{
		// Names seen by sprites that have no collection of their own.
		internal static readonly List<string> SharedNames = new List<string>();

		internal readonly List<string> spriteNames = new List<string>();

		public int GetSpriteIdByName(string name)
		{
			return IdOf(spriteNames, name);
		}

		internal static int IdOf(List<string> names, string name)
		{
			if (name == null)
			{
				return -1;
			}
			int id = names.IndexOf(name);
			if (id < 0)
			{
				names.Add(name);
				id = names.Count - 1;
			}
			return id;
		}
	}

	public class tk2dSpriteCollectionSize
	{
		public float pixelsPerMeter;

		public static tk2dSpriteCollectionSize PixelsPerMeter(float pixelsPerMeter)
		{
			return new tk2dSpriteCollectionSize { pixelsPerMeter = pixelsPerMeter };
		}
	}

	[RequireComponent(typeof(MeshRenderer))]
	public class tk2dBaseSprite : MonoBehaviour
	{
		public enum Anchor
		{
			LowerLeft,
			LowerCenter,
			LowerRight,
			MiddleLeft,
			MiddleCenter,
			MiddleRight,
			UpperLeft,
			UpperCenter,
			UpperRight
		}

		tk2dSpriteCollectionData collection;
		string spriteName;
		Color spriteColor = Color.white;
		Vector3 spriteScale = Vector3.one;

		List<string> Names
		{
			get { return collection != null ? collection.spriteNames : tk2dSpriteCollectionData.SharedNames; }
		}

		public tk2dSpriteCollectionData Collection
		{
			get { return collection; }
		}

		public int spriteId
		{
			get { return spriteName == null ? 0 : GetSpriteIdByName(spriteName); }
			set { SetSprite(value); }
		}

		public tk2dSpriteDefinition CurrentSprite
		{
			get { return new tk2dSpriteDefinition { name = spriteName ?? "" }; }
		}

		public Color color
		{
			get { return spriteColor; }
			set { spriteColor = value; }
		}

		public Vector3 scale
		{
			get { return spriteScale; }
			set { spriteScale = value; }
		}

		public int GetSpriteIdByName(string name)
		{
			return tk2dSpriteCollectionData.IdOf(Names, name);
		}

		public bool SetSprite(string name)
		{
			if (name == null)
			{
				return false;
			}
			GetSpriteIdByName(name);
			spriteName = name;
			return true;
		}

		public bool SetSprite(int newSpriteId)
		{
			List<string> names = Names;
			if (newSpriteId < 0 || newSpriteId >= names.Count)
			{
				return false;
			}
			spriteName = names[newSpriteId];
			return true;
		}

		public bool SetSprite(tk2dSpriteCollectionData newCollection, string name)
		{
			if (newCollection != null)
			{
				collection = newCollection;
			}
			return SetSprite(name);
		}

		// The size before scale: the placeholder's for plain sprites, the set dimensions for others.
		protected virtual Vector2 UnscaledSize
		{
			get { return tk2dSpriteDefinition.PlaceholderSize; }
		}

		public Bounds GetBounds()
		{
			Vector2 size = UnscaledSize;
			return new Bounds(Vector3.zero, new Vector3(Mathf.Abs(size.x * spriteScale.x), Mathf.Abs(size.y * spriteScale.y), 0f));
		}
	}
}
