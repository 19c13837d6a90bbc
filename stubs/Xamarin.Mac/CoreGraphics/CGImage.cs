// Stand-in for the macOS CoreGraphics framework (Xamarin.Mac binding): plain, holds no pixels.
using System;

namespace CoreGraphics
{
	public class CGImage : IDisposable
	{
		public void Dispose ()
		{
		}
	}
}
