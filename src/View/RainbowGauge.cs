/*
 * A fixed-size gauge made of a background image and a 130pt needle image. The needle's layer is
 * rotated according to WarningLevel. Changing WarningLevel only marks the view as needing layout,
 * and the rotation itself is applied in Layout. Initialize runs from the parameterless constructor
 * or from AwakeFromNib, and it must have run before Layout, which uses Needle.
 */
using System;
using CoreGraphics;
using AppKit;
using Extensions;
using Util;
using CoreImage;
using Foundation;

namespace View
{
    [Register("RainbowGauge")]
    public class RainbowGauge : NSView
    {
        private NSImageView Background;
        private NSImageView Needle;

        /// <summary>
        /// The initial level is High, so the needle shows the High rotation until the level is
        /// changed.
        /// </summary>
        private WarningState _WarningLevel = WarningState.High;

        public RainbowGauge()
        {
            Initialize();
        }

        public RainbowGauge(NSCoder coder) : base(coder)
        { }

        public RainbowGauge(IntPtr handle) : base(handle)
        { }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            Initialize();
        }

        private void Initialize()
        {
            WantsLayer = true;

            var size = 130;

            // The needle is centred horizontally, sized 130 by 130, and placed 6pt from the top.
            // The background is added after it, so the background sits above the needle in the
            // subview order.
            Needle = new NSImageView { WantsLayer = true };
            AddSubview(Needle);
            Needle.BuildConstraint().H().Center(null, 0).Width(size).V().Height(size).TopSpace(6).Build();
            Needle.Image = NSImage.ImageNamed("rainbow_needle");

            Background = new NSImageView{ WantsLayer = false };
            AddSubview(Background);
            Background.BuildConstraint().FillParentAndBuild();
            Background.Image = NSImage.ImageNamed("rainbow_gauge");
        }

        /// <summary>
        /// A Rotation Transform for Layer.
        /// </summary>
        /// <returns>The transform.</returns>
        private CGAffineTransform RotationTransform()
        {
            // Ok gives the largest rotation, Warning and High give smaller ones, and Severe or any
            // other value leaves the needle unrotated.
            switch (WarningLevel)
            {
                case WarningState.Ok:
                    return CGAffineTransform.MakeRotation(2.921681167838508f);
                case WarningState.Warning:
                    return CGAffineTransform.MakeRotation(1.9163715186897738f);
                case WarningState.High:
                    return CGAffineTransform.MakeRotation(1.0053096491487339f);
                case WarningState.Severe:
                    return CGAffineTransform.MakeIdentity();
                default:
                    return CGAffineTransform.MakeIdentity();
            }
        }

        /// <summary>
        /// The needle is set to rotate about the centre point (0.5, 0.5) before its transform is
        /// replaced. Because this runs on every layout pass, the rotation is reapplied after
        /// constraints move the needle.
        /// </summary>
        public override void Layout()
        {
            base.Layout();
            Needle.FixAnchorPoint(new CGPoint(.5f, .5f));
            Needle.Layer.AffineTransform = RotationTransform();
        }

        public WarningState WarningLevel
        { 
            get
            {
                return _WarningLevel;
            }
            set
            {
                _WarningLevel = value;
                NeedsLayout = true;
            }
        }

        /// <summary>
        /// Reports 188 by 105 to Auto Layout regardless of the images' sizes.
        /// </summary>
        public override CGSize IntrinsicContentSize
        {
            get
            {
                return new CGSize(188, 105);
            }
        }
    }
}
