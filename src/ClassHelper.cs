/// <summary>
/// Class extensions methods
/// </summary>
public static class ClassHelper
{
	/// <summary>
	/// Clone the instance.
	/// </summary>
	/// <typeparam name="TClass">class with a default constructor</typeparam>
	/// <param name="c">instance to clone</param>
	public static TClass Clone<TClass>(this TClass c)
		where TClass : class, new()
	{
		var clone = new TClass();
    
		foreach(var fieldInfo in typeof(TClass).GetFields())
		{
			fieldInfo.SetValue(clone, fieldInfo.GetValue(c));
		}
    
		return clone;
	}
}
