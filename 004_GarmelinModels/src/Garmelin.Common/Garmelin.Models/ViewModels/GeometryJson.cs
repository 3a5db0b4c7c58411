/*
 * Mirrors a GeoJSON feature as typed objects. The lower-case property names match the GeoJSON
 * member names, so serializing by property name yields the standard keys.
 */
using Microsoft.AspNetCore.Components;
using System.Collections.Generic;

namespace Garmelin.Models.ViewModels
{
    public class GeoJson
    {
        public string type { get; set; }
        public geometry geometry { get; set; }
        public property properties { get; set; }

        public GeoJson() { }
    }

    public class geometry
    {
        public GeometryType type { get; set; }
        /// <summary>
        /// A flat list holds a single position such as a Point, in the GeoJSON order of longitude
        /// first.
        /// </summary>
        public List<double> coordinates { get; set; }

        public geometry() { }
    }

    public class property
    {
        public string name { get; set; }

        public property() { }
    }
}
