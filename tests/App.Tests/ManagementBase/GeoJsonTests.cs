/*
 * Reads a GeoJSON feature collection holding a feature with a null geometry and properties, and a
 * polygon whose rings are nested coordinate arrays.
 */
using ManagementBase.GeoJson;
using Newtonsoft.Json;
using Xunit;

namespace App.Tests.Management
{
    public class GeoJsonTests
    {
        [Fact]
        public void ACollectionReadsAFeatureWithoutGeometryAndAPolygonWithItsRings()
        {
            var features = JsonConvert.DeserializeObject<GeoJsonFeatureCollection>(@"{ ""type"": ""FeatureCollection"", ""features"": [
                { ""type"": ""Feature"", ""geometry"": null, ""properties"": { ""name"": ""Weide 1"" } },
                { ""type"": ""Feature"", ""geometry"": { ""type"": ""Polygon"", ""coordinates"": [[[7.6, 52.0], [7.61, 52.0], [7.61, 52.01]]] } } ] }").features;
            Assert.Null(features[0].geometry);
            Assert.Equal("Weide 1", features[0].properties["name"]);
            // Positions are longitude then latitude, so [0][2][1] is the latitude of the third
            // point of the outer ring: 52.01.
            Assert.Equal(52.01, ((GeoJsonPolygon)features[1].geometry).coordinates[0][2][1]);
        }
    }
}
