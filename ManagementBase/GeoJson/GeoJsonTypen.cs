/*
 * Maps GeoJSON objects to classes that share a type field. When a feature's geometry is read, the
 * converter loads the JSON object, picks Point, Polygon or the plain base class from its type
 * value, and fills that instance through the serializer, so callers can test the runtime type.
 * Writing uses default serialization because CanWrite is false.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ManagementBase.GeoJson
{
    public class GeoJsonPoint : GeoJsonBase
    {
        // GeoPoint: [longitude, latitude]
        public double[] coordinates;
    }

    public class GeoJsonPolygon : GeoJsonBase
    {
        // Outer rings (/lists): [longitude, latitude]
        // All polygons have at least one "ring", the outer ring
        // Each additional ring defines an "inner borded"
        public double[][][] coordinates;
    }

    internal class GeoJsonConverter : JsonConverter
    {
        /// <summary>
        /// Returning false makes Json.NET write geometry with its default serializer, so WriteJson
        /// is never reached.
        /// </summary>
        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new System.NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
        {
            GeoJsonBase item = null;
            // A null geometry, which the format allows, stays null.
            if (reader.TokenType == JsonToken.Null)
                return null;
            JObject jObject = JObject.Load(reader);

            // Any other value, such as LineString, yields a bare GeoJsonBase, so only its type
            // field is kept.
            switch (jObject["type"].Value<string>())
            {
                case "Point":
                    item = new GeoJsonPoint();
                    break;
                case "Polygon":
                    item = new GeoJsonPolygon();
                    break;
                default:
                    item = new GeoJsonBase();
                    break;
            }

            // Populate fills the instance chosen above from a new reader over the already loaded
            // object.
            serializer.Populate(jObject.CreateReader(), item);

            return item;
        }

        public override bool CanConvert(System.Type objectType) => objectType == typeof(GeoJsonBase);

    }

    public class GeoJsonFeature : GeoJsonBase
    {
        [JsonConverter(typeof(GeoJsonConverter))]
        public GeoJsonBase geometry;

        public Dictionary<string, object> properties;
    }

    public class GeoJsonBase
    {
        public string type;
    }

    public class GeoJsonFeatureCollection : GeoJsonBase
    {
        public List<GeoJsonFeature> features;
    }
}
