// Stand-in for LeanTween: one tween. It waits out its delay, reads its start value, then moves
// from 0 to 1 along its ease each frame, loops (clamp or ping-pong) as set, and at the end calls
// its completion callback, with the complete param when one is set.
using System;
using UnityEngine;

public class LTDescr
{
	enum LoopType
	{
		once,
		clamp,
		pingPong
	}

	public int id { get; internal set; }

	internal GameObject target;
	internal bool hasTarget;
	internal bool isDelayedCall;
	internal bool removed;

	internal float time;
	internal Action begin;
	internal Action<float> apply;

	float delay;
	float passed;
	bool started;
	bool reversed;
	LeanTweenType ease = LeanTweenType.linear;
	LoopType loopType = LoopType.once;
	// Legs still to run, counting each way of a ping-pong: -1 runs forever, 0 means not set.
	int loopCount;

	Action onComplete;
	Action<object> onCompleteObject;
	object onCompleteParam;

	public LTDescr setEase(LeanTweenType easeType)
	{
		ease = easeType;
		return this;
	}

	public LTDescr setDelay(float delay)
	{
		this.delay = delay;
		return this;
	}

	public LTDescr setOnComplete(Action onComplete)
	{
		this.onComplete = onComplete;
		onCompleteObject = null;
		return this;
	}

	// The optional param makes a parameterless `delegate { }` pick the Action form.
	public LTDescr setOnComplete(Action<object> onComplete, object onCompleteParam = null)
	{
		onCompleteObject = onComplete;
		this.onComplete = null;
		if (onCompleteParam != null)
		{
			this.onCompleteParam = onCompleteParam;
		}
		return this;
	}

	public LTDescr setOnCompleteParam(object onCompleteParam)
	{
		this.onCompleteParam = onCompleteParam;
		return this;
	}

	public LTDescr setLoopPingPong()
	{
		loopType = LoopType.pingPong;
		if (loopCount == 0)
		{
			loopCount = -1;
		}
		return this;
	}

	public LTDescr setLoopClamp(int loops)
	{
		loopType = LoopType.clamp;
		loopCount = loops == 0 ? -1 : loops;
		return this;
	}

	public LTDescr setLoopCount(int loops)
	{
		if (loopType == LoopType.once)
		{
			loopType = LoopType.clamp;
		}
		loopCount = loops;
		return this;
	}

	public LTDescr setRepeat(int repeat)
	{
		return setLoopCount(repeat);
	}

	// Stops this tween where it is, without its completion callback.
	public LTDescr cancel()
	{
		LeanTween.Remove(this);
		return this;
	}

	// Advances by dt seconds; true when the tween has run its last leg.
	internal bool Step(float dt)
	{
		if (delay > 0f)
		{
			delay -= dt;
			if (delay > 0f)
			{
				return false;
			}
			dt = -delay;
			delay = 0f;
		}
		if (!started)
		{
			started = true;
			if (begin != null)
			{
				begin();
			}
		}

		passed += dt;
		float ratio = time > 0f ? Mathf.Clamp01(passed / time) : 1f;
		if (apply != null)
		{
			apply(LeanTweenEase.Apply(ease, reversed ? 1f - ratio : ratio));
		}
		if (passed < time)
		{
			return false;
		}

		if (loopType == LoopType.once || loopCount == 1)
		{
			return true;
		}
		// A looping delayed call calls back at the end of every leg.
		if (isDelayedCall)
		{
			Complete();
		}
		if (loopCount > 0)
		{
			loopCount--;
		}
		if (loopType == LoopType.pingPong)
		{
			reversed = !reversed;
		}
		passed = time > 0f ? Mathf.Min(passed - time, time) : 0f;
		return false;
	}

	internal void Complete()
	{
		if (onCompleteObject != null)
		{
			onCompleteObject(onCompleteParam);
		}
		else if (onComplete != null)
		{
			onComplete();
		}
	}
}
