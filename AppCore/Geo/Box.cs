/*
 * Describes a rectangular area by a centre coordinate and a width and height in whole metres, and
 * builds one box that spans several others. Merge takes the extremes of the box centres only,
 * ignoring each input box's own width and height. It puts the new centre at the degree midpoint of
 * those extremes and measures the sides with Coordinate.DistanceTo.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace AppCore.Geo
{
    [System.Serializable]
    public class Box
    {
        public Coordinate Center { get; set; }   
        public int Width { get; set; }
        public int Height { get; set; }

        public Box(Coordinate center, int width, int height)
        {
            Center = center;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// The new box shares the source's Center object, so changing that coordinate's latitude or
        /// longitude later shows in both boxes.
        /// </summary>
        public Box(Box box)
        {
            Center = box.Center;
            Width = box.Width;
            Height = box.Height;
        }

        private double DegreeToRadian(double angle)
        {
            return System.Math.PI * angle / 180.0;
        }

        private double RadianToDegree(double angle)
        {
            return angle * (180.0 / System.Math.PI);
        }

        public override string ToString()
        {
            return $"[Box: Center={Center}, Width={Width}, Height={Height}]";
        }

        public bool Contains(Coordinate coordinate)
        {
            return false;
        }

        /// <summary>
        /// An empty sequence throws from First(). The sequence is enumerated several times, so it
        /// has to yield the same items on each pass.
        /// </summary>
        public static Box Merge(IEnumerable<Box> boxes)
        {
            double minLatitude = boxes.First().Center.Latitude;
            double minLongitude = boxes.First().Center.Longitude;
            double maxLatitude = boxes.First().Center.Latitude;
            double maxLongitude = boxes.First().Center.Longitude;

            foreach (var c in boxes)
            {
                if (c.Center.Latitude < minLatitude)
                {
                    minLatitude = c.Center.Latitude;
                }

                if (c.Center.Longitude < minLongitude)
                {
                    minLongitude = c.Center.Longitude;
                }

                if (c.Center.Latitude > maxLatitude)
                {
                    maxLatitude = c.Center.Latitude;
                }

                if (c.Center.Longitude > maxLongitude)
                {
                    maxLongitude = c.Center.Longitude;
                }
            }

			var center = new Coordinate(minLatitude + ((maxLatitude - minLatitude) / 2.0), minLongitude + ((maxLongitude - minLongitude) / 2.0));
			var corner = new Coordinate(minLatitude, minLongitude);

            // Width is the north–south distance along the western edge and Height the east–west
            // distance along the southern edge. The checked casts drop fractions and throw
            // OverflowException instead of wrapping. Example: centres at latitudes 52.0 and 52.1
            // on one meridian give a width of about 11118 m and a height of 0.
            return new Box(center, checked((int)corner.DistanceTo(new Coordinate(maxLatitude, minLongitude))), checked((int)corner.DistanceTo(new Coordinate(minLatitude, maxLongitude))));
		}

	}
}
