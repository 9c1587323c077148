using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.CustomSchemeHandler.Scripts.Helpers
{
	/// <summary>
	/// Sérialisation et extraction de paramètres d'URL
	/// </summary>
	public static class URLHelper
	{
		public static String DataToParameters(Dictionary<string, string> data)
		{
			// Escaping keeps '&' and '=' inside keys or values from splitting pairs. Example:
			// {scene:T2, pin:A B} gives "scene=T2&pin=A+B". An empty dictionary gives "".
			return data.Aggregate(string.Empty, (parameters, kvp) => string.Format("{0}{1}{2}={3}", parameters, string.IsNullOrEmpty(parameters) ? string.Empty : "&", WWW.EscapeURL(kvp.Key), WWW.EscapeURL(kvp.Value)));
		}

		/// <summary>
		/// Extraction des paramètres sérialisés dans une url.
		/// </summary>
		/// <param name="parameters">
		/// Une string sous la forme encodée : param1=value1&param2=value2
		/// </param>
		public static Dictionary<string, string> ParametersToData(string parameters)
		{
			// An empty string yields one empty key. Duplicate keys throw, and a pair without '='
			// gets an empty value.
			return parameters.Split('&')
				.Select(pair => pair.Split('='))
				.ToDictionary(splitPair => WWW.UnEscapeURL(splitPair[0]), splitPair => splitPair.Length > 1 ? WWW.UnEscapeURL(splitPair[1]) : string.Empty);
		}
	}
}
