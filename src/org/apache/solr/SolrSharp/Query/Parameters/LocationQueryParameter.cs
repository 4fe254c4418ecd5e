using System.Globalization;
using System.Web;

namespace org.apache.solr.SolrSharp.Query.Parameters
{
    /// <summary>
    /// A spatial clause on a location field: a point, a circle around a point (geofilt, or bbox
    /// for its bounding box) or a latitude/longitude box. Made with asRequestParameters it renders
    /// the spatial request parameters (sfield, pt, d and the {!geofilt} filter) instead.
    /// </summary>
    public class LocationQueryParameter
    {
        private readonly string field;
        private readonly string point;
        private readonly string minPoint;
        private readonly string maxPoint;
        private readonly int diameter;
        private readonly bool geoFilter;
        private readonly bool asRequestParameters;

        /// <summary>
        /// The point lat,lon; with a diameter, the circle of that diameter around it.
        /// </summary>
        public LocationQueryParameter(string field, string lat, string lon, int diameter, bool geoFilter)
            : this(field, lat, lon, diameter, geoFilter, false)
        {
        }

        /// <summary>
        /// As above; with asRequestParameters, rendered as request parameters.
        /// </summary>
        public LocationQueryParameter(string field, string lat, string lon, int diameter, bool geoFilter, bool asRequestParameters)
        {
            this.field = field;
            this.point = lat + "," + lon;
            this.diameter = diameter;
            this.geoFilter = geoFilter;
            this.asRequestParameters = asRequestParameters;
        }

        /// <summary>
        /// The box between the two latitudes and the two longitudes.
        /// </summary>
        public LocationQueryParameter(string field, string minLat, string maxLat, string minLon, string maxLon)
        {
            this.field = field;
            this.minPoint = minLat + "," + minLon;
            this.maxPoint = maxLat + "," + maxLon;
        }

        /// <summary>
        /// Query text: "field:[minLat,minLon TO maxLat,maxLon]", "field:"lat,lon"" or
        /// "{!geofilt|bbox sfield=field pt=lat,lon d=radius}". With asRequestParameters:
        /// "sfield=field&amp;pt=lat,lon[&amp;d=radius&amp;fq={!geofilt|bbox}]" (encoded).
        /// </summary>
        public override string ToString()
        {
            if (minPoint != null)
            {
                return string.Format("{0}:[{1} TO {2}]", field, minPoint, maxPoint);
            }
            string radius = (diameter / 2.0).ToString(CultureInfo.InvariantCulture);
            string filter = geoFilter ? "geofilt" : "bbox";
            if (asRequestParameters)
            {
                string parameters = "sfield=" + HttpUtility.UrlEncode(field) + "&pt=" + HttpUtility.UrlEncode(point);
                if (diameter > 0)
                {
                    parameters += "&d=" + radius + "&fq=" + HttpUtility.UrlEncode("{!" + filter + "}");
                }
                return parameters;
            }
            if (diameter > 0)
            {
                return string.Format("{{!{0} sfield={1} pt={2} d={3}}}", filter, field, point, radius);
            }
            return string.Format("{0}:\"{1}\"", field, point);
        }
    }
}
