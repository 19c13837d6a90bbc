// Stand-in for the macOS CoreGraphics framework (Xamarin.Mac binding): plain, keeps state, draws nothing.
using System;

namespace CoreGraphics
{
	public class CGColor : IDisposable
	{
		public CGColor (nfloat red, nfloat green, nfloat blue, nfloat alpha)
		{
			Components = new [] { red, green, blue, alpha };
		}

		public CGColor (nfloat gray, nfloat alpha)
		{
			Components = new [] { gray, alpha };
		}

		public nfloat [] Components { get; }

		public nfloat Alpha => Components [Components.Length - 1];

		public void Dispose ()
		{
		}
	}

	public class CGContext : IDisposable
	{
		public nfloat LineWidth { get; private set; } = 1;

		/// <summary>
		/// TranslateCTM and RotateCTM are empty in this stub and keep no transform, whereas
		/// CoreGraphics changes the context's current matrix for all later drawing.
		/// </summary>
		public void TranslateCTM (nfloat tx, nfloat ty)
		{
		}

		public void RotateCTM (nfloat angle)
		{
		}

		public void SetLineWidth (nfloat w)
		{
			LineWidth = w;
		}

		public void AddEllipseInRect (CGRect rect)
		{
		}

		public void AddArc (nfloat x, nfloat y, nfloat radius, nfloat startAngle, nfloat endAngle, bool clockwise)
		{
		}

		public void StrokePath ()
		{
		}

		public void Dispose ()
		{
		}
	}

	public struct CGAffineTransform
	{
		public nfloat xx, yx, xy, yy, x0, y0;

		public CGAffineTransform (nfloat xx, nfloat yx, nfloat xy, nfloat yy, nfloat x0, nfloat y0)
		{
			this.xx = xx;
			this.yx = yx;
			this.xy = xy;
			this.yy = yy;
			this.x0 = x0;
			this.y0 = y0;
		}

		public static CGAffineTransform MakeIdentity () => new CGAffineTransform (1, 0, 0, 1, 0, 0);

		public static CGAffineTransform MakeTranslation (nfloat tx, nfloat ty) => new CGAffineTransform (1, 0, 0, 1, tx, ty);

		public static CGAffineTransform MakeRotation (nfloat angle)
		{
			var c = (nfloat) Math.Cos (angle);
			var s = (nfloat) Math.Sin (angle);
			return new CGAffineTransform (c, s, -s, c, 0, 0);
		}

		public static CGAffineTransform Multiply (CGAffineTransform a, CGAffineTransform b)
		{
			return new CGAffineTransform (
				a.xx * b.xx + a.yx * b.xy, a.xx * b.yx + a.yx * b.yy,
				a.xy * b.xx + a.yy * b.xy, a.xy * b.yx + a.yy * b.yy,
				a.x0 * b.xx + a.y0 * b.xy + b.x0, a.x0 * b.yx + a.y0 * b.yy + b.y0);
		}
	}
}
