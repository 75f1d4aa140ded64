using System;

/// <summary>
/// Easing curves in the form (time, start, change, duration): each gives start at time 0 and exactly
/// start + change at time == duration.
/// </summary>
public static class Easing
{
	public static double QuadEaseIn(double t, double b, double c, double d)
	{
		if (t >= d)
			return b + c;
		t /= d;
		return c * t * t + b;
	}

	public static double QuadEaseOut(double t, double b, double c, double d)
	{
		if (t >= d)
			return b + c;
		t /= d;
		return -c * t * (t - 2) + b;
	}

	/// <summary>
	/// Overshoots and settles like a spring, with a period of 0.3 of the duration.
	/// </summary>
	public static double ElasticEaseOut(double t, double b, double c, double d)
	{
		if (t >= d)
			return b + c;
		if (t <= 0)
			return b;
		t /= d;
		double p = 0.3;
		double s = p / 4;
		return c * Math.Pow(2, -10 * t) * Math.Sin((t - s) * (2 * Math.PI) / p) + c + b;
	}

	/// <summary>
	/// Pulls back by about 10 percent before it moves on.
	/// </summary>
	public static double BackEaseIn(double t, double b, double c, double d)
	{
		if (t >= d)
			return b + c;
		t /= d;
		const double s = 1.70158;
		return c * t * t * ((s + 1) * t - s) + b;
	}
}
