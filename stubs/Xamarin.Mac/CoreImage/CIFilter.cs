// Stand-in for the macOS CoreImage framework (Xamarin.Mac binding): plain, keeps the filter values, renders nothing.
using System.Collections.Generic;
using Foundation;

namespace CoreImage
{
	public class CIFilter : NSObject
	{
		readonly Dictionary<string, NSObject> values = new Dictionary<string, NSObject> ();

		protected CIFilter (string name)
		{
			Name = name;
		}

		public string Name { get; }

		public static CIFilter FromName (string filterName)
		{
			switch (filterName) {
			case "CIColorControls":
				return new CIColorControls ();
			case "CIGaussianBlur":
				return new CIGaussianBlur ();
			// An unknown name gives a plain CIFilter with that name in this stub, whereas
			// CoreImage returns null for a filter name it does not know.
			default:
				return new CIFilter (filterName);
			}
		}

		public virtual void SetDefaults ()
		{
		}

		public void SetValueForKey (NSObject value, NSString key)
		{
			values [key] = value;
		}

		public NSObject ValueForKey (NSString key)
		{
			return values.TryGetValue (key, out var v) ? v : null;
		}
	}

	public class CIColorControls : CIFilter
	{
		public CIColorControls () : base ("CIColorControls")
		{
		}

		public override void SetDefaults ()
		{
			SetValueForKey (NSNumber.FromFloat (0), new NSString ("inputBrightness"));
			SetValueForKey (NSNumber.FromFloat (1), new NSString ("inputSaturation"));
			SetValueForKey (NSNumber.FromFloat (1), new NSString ("inputContrast"));
		}
	}

	public class CIGaussianBlur : CIFilter
	{
		public CIGaussianBlur () : base ("CIGaussianBlur")
		{
		}

		public override void SetDefaults ()
		{
			SetValueForKey (NSNumber.FromFloat (10), new NSString ("inputRadius"));
		}
	}
}
