using CoreGraphics;
using AppKit;
using CoreImage;
using Foundation;
using Util;

namespace View
{
    [Register("BlurView")]
    public class BlurView : NSView
    {
        public BlurView()
        {
            Initialize();
        }

        /// <summary>
        /// Views decoded from a nib are set up in AwakeFromNib, not here.
        /// </summary>
        public BlurView(NSCoder coder) : base(coder)
        {
        }

        public BlurView(System.IntPtr handle) : base(handle)
        {
        }

        public BlurView(CGRect frameRect) : base(frameRect)
        {
            Initialize();
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            Initialize();
        }

        void Initialize()
        {
            WantsLayer = true;

            // Older systems get a flat half-transparent black layer instead of background filters.
            if (VersionHelper.IsElCapitanOrHigher())
            {
                // this is the less efficient approach, but it blurs a bit better
                Layer.BackgroundColor = NSColor.Clear.CGColor;
                // Keeps the blurred edges from bleeding past the view.
                Layer.MasksToBounds = true;

                // this makes it take a snapshot of what was actually behind the view
                LayerUsesCoreImageFilters = true;

                // this is key, it makes it redraw every time the background changes
                Layer.NeedsDisplayOnBoundsChange = true;

                var saturationFilter = CIFilter.FromName("CIColorControls");
                saturationFilter.SetDefaults();
                saturationFilter.SetValueForKey(NSNumber.FromNFloat(2.0f), new NSString("inputSaturation"));

                var blurFilter = CIFilter.FromName("CIGaussianBlur");
                blurFilter.SetDefaults();
                blurFilter.SetValueForKey(NSNumber.FromNFloat(2.0f), new NSString("inputRadius"));

                // Filters apply in array order: saturation is boosted to 2 first, then a Gaussian
                // blur of radius 2 is applied.
                Layer.BackgroundFilters = new CIFilter[] { saturationFilter, blurFilter };
            }
            else
            {
                Layer.BackgroundColor = NSColor.Black.ColorWithAlphaComponent(0.5f).CGColor;
            }
        }

    }
}
