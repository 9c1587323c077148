/// <summary>
/// Float extensions methods
/// </summary>
public static class FloatHelper
{
	/// <summary>
	/// Determines if the val is between min and max (exclusive).
	/// </summary>
	/// <param name="val">A value</param>
	/// <param name="min">Min value</param>
	/// <param name="max">Max value</param>
	public static bool IsBetween(this float val, float min, float max)
	{
		return min < val && val < max;
	}

	/// <summary>
	/// Determines if the val is between min (inclusive) and max.
	/// </summary>
	/// <param name="val">A value</param>
	/// <param name="min">Min value</param>
	/// <param name="max">Max value</param>
	public static bool IsBetweenInclusive(this float val, float min, float max)
	{
		return min <= val && val <= max;
	}
}
