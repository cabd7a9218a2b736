// Stand-in for the UnbiasedTime plug-in: Now() is the machine clock.
using System;

public class UnbiasedTime
{
	private static readonly UnbiasedTime instance = new UnbiasedTime();

	public static UnbiasedTime Instance
	{
		get { return instance; }
	}

	public DateTime Now()
	{
		return DateTime.Now;
	}
}
