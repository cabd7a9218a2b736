// Stand-in for the Google Analytics V3 plug-in: records each hit it is given as a line, and
// prints it; nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV3
{
	/// <summary>
	/// The instance exists from the start here, with no component to add; in the plug-in,
	/// GoogleAnalyticsV3 is a MonoBehaviour and instance is set only when that component wakes.
	/// </summary>
	public static readonly GoogleAnalyticsV3 instance = new GoogleAnalyticsV3();

	/// The hits logged so far, as printed.
	public readonly List<string> Hits = new List<string>();

	public string UserId { get; private set; }

	private void Record(string line)
	{
		Hits.Add(line);
		Debug.Log("[GoogleAnalytics] " + line);
	}

	public void SetUserIDOverride(string userId)
	{
		UserId = userId;
		Record("user " + userId);
	}

	public void LogScreen(string title)
	{
		Record("screen " + title);
	}

	public void LogEvent(EventHitBuilder builder)
	{
		Record("event " + builder);
	}

	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		LogEvent(new EventHitBuilder().SetEventCategory(eventCategory).SetEventAction(eventAction).SetEventLabel(eventLabel).SetEventValue(value));
	}

	public void LogTransaction(string transactionId, string affiliation, double revenue, double tax, double shipping)
	{
		Record("transaction " + transactionId + " " + affiliation + " revenue=" + revenue + " tax=" + tax + " shipping=" + shipping);
	}

	public void LogItem(ItemHitBuilder builder)
	{
		Record("item " + builder);
	}
}

public abstract class HitBuilder<T> where T : HitBuilder<T>
{
	private readonly List<string> fields = new List<string>();

	protected T Set(string field, object value)
	{
		fields.Add(field + "=" + value);
		return (T)this;
	}

	public T SetCustomDimension(int index, string value)
	{
		return Set("cd" + index, value);
	}

	public T SetCustomMetric(int index, string value)
	{
		return Set("cm" + index, value);
	}

	public override string ToString()
	{
		return string.Join(" ", fields);
	}
}

public class EventHitBuilder : HitBuilder<EventHitBuilder>
{
	public EventHitBuilder SetEventCategory(string eventCategory)
	{
		return Set("category", eventCategory);
	}

	public EventHitBuilder SetEventAction(string eventAction)
	{
		return Set("action", eventAction);
	}

	public EventHitBuilder SetEventLabel(string eventLabel)
	{
		return Set("label", eventLabel);
	}

	public EventHitBuilder SetEventValue(long eventValue)
	{
		return Set("value", eventValue);
	}
}

public class ItemHitBuilder : HitBuilder<ItemHitBuilder>
{
	public ItemHitBuilder SetTransactionID(string transactionId)
	{
		return Set("transaction", transactionId);
	}

	public ItemHitBuilder SetName(string name)
	{
		return Set("name", name);
	}

	public ItemHitBuilder SetSKU(string sku)
	{
		return Set("sku", sku);
	}

	public ItemHitBuilder SetPrice(double price)
	{
		return Set("price", price);
	}

	public ItemHitBuilder SetQuantity(long quantity)
	{
		return Set("quantity", quantity);
	}
}
