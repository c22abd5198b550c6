// Stands in for Prime31's JSON helpers: toJson on a Hashtable, written by System.Text.Json.
using System.Collections;
using System.Text.Json;

namespace Prime31
{
	public static class JsonExtensions
	{
		/// <summary>
		/// The table as a JSON object, each value written by its own type.
		/// </summary>
		public static string toJson(this Hashtable obj)
		{
			return JsonSerializer.Serialize(obj);
		}
	}
}
