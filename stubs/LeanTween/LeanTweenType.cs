// Stand-in for LeanTween: the ease curves and the event that listeners receive.
using UnityEngine;

/// <summary>
/// Only some of LeanTween's curves, in another order and without its leading notUsed member, so a
/// number cast to this type names another curve than in LeanTween.
/// </summary>
public enum LeanTweenType
{
	linear,
	easeInQuad,
	easeOutQuad,
	easeInOutQuad,
	easeInCubic,
	easeOutCubic,
	easeInOutCubic,
	easeOutQuint,
	easeInOutSine,
	easeOutBounce,
	easeOutBack,
	punch
}

public class LTEvent
{
	public int id;
	public object data;

	public LTEvent(int id, object data)
	{
		this.id = id;
		this.data = data;
	}
}

static class LeanTweenEase
{
	// Maps the tween's progress t (0..1) to the curve's value; 0 gives 0 and 1 gives 1, except
	// punch, which swings out and comes back to 0.
	public static float Apply(LeanTweenType ease, float t)
	{
		switch (ease)
		{
			case LeanTweenType.easeInQuad:
				return t * t;
			case LeanTweenType.easeOutQuad:
				return 1f - (1f - t) * (1f - t);
			case LeanTweenType.easeInOutQuad:
				return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
			case LeanTweenType.easeInCubic:
				return t * t * t;
			case LeanTweenType.easeOutCubic:
				return 1f - Mathf.Pow(1f - t, 3f);
			case LeanTweenType.easeInOutCubic:
				return t < 0.5f ? 4f * t * t * t : 1f - 4f * Mathf.Pow(1f - t, 3f);
			case LeanTweenType.easeOutQuint:
				return 1f - Mathf.Pow(1f - t, 5f);
			case LeanTweenType.easeInOutSine:
				return 0.5f - 0.5f * Mathf.Cos(Mathf.PI * t);
			case LeanTweenType.easeOutBounce:
				return OutBounce(t);
			case LeanTweenType.easeOutBack:
				const float s = 1.70158f;
				float u = t - 1f;
				return 1f + u * u * ((s + 1f) * u + s);
			case LeanTweenType.punch:
				return Mathf.Sin(t * Mathf.PI * 3f) * (1f - t);
			default:
				return t;
		}
	}

	static float OutBounce(float t)
	{
		if (t < 1f / 2.75f)
		{
			return 7.5625f * t * t;
		}
		if (t < 2f / 2.75f)
		{
			t -= 1.5f / 2.75f;
			return 7.5625f * t * t + 0.75f;
		}
		if (t < 2.5f / 2.75f)
		{
			t -= 2.25f / 2.75f;
			return 7.5625f * t * t + 0.9375f;
		}
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}
}
