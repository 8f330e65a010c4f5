/*
 * Converts the app's polygons and coordinates into Google Maps Android options. The outline points
 * are added in order. Each hole is then added as its own list of LatLng values. Without a color, a
 * fixed outline and a faint white fill are used.
 */
using System.Collections.Generic;

using Android.Gms.Maps.Model;

using AppCore.Geo;
using AppCore.Map;

namespace AppCore
{
	public static class GeoExtensions
	{
		public static PolygonOptions ToAndroid(this Geo.Polygon polygon, int? color = null)
		{
			Android.Graphics.Color strokeColor = new Android.Graphics.Color(26, 161, 167);
			// White with alpha 20 of 255, so the fill is nearly transparent.
			Android.Graphics.Color fillColor = new Android.Graphics.Color(255, 255, 255, 20);
			PolygonOptions pOptions = new PolygonOptions().Visible(true).InvokeStrokeWidth(3f);
			if (color != null)
			{
				// The given color is passed with 255 for the stroke and 127 for the fill.
				pOptions.InvokeStrokeColor((int)Plugin.ColorFromRGB((int)color, 255));
				pOptions.InvokeFillColor((int)Plugin.ColorFromRGB((int)color, 127));
			}
			else
			{
				pOptions.InvokeStrokeColor(strokeColor);
				pOptions.InvokeFillColor(fillColor);
			}

			foreach (Coordinate c in polygon.Coordinates)
			{
				pOptions.Add(c.ToAndroid());
			}

			foreach (List<Coordinate> hole in polygon.Holes)
			{
				// AddHole takes a Java list, so the hole's points are collected into a Java
				// ArrayList.
				Java.Util.ArrayList holeCoordinates = new Java.Util.ArrayList();

				foreach (Coordinate coordinate in hole)
				{
					holeCoordinates.Add(coordinate.ToAndroid());
				}

				pOptions.AddHole(holeCoordinates);
			}

			return pOptions;
		}

		public static LatLng ToAndroid(this Coordinate c)
		{
			return new LatLng(c.Latitude, c.Longitude);
		}
	}
}
