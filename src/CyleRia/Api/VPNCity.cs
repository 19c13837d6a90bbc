/*
 * Holds one VPN city as read from JSON, mapping lowercase JSON keys onto its properties. Further
 * values are derived from those properties on every read. The comma-separated LatLong string is
 * parsed into latitude and longitude, and the country code is turned into a country name and an
 * initial-letter abbreviation. The region gives a host name. MeetsSearchCriteria matches a search
 * term against these fields, using stricter prefix matching for short terms.
 */
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Utilizr;
using Utilizr.Info;
using Utilizr.Geo;

namespace CyleRia.Api
{
    public class VPNCity
    {
        public VPNCity()
        {

        }

        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "latLong")]
        public string LatLong { get; set; }

        [JsonProperty(PropertyName = "country")]
        public string CountryCode { get; set; }

        [JsonProperty(PropertyName = "region")]
        public string Region { get; set; }

        [JsonProperty(PropertyName = "continent")]
        public string Continent { get; set; }

        [JsonProperty(PropertyName = "isSuper")]
        public bool IsSuper { get; set; }

        public string CountryName { get { return CountryCodeConverter.CodeToCountry(CountryCode); } }
        public GeoCoordinate GeoCoordinate { get { return new GeoCoordinate(this.Latitude, this.Longditude); } }
        /// <summary>
        /// Each read splits and parses LatLong again, with index 0 as latitude and index 1 as
        /// longitude, so "51.5,-0.12" gives Latitude 51.5 and Longditude -0.12.
        /// </summary>
        public double Longditude { get { return GetGeoStringVals(this.LatLong)[1]; } }
        public double Latitude { get { return GetGeoStringVals(this.LatLong)[0]; } }

        /// <summary>
        /// Both values are zero when the string is null, empty or has no comma. A part that fails
        /// invariant-culture parsing also becomes zero, so "abc,10" gives {0, 10}.
        /// </summary>
        private double[] GetGeoStringVals(string geoString)
        {
            var ret = new double[] { 0, 0 };
            if(geoString.IsNullOrEmpty() || !geoString.Contains(",")) { return new double[] { 0.0, 0.0 }; }
            var vals = geoString.Split(new char[]{','}).Take(2).ToArray();
            for (int i = 0; i < 2; i++)
            {
                double d = 0;
                double.TryParse(vals[i], NumberStyles.Float, CultureInfo.InvariantCulture, out d);
                ret[i] = d;
            }
            return ret;
        }

        [JsonIgnore]
        public string Hostname
        {
            get
            {
                // Any super- prefix is removed first and is added back only when IsSuper is set.
                // So Region "super-Paris" with IsSuper false still yields a lowercase host
                // beginning "paris.".
                var reg = Region.Replace("super-", string.Empty);                
                if (this.IsSuper)
                    return string.Format("super-{0}.vpnnodes.example", reg).ToLower();
                //else regular
                return string.Format("{0}.vpnnodes.example", reg).ToLower();
            }
        }

        public string CountryNameAbreviation
        {
            get
            {
                // Takes the first letter of each space-separated word, so "United Kingdom" gives
                // "UK", while a one-word name gives an empty string.
                string[] countryNames = CountryName.Split(' ');
                if (countryNames.Length < 2)
                    return string.Empty;
                string abbreviation = string.Empty;
                foreach (string s in countryNames)
                {
                    abbreviation += s[0]; 
                }
                return abbreviation;
            }
        }

        public bool MeetsSearchCriteria(string searchCriteria)
        {
            // An empty term matches every city. Terms of one or two characters must prefix a
            // field. Longer terms may appear anywhere in the region, country name or city name,
            // but must still prefix the code or the abbreviation.
            if (searchCriteria.Length == 0)
                return true;
            if (searchCriteria.Length <= 2)
                return CountryCode.StartsWith(searchCriteria, StringComparison.InvariantCultureIgnoreCase)
                       || Region.StartsWith(searchCriteria, StringComparison.CurrentCultureIgnoreCase)
                       || CountryName.StartsWith(searchCriteria, StringComparison.CurrentCultureIgnoreCase)
                       || Name.StartsWith(searchCriteria, StringComparison.InvariantCultureIgnoreCase)
                       || CountryNameAbreviation.StartsWith(searchCriteria, StringComparison.InvariantCultureIgnoreCase);
            if(searchCriteria.Length >= 3)
                return CountryCode.StartsWith(searchCriteria, StringComparison.InvariantCultureIgnoreCase) 
                       || Region.IndexOf(searchCriteria, StringComparison.InvariantCultureIgnoreCase) != -1
                       || CountryName.IndexOf(searchCriteria, StringComparison.InvariantCultureIgnoreCase) != -1
                       || Name.IndexOf(searchCriteria, StringComparison.InvariantCultureIgnoreCase) != -1
                       || CountryNameAbreviation.StartsWith(searchCriteria, StringComparison.InvariantCultureIgnoreCase);
            return false;
        }

    }
}
