// Stand-in for the macOS CoreAnimation framework (Xamarin.Mac binding): plain, keeps state, animates nothing.
using System;
using System.Collections.Generic;
using CoreGraphics;
using CoreImage;
using Foundation;

namespace CoreAnimation
{
	public class CALayer : NSObject
	{
		readonly Dictionary<string, CAAnimation> animations = new Dictionary<string, CAAnimation> ();
		CGRect bounds;
		CGPoint anchorPoint = new CGPoint (0.5f, 0.5f);
		CGPoint position;

		public CALayer ()
		{
		}

		public CGRect Bounds {
			get => bounds;
			set => bounds = value;
		}

		public CGPoint AnchorPoint {
			get => anchorPoint;
			set => anchorPoint = value;
		}

		public CGPoint Position {
			get => position;
			set => position = value;
		}

		/// <summary>
		/// The getter ignores AffineTransform; in CoreAnimation the frame bounds the transformed
		/// layer.
		/// </summary>
		public CGRect Frame {
			get => new CGRect (position.X - bounds.Width * anchorPoint.X, position.Y - bounds.Height * anchorPoint.Y, bounds.Width, bounds.Height);
			set {
				bounds = new CGRect (bounds.X, bounds.Y, value.Width, value.Height);
				position = new CGPoint (value.X + value.Width * anchorPoint.X, value.Y + value.Height * anchorPoint.Y);
			}
		}

		public CGColor BackgroundColor { get; set; }
		public CGColor BorderColor { get; set; }
		public nfloat BorderWidth { get; set; }
		public nfloat CornerRadius { get; set; }
		public bool MasksToBounds { get; set; }
		public bool NeedsDisplayOnBoundsChange { get; set; }
		public CGAffineTransform AffineTransform { get; set; } = CGAffineTransform.MakeIdentity ();
		public CIFilter [] BackgroundFilters { get; set; }
		public bool NeedsDisplay { get; private set; }

		public void SetNeedsDisplay ()
		{
			NeedsDisplay = true;
		}

		public void AddAnimation (CAAnimation animation, string key)
		{
			animations [key ?? string.Empty] = animation;
		}

		public CAAnimation AnimationForKey (string key)
		{
			return animations.TryGetValue (key, out var a) ? a : null;
		}

		public void RemoveAnimation (string key)
		{
			animations.Remove (key);
		}
	}

	public class CAMediaTimingFunction : NSObject
	{
		public static readonly NSString Linear = new NSString ("linear");

		CAMediaTimingFunction (string name)
		{
			Name = name;
		}

		public string Name { get; }

		public static CAMediaTimingFunction FromName (NSString name)
		{
			return new CAMediaTimingFunction (name);
		}
	}

	public class CAAnimation : NSObject
	{
		public double Duration { get; set; }
		public float RepeatCount { get; set; }
		public bool RemovedOnCompletion { get; set; } = true;
		public CAMediaTimingFunction TimingFunction { get; set; }
	}

	public class CAPropertyAnimation : CAAnimation
	{
		public string KeyPath { get; set; }
	}

	public class CABasicAnimation : CAPropertyAnimation
	{
		public NSObject From { get; set; }
		public NSObject To { get; set; }
	}
}
