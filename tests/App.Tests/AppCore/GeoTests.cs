using System.Collections.Generic;
using AppCore.Geo;
using Xunit;

namespace App.Tests.AppCore
{
    /// <summary>The polygons and boxes that the map's plugins place and frame the fields with.</summary>
    public class GeoTests
    {
        static List<Coordinate> Ring(double south, double west, double north, double east) => new List<Coordinate> {
            new Coordinate(south, west), new Coordinate(south, east), new Coordinate(north, east), new Coordinate(north, west) };

        [Fact]
        public void TheBoundingBoxMeasuresNorthSouthAndEastWestAndOnePointHasNoExtent()
        {
            // 0.01° north-south is about 1.1 km; 0.1° east-west at 52° about 6.9 km.
            var box = new Polygon(Ring(52.00, 7.60, 52.01, 7.70)).BoundingBox;
            Assert.InRange(box.Width, 1100, 1130);
            Assert.InRange(box.Height, 6800, 6900);

            // On this latitude the cosine of a zero distance rounds above 1.
            var merged = Box.Merge(new[] { new Box(new Coordinate(52.6, 7.6), 10, 10) });
            Assert.Equal(0, merged.Width);
            Assert.Equal(0, merged.Height);
        }

        [Fact]
        public void APointInAHoleIsOutsideThePolygon()
        {
            var field = new Polygon(Ring(52.00, 7.60, 52.01, 7.62), Ring(52.004, 7.605, 52.006, 7.61));
            Assert.True(field.Contains(new Coordinate(52.002, 7.615)));
            Assert.False(field.Contains(new Coordinate(52.005, 7.607)));
            Assert.False(field.Contains(new Coordinate(52.02, 7.615)));
        }
    }
}
