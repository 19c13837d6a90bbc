// Stand-in for the macOS CoreText framework (Xamarin.Mac binding): plain, keeps the font description.
using System;
using Foundation;

namespace CoreText
{
	[Flags]
	public enum CTFontSymbolicTraits : uint
	{
		None = 0,
		Italic = 1 << 0,
		Bold = 1 << 1,
	}

	public class CTFont : NSObject
	{
		public CTFont (string name, nfloat size)
		{
			FamilyName = name;
			Size = size;
		}

		public string FamilyName { get; }
		public nfloat Size { get; }
		public CTFontSymbolicTraits SymbolicTraits { get; private set; }

		public CTFont WithSymbolicTraits (nfloat size, CTFontSymbolicTraits symTraitValue, CTFontSymbolicTraits symTraitMask)
		{
			// Never null here, whereas CoreText gives null when no face has those traits.
			return new CTFont (FamilyName, size == 0 ? Size : size) { SymbolicTraits = (SymbolicTraits & ~symTraitMask) | (symTraitValue & symTraitMask) };
		}
	}

	public class CTStringAttributes
	{
		public CTFont Font { get; set; }
	}
}
