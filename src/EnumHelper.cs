using System;
using System.ComponentModel;
using System.Linq;

/// <summary>
/// Enum extensions methods
/// </summary>
public static class EnumHelper
{
	/// <summary>
	/// Get the text of the Description attribute of the enum value, or an empty string.
	/// </summary>
	/// <param name="e">An enum value</param>
	public static string ToDescription(this Enum e)
	{
		// GetField returns null for values with no single named member, such as combined flags, so
		// these get an empty string.
		var descriptionAttribute = e.GetType().GetField(e.ToString())?.GetCustomAttributes(false)
			.FirstOrDefault(attr => attr is DescriptionAttribute);
    
		return descriptionAttribute != null ? (descriptionAttribute as DescriptionAttribute).Description : string.Empty;
	}
}
