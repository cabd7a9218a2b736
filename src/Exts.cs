/*
 * Extension helpers grouped by target: XElement readers that fall back to a default on missing or
 * unparsable data, GameObject and tk2d shortcuts for position, sprite and alpha, LeanTween
 * animations of alpha, position, volume and counting numbers, AudioSource playback gated by the
 * sounds setting, and List utilities. Every tween here is tied to the GameObject it animates, so
 * LeanTween.cancel on that object stops it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using UnityEngine;
using tk2d;

namespace TELRELOR
{
	/// <summary>
	/// Extension methods shared by the whole game.
	/// </summary>
	public static class Exts
	{
		#region XElement
		public static string StringAttribute(this XElement xel, string name, string def = null)
		{
			// A missing attribute returns def; an empty attribute returns the empty string, not
			// def.
			XAttribute attr = xel.Attribute(name);
			return attr == null ? def : attr.Value;
		}

		public static int IntAttribute(this XElement xel, string name, int def)
		{
			int value;
			// Invariant culture makes parsing independent of the device locale; a missing
			// attribute reaches TryParse as null, which fails and yields def.
			return int.TryParse(xel.StringAttribute(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : def;
		}

		public static float FloatAttribute(this XElement xel, string name, float def)
		{
			float value;
			// "1.5" parses the same on every locale, while "1,5" fails under NumberStyles.Float
			// and gives def.
			return float.TryParse(xel.StringAttribute(name), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : def;
		}

		/// <summary>
		/// "1" and "true" (any case) are true, "0" and "false" are false.
		/// </summary>
		public static bool BoolAttribute(this XElement xel, string name, bool def)
		{
			string s = xel.StringAttribute(name);
			if (s == null)
			{
				return def;
			}
			// Surrounding whitespace is ignored, so " TRUE " reads as true; any other text such as
			// "yes" gives def.
			s = s.Trim();
			if (s == "1" || string.Equals(s, "true", StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
			if (s == "0" || string.Equals(s, "false", StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}
			return def;
		}

		/// <summary>
		/// The trimmed text of the child element; def for a missing or empty child.
		/// </summary>
		public static string ChildStringValue(this XElement xel, string childName, string def = null)
		{
			XElement el = xel.Element(childName);
			// A child holding only whitespace passes this check and comes back as an empty string,
			// not def.
			if (el == null || string.IsNullOrEmpty(el.Value))
			{
				return def;
			}
			return el.Value.Trim();
		}

		public static int ChildIntValue(this XElement xel, string childName, int def = 0)
		{
			int value;
			// A missing child gives null here, so TryParse fails and def is returned; the same
			// holds for text that is not a whole number.
			return int.TryParse(xel.ChildStringValue(childName), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : def;
		}

		public static long ChildLongValue(this XElement xel, string childName, long def = 0)
		{
			long value;
			return long.TryParse(xel.ChildStringValue(childName), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : def;
		}

		public static double ChildDoubleValue(this XElement xel, string childName, double def = 0)
		{
			double value;
			return double.TryParse(xel.ChildStringValue(childName), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : def;
		}
		#endregion

		#region GameObject
		public static void Activate(this GameObject go)
		{
			go.SetActive(true);
		}

		public static void Activate(this Component c)
		{
			c.gameObject.SetActive(true);
		}

		public static void Deactivate(this GameObject go)
		{
			go.SetActive(false);
		}

		public static void Deactivate(this Component c)
		{
			c.gameObject.SetActive(false);
		}

		public static void SetActive(this Component c, bool active)
		{
			c.gameObject.SetActive(active);
		}

		/// <summary>
		/// Runs the action on each direct child; callers recurse themselves.
		/// </summary>
		public static void ActionOnChilds(this GameObject go, Action<GameObject> action)
		{
			Transform t = go.transform;
			for (int i = 0; i < t.childCount; i++)
			{
				action(t.GetChild(i).gameObject);
			}
		}

		public static void SetLocalPosition(this GameObject go, float x, float y)
		{
			go.transform.localPosition = new Vector3(x, y, go.transform.localPosition.z);
		}

		public static void SetLocalPositionX(this GameObject go, float x)
		{
			Vector3 p = go.transform.localPosition;
			go.transform.localPosition = new Vector3(x, p.y, p.z);
		}

		public static void SetLocalPositionY(this GameObject go, float y)
		{
			Vector3 p = go.transform.localPosition;
			go.transform.localPosition = new Vector3(p.x, y, p.z);
		}

		public static void SetLocalPositionZ(this GameObject go, float z)
		{
			Vector3 p = go.transform.localPosition;
			go.transform.localPosition = new Vector3(p.x, p.y, z);
		}

		public static float GetLocalPositionX(this GameObject go)
		{
			return go.transform.localPosition.x;
		}

		public static void AnimateLocalPositionY(this GameObject go, float from, float to, float time, Action OnEnd)
		{
			// The object jumps to from first, so the tween always starts there rather than at the
			// current y; OnEnd is attached only when given.
			go.SetLocalPositionY(from);
			LTDescr d = LeanTween.moveLocalY(go, to, time);
			if (OnEnd != null)
			{
				d.setOnComplete(OnEnd);
			}
		}

		/// <summary>
		/// Height of the object's sprite, 0 without one.
		/// </summary>
		public static float GetSizeY(this GameObject go)
		{
			tk2dBaseSprite sprite = go.GetComponent<tk2dBaseSprite>();
			if (sprite == null)
			{
				return 0f;
			}
			// The bounds height times the object's local y scale: bounds of 50 at scale 2 give
			// 100.
			return sprite.GetBounds().size.y * go.transform.localScale.y;
		}

		public static tk2dCameraAnchor SetAnchorCamera(this GameObject go, Camera cam)
		{
			// An existing anchor is reused, so calling this twice never adds a second component.
			tk2dCameraAnchor anchor = go.GetComponent<tk2dCameraAnchor>();
			if (anchor == null)
			{
				anchor = go.AddComponent<tk2dCameraAnchor>();
			}
			anchor.AnchorCamera = cam;
			return anchor;
		}

		public static void SetSprite(this GameObject go, string spriteName)
		{
			tk2dBaseSprite sprite = go.GetComponent<tk2dBaseSprite>();
			if (sprite != null)
			{
				sprite.SetSprite(spriteName);
			}
		}

		public static void PlaySoundWithVolumeCheck(GameObject go, string soundName)
		{
			AudioSource source = go.GetComponent<AudioSource>();
			if (source != null)
			{
				source.PlayWithVolumeCheck(soundName);
			}
		}
		#endregion

		#region tk2d
		public static void SetAlpha(this tk2dBaseSprite sprite, float alpha)
		{
			Color c = sprite.color;
			c.a = alpha;
			sprite.color = c;
		}

		public static void SetAlpha(this tk2dTextMesh textMesh, float alpha)
		{
			Color c = textMesh.color;
			c.a = alpha;
			textMesh.color = c;
			// Both color and color2 get the alpha so every part of the text fades together.
			c = textMesh.color2;
			c.a = alpha;
			textMesh.color2 = c;
		}

		public static void AnimateAlpha(this tk2dBaseSprite sprite, float from, float to, float time, Action OnEnd)
		{
			sprite.SetAlpha(from);
			LTDescr d = LeanTween.value(sprite.gameObject, sprite.SetAlpha, from, to, time);
			if (OnEnd != null)
			{
				d.setOnComplete(OnEnd);
			}
		}

		/// <summary>
		/// Not an extension and an iterator, so it does nothing unless started as a coroutine.
		/// </summary>
		public static IEnumerator FadeToAlpha(tk2dBaseSprite sprite, float alpha, float time)
		{
			LeanTween.cancel(sprite.gameObject);
			// A zero or negative time sets the alpha at once instead of starting a tween.
			if (time <= 0f)
			{
				sprite.SetAlpha(alpha);
				yield break;
			}
			LeanTween.value(sprite.gameObject, sprite.SetAlpha, sprite.color.a, alpha, time);
			yield return new WaitForSeconds(time);
			// Sets the exact target after the wait, so the final alpha matches even if the tween
			// was cancelled meanwhile.
			sprite.SetAlpha(alpha);
		}

		public static void Kill(this tk2dBaseSprite sprite)
		{
			LeanTween.cancel(sprite.gameObject);
		}

		/// <summary>
		/// Stops the highlight on the object and leaves it at full alpha.
		/// </summary>
		public static void CancelHightlight(GameObject go)
		{
			Highlight highlight = go.GetComponent<Highlight>();
			// Each step is skipped when the object lacks that component; the tween cancel always
			// runs.
			if (highlight != null)
			{
				highlight.StopEffect();
			}
			LeanTween.cancel(go);
			tk2dBaseSprite sprite = go.GetComponent<tk2dBaseSprite>();
			if (sprite != null)
			{
				sprite.SetAlpha(1f);
			}
		}

		public static void SetColor(this tk2dTextMesh textMesh, Color color)
		{
			textMesh.color = color;
		}

		public static void SetColor(this tk2dBaseSprite sprite, float r, float g, float b, float a)
		{
			sprite.color = new Color(r, g, b, a);
		}

		/// <summary>
		/// Scales the text down so its width fits size, never above maxScale.
		/// </summary>
		public static void ScaleToSize(this tk2dTextMesh textMesh, float size, float maxScale = 1f)
		{
			// The scale is reset before measuring, so a scale left by an earlier call does not
			// feed into the width.
			textMesh.scale = new Vector3(maxScale, maxScale, 1f);
			float width = textMesh.GetEstimatedMeshBoundsForString(textMesh.text).size.x;
			float s = maxScale;
			if (width > size && width > 0f)
			{
				// With size 200, maxScale 1 and a measured width of 400 the scale becomes 0.5; a
				// width of 0 keeps maxScale.
				s = maxScale * size / width;
			}
			textMesh.scale = new Vector3(s, s, 1f);
		}

		public static void ScaleCheckSize(this tk2dTextMesh textMesh, string text, float maxXSize, float maxScale)
		{
			textMesh.text = text;
			textMesh.ScaleToSize(maxXSize, maxScale);
		}

		public static void SetTextWithSign(this tk2dTextMesh textMesh, long value)
		{
			textMesh.text = Utils.GetNumberWithSign(value);
		}

		public static void SetTextWithSign(this tk2dTextMesh textMesh, float value)
		{
			textMesh.SetTextWithSign((long)Mathf.RoundToInt(value));
		}

		/// <summary>
		/// Counts the text from from to to over time; suffix follows the number.
		/// </summary>
		public static void AnimateTextMesh(this tk2dTextMesh textMesh, float time, long from, long to, Action OnEnd = null, string suffix = null)
		{
			AnimateNumber(textMesh, time, from, to, OnEnd, v => textMesh.text = Utils.GetNumber(v) + suffix);
		}

		public static void AnimateTextMeshWithSign(tk2dTextMesh textMesh, float time, long from, long to, Action OnEnd = null)
		{
			AnimateNumber(textMesh, time, from, to, OnEnd, v => textMesh.text = Utils.GetNumberWithSign(v));
		}

		public static void AnimateWithScaleCheck(this tk2dTextMesh textMesh, float time, long from, long to, float maxSize, float maxScale)
		{
			AnimateNumber(textMesh, time, from, to, null, v => textMesh.ScaleCheckSize(Utils.GetNumber(v), maxSize, maxScale));
		}

		/// <summary>
		/// Shows from at once, then the rounded value on every tween step; on completion it shows
		/// to exactly, so rounding never leaves the last frame off.
		/// </summary>
		private static void AnimateNumber(tk2dTextMesh textMesh, float time, long from, long to, Action OnEnd, Action<long> show)
		{
			show(from);
			LeanTween.value(textMesh.gameObject, v => show((long)Math.Round(v)), from, to, time).setOnComplete(() =>
			{
				show(to);
				if (OnEnd != null)
				{
					OnEnd();
				}
			});
		}

		public static void SetOffsetX(this tk2dCameraAnchor anchor, float x)
		{
			anchor.AnchorOffsetPixels = new Vector2(x, anchor.AnchorOffsetPixels.y);
		}

		public static void SetOffsetY(this tk2dCameraAnchor anchor, float y)
		{
			anchor.AnchorOffsetPixels = new Vector2(anchor.AnchorOffsetPixels.x, y);
		}
		#endregion

		#region AudioSource
		/// <summary>
		/// Sets the named clip (from Resources/Sounds) and plays it when sounds are on in the settings.
		/// </summary>
		public static void PlayWithVolumeCheck(this AudioSource source, string clipName)
		{
			// The clip is swapped even when sounds are off, so a later Play call uses it.
			SetClip(source, clipName);
			if (SoundsOn())
			{
				source.Play();
			}
		}

		/// <summary>
		/// Always plays; the settings decide the volume.
		/// </summary>
		public static void PlayWithVolumeCheckVolumeOnly(this AudioSource source, string clipName)
		{
			SetClip(source, clipName);
			// Playback starts even when sounds are off, just at volume 0, unlike
			// PlayWithVolumeCheck.
			source.volume = SoundsOn() ? 1f : 0f;
			source.Play();
		}

		public static void PlayScheduledWithVolumeCheck(this AudioSource source, string clipName, double time)
		{
			SetClip(source, clipName);
			if (SoundsOn())
			{
				source.PlayScheduled(time);
			}
		}

		public static void FadeIn(this AudioSource source, string clipName, float time)
		{
			LeanTween.cancel(source.gameObject);
			// Volume is set to 0 before playing, so the clip rises from silence; with sounds off
			// nothing plays but the volume tween still runs.
			source.volume = 0f;
			source.PlayWithVolumeCheck(clipName);
			LeanTween.value(source.gameObject, v => source.volume = v, 0f, 1f, time);
		}

		public static void FadeOut(this AudioSource source, float time, Action OnEnd = null)
		{
			LeanTween.cancel(source.gameObject);
			// Starts from the current volume, so a fade-out during a fade-in continues from the
			// level reached; playback itself is not stopped here.
			LTDescr d = LeanTween.value(source.gameObject, v => source.volume = v, source.volume, 0f, time);
			if (OnEnd != null)
			{
				d.setOnComplete(OnEnd);
			}
		}

		private static bool SoundsOn()
		{
			// Sounds count as on when the preference was never set.
			return Utils.GetBoolPref("settings_sounds", true);
		}

		private static void SetClip(AudioSource source, string clipName)
		{
			// An empty name or a clip already loaded under that name skips the load.
			if (string.IsNullOrEmpty(clipName) || (source.clip != null && source.clip.name == clipName))
			{
				return;
			}
			// The path is relative to a Resources folder; an unknown name leaves the previous clip
			// in place.
			AudioClip clip = Resources.Load<AudioClip>("Sounds/" + clipName);
			if (clip != null)
			{
				source.clip = clip;
			}
		}
		#endregion

		#region Lists
		public static void ClearItems<T>(this List<T> list)
		{
			list.Clear();
		}

		public static T RandomItem<T>(this List<T> list)
		{
			// On an empty list the index is 0 and the list indexer throws
			// ArgumentOutOfRangeException.
			return list[list.RandomIndex()];
		}

		public static int RandomIndex<T>(this List<T> list)
		{
			// Unity's integer Random.Range excludes the upper bound, so every index from 0 to
			// Count - 1 can come up.
			return UnityEngine.Random.Range(0, list.Count);
		}

		public static void MoveToFront<T>(this List<T> list, T item)
		{
			// Remove drops only the first match; an item not yet in the list is still inserted, so
			// the list grows by one.
			list.Remove(item);
			list.Insert(0, item);
		}

		public static T FirstItem<T>(this List<T> list)
		{
			return list.Count > 0 ? list[0] : default(T);
		}

		public static T LastItem<T>(this List<T> list)
		{
			return list.Count > 0 ? list[list.Count - 1] : default(T);
		}
		#endregion
	}
}
