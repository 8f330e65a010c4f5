/*
 * Represents an area as an outer ring of coordinates plus optional hole rings, and answers whether
 * a point lies in it. The bounding box is computed from the outer ring on first request and then
 * cached. Containment runs a crossing test along the point's meridian on the outer ring. It then
 * rejects points that the same test, run on each hole wrapped as its own Polygon, places inside a
 * hole.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace AppCore.Geo
{
    [System.Serializable]
    public class Polygon
    {
        /// <summary>
        /// Cache filled by BoundingBox on first read; later edits to Coordinates do not update it.
        /// </summary>
        Box boundingBox;

        public List<Coordinate> Coordinates { get; set; }
        public List<List<Coordinate>> Holes { get; set; }

        /// <summary>
        /// The first list is the outer ring and every further list a hole; calling with no lists
        /// throws IndexOutOfRangeException.
        /// </summary>
        public Polygon(params List<Coordinate>[] coordinates)
        {
            Coordinates = coordinates[0];
            Holes = coordinates.Skip(1).ToList();
        }

        public Box BoundingBox
        {
            get
            {
                if (boundingBox == null)
                {
                    // An empty outer ring makes Min and Max throw InvalidOperationException.
                    var minLatitude = Coordinates.Min((c) => c.Latitude);
                    var minLongitude = Coordinates.Min((c) => c.Longitude);

                    var maxLatitude = Coordinates.Max((c) => c.Latitude);
                    var maxLongitude = Coordinates.Max((c) => c.Longitude);

					var center = new Coordinate(minLatitude + ((maxLatitude - minLatitude) / 2.0), minLongitude + ((maxLongitude - minLongitude) / 2.0));
                    var corner = new Coordinate(minLatitude, minLongitude);
					// Width is measured along the western edge (north–south), and Height along the
					// northern edge (east–west, from the north-east corner to the north-west
					// corner).
					var oppositeCorner = new Coordinate(maxLatitude, maxLongitude);


                    //Breite und Höhe des BoundingBox wird in Metern angegeben.
					boundingBox = new Box(center, checked((int)corner.DistanceTo(new Coordinate(maxLatitude, minLongitude))), checked((int)oppositeCorner.DistanceTo(new Coordinate(maxLatitude, minLongitude))));
                }

                return boundingBox;
            }
        }

		/// <summary>
		/// Gibt true zurück, wenn sich die Koordinate innerhalb der Collectoren eines Feldes befindet
		/// http://stackoverflow.com/a/387411
		/// </summary>
		public bool Contains(Coordinate location)
        {
            // Ray-crossing test: each edge runs from the previous vertex j to the current vertex
            // i, starting with the closing edge from the last vertex. Every edge that crosses the
            // point's longitude north of the point flips c, so an odd count means inside.
            var j = Coordinates.Last();
            bool c = false;
            double delta = location.Longitude;

            foreach (var i in Coordinates)
            {
                var iLon = i.Longitude;
                var jLon = j.Longitude;
                var deltaY = iLon - jLon;

                // An edge spanning more than 180° of longitude is taken to cross the antimeridian,
                // and both ends are shifted by 360° to the point's side. Example: j at 170, i at
                // −170 and the point at 175 give iLon 190 and deltaY 20.
                if (Math.Abs(deltaY) > 180)
                {
                    if (delta > 0)
                    {
                        while (iLon < 0)
                        {
                            iLon += 360;
                        }

                        while (jLon < 0)
                        {
                            jLon += 360;
                        }

                    }
                    else
                    {
                        while (iLon > 0)
                        {
                            iLon -= 360;
                        }

                        while (jLon > 0)
                        {
                            jLon -= 360;
                        }
                    }

                    deltaY = iLon - jLon;
                }

                // Mixing <= with > means an edge whose ends share one longitude never passes, so
                // deltaY is never zero in the division below.
                if ((jLon <= delta && iLon > delta) || (jLon >= delta && iLon < delta))
                {
                    var m = (i.Latitude - j.Latitude) / deltaY;
                    var lat = j.Latitude + (delta - jLon) * m;

                    if (lat > location.Latitude)
                    {
                        c = !c;
                    }
                }

                j = i;
            }

            // A point inside a hole lies outside the polygon.
            return c && !Holes.Any(hole => new Polygon(hole).Contains(location));
        }




    }
}
