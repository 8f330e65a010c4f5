using System;
using Newtonsoft.Json;

namespace AppCore.Geo
{
    [System.Serializable]
    public class Coordinate
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }

        public Coordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        /// <summary>
        /// Spherical law of cosines great-circle distance in metres: the degree arc times 60 nm,
        /// times 1.1515 miles, times 1.609344 km, times 1000. Rounding can push the cosine just
        /// above 1 for identical points, so it is capped at 1 to give 0 instead of NaN.
        /// </summary>
        public double DistanceTo(Coordinate c)
        {
			System.Func<double, double> deg2rad = deg => deg * Math.PI / 180.0;
			System.Func<double, double> rad2deg = rad => rad / Math.PI * 180.0;

			double theta = Longitude - c.Longitude;

			//arccos(sin(lat1)·sin(lat2)+cos(lat1)·cos(lat2)·cos(delta)))
			double dist = Math.Sin(deg2rad(Latitude)) * Math.Sin(deg2rad(c.Latitude)) + Math.Cos(deg2rad(Latitude)) * Math.Cos(deg2rad(c.Latitude)) * Math.Cos(deg2rad(theta));

			dist = Math.Acos(Math.Min(dist, 1));
			dist = rad2deg(dist);
			dist = dist * 60 * 1.1515;

			dist *= 1.609344;
			dist *= 1000;

            return dist;
        }

        public override string ToString()
        {
            return $"[Coordinate: Latidute={Latitude}, Longitude={Longitude}]";
        }
    }
}
