/*
 * Extension methods that format an address as Plz and Ort, or as Name followed by ", " and Vorname
 * when Vorname is non-empty.
 */
using System;

using Brilavia.Data;

namespace Brilavia
{
	public static class DataExtensions
	{
		public static string Summary(this Adresse adresse)
		{
			return adresse.Plz + " " + adresse.Ort;
		}

		public static string Caption(this Adresse adresse)
		{
			string caption = adresse.Name;

			if (!String.IsNullOrEmpty(adresse.Vorname))
				caption += ", " + adresse.Vorname;

			return caption;
		}
	}
}
