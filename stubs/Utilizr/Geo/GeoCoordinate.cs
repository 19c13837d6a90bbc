// Stands in for the maker's Utilizr library: a point on the earth.
namespace Utilizr.Geo
{
	public class GeoCoordinate
	{
		public GeoCoordinate(double latitude, double longitude)
		{
			Latitude = latitude;
			Longitude = longitude;
		}

		public double Latitude { get; }
		public double Longitude { get; }
	}
}
