// Stand-in for the macOS Foundation framework (Xamarin.Mac binding): plain, keeps the matrix, applies it to nothing.
using System;
using CoreGraphics;

namespace Foundation
{
	[Register ("NSAffineTransform", true)]
	public class NSAffineTransform : NSObject
	{
		public CGAffineTransform TransformStruct { get; set; } = CGAffineTransform.MakeIdentity ();

		public void Scale (nfloat scaleX, nfloat scaleY)
		{
			TransformStruct = CGAffineTransform.Multiply (new CGAffineTransform (scaleX, 0, 0, scaleY, 0, 0), TransformStruct);
		}

		public void Translate (nfloat deltaX, nfloat deltaY)
		{
			TransformStruct = CGAffineTransform.Multiply (CGAffineTransform.MakeTranslation (deltaX, deltaY), TransformStruct);
		}

		public void Concat ()
		{
		}
	}
}
