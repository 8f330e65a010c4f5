// Stand-in for the extension methods of PerpetualEngine (namespace PerpetualEngine) and the PerpetualEngine.WebServices namespace.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace PerpetualEngine
{
	public static class PerpetualEngineExtensions
	{
		public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
		{
			foreach (var item in source)
				action(item);
		}

		public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
		{
			foreach (var item in items)
				collection.Add(item);
		}

		/// <summary>Cuts the text to at most maxLength characters, ending with "…" when cut.</summary>
		public static string Ellipsis(this string text, int maxLength)
		{
			if (text == null || text.Length <= maxLength)
				return text;
			return text.Substring(0, maxLength - 1) + "…";
		}

		public static T ToEnum<T>(this string value) => (T)Enum.Parse(typeof(T), value, true);

		public static bool IsEmpty<T>(this IEnumerable<T> source) => !source.Any();

		public static TaskAwaiter GetAwaiter(this TimeSpan delay) => Task.Delay(delay).GetAwaiter();
	}
}

namespace PerpetualEngine.WebServices
{
	class Placeholder
	{
	}
}
