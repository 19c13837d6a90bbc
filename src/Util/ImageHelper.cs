/*
 * Extension methods on NSImage tint an image, flip it vertically, or wrap it as a nine-part
 * stretchable image, and two AppKit C functions are reached through P/Invoke. ToStretchableImage
 * builds a StretchableImage from the source's TIFF data and cap insets. When drawn, that image
 * cuts itself once into nine slices and passes them to DrawNinePartImage to fill the target rect.
 * A slicing flag makes its Draw overrides fall back to plain base drawing while the image is
 * cutting its own slices. The full Draw overload also caches the composited result for the last
 * destination size.
 */
namespace Util
{
    using System;

    using AppKit;
    using CoreGraphics;
    using Foundation;

    using System.Linq;

    public static class ImageHelper
    {
        /// <summary>
        /// Fills the rect with the current fill color in the currently focused context, so a fill
        /// color must be set and focus locked before calling.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("/System/Library/Frameworks/AppKit.framework/AppKit", EntryPoint = "NSRectFillUsingOperation")]
        static extern void NSRectFillUsingOperation(CGRect rect, int op);

        /// <summary>
        /// The nine pieces cross into native code as raw object handles, and IntPtr.Zero stands for
        /// an absent piece.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("/System/Library/Frameworks/AppKit.framework/AppKit", EntryPoint = "NSDrawNinePartImage")]
        static extern void NSDrawNinePartImage(CGRect frame,
                                       IntPtr topLeftCorner,  IntPtr topEdgeFill,  IntPtr topRightCorner,
                                       IntPtr leftEdgeFill,   IntPtr centerFill,   IntPtr rightEdgeFill,
                                       IntPtr bottomLeftCorner, IntPtr bottomEdgeFill, IntPtr bottomRightCorner,
                                       nint op, nfloat alphaFraction, bool flipped);

        /// <summary>
        /// Turns each NSImage into its native handle, with null becoming IntPtr.Zero, and passes
        /// the compositing operation as its integer value.
        /// </summary>
        public static void DrawNinePartImage(CGRect frame,
                                       NSImage topLeftCorner,  NSImage topEdgeFill,  NSImage topRightCorner,
                                       NSImage leftEdgeFill,   NSImage centerFill,   NSImage rightEdgeFill,
                                       NSImage bottomLeftCorner, NSImage bottomEdgeFill, NSImage bottomRightCorner,
                                       NSCompositingOperation op, nfloat alphaFraction, bool flipped)
        {
            NSDrawNinePartImage(frame,
                        topLeftCorner != null ? topLeftCorner.Handle : IntPtr.Zero, topEdgeFill != null ? topEdgeFill.Handle : IntPtr.Zero, topRightCorner != null ? topRightCorner.Handle : IntPtr.Zero,
                        leftEdgeFill != null ? leftEdgeFill.Handle : IntPtr.Zero, centerFill != null ? centerFill.Handle : IntPtr.Zero, rightEdgeFill != null ? rightEdgeFill.Handle : IntPtr.Zero,
                        bottomLeftCorner != null ? bottomLeftCorner.Handle : IntPtr.Zero, bottomEdgeFill != null ? bottomEdgeFill.Handle : IntPtr.Zero, bottomRightCorner != null ? bottomRightCorner.Handle : IntPtr.Zero,
                        (int)op, alphaFraction, flipped);
        }

        /// <summary>
        /// Returns a tinted copy and leaves the source image untouched. With SourceAtop, the color
        /// lands only where the copy already has pixels, so transparent areas stay transparent and
        /// the shape is kept.
        /// </summary>
        public static NSImage TintImage(this NSImage image, NSColor color)
        {
            var ret_img = image.Copy() as NSImage;

            // SetFill and the fill must run between LockFocus and UnlockFocus so that they paint
            // into the copy and not into whatever context was current.
            ret_img.LockFocus();
            color.SetFill();
            NSRectFillUsingOperation(new CGRect(0,0,(float)ret_img.Size.Width, (float)ret_img.Size.Height), (int)NSCompositingOperation.SourceAtop);
            ret_img.UnlockFocus();

            return ret_img;
        }

        /// <summary>
        /// Draws the original into a blank canvas of the same size through a mirroring transform.
        /// The translation is applied in the scaled space, so with height 100, y=0 maps to 100 and
        /// y=100 maps to 0, and the drawing stays inside the canvas.
        /// </summary>
        public static NSImage FlipVertical(this NSImage image)
        {
            var imgCopy = new NSImage(image.Size);
            imgCopy.LockFocus();

            var transform = new NSAffineTransform();
            transform.Scale(1, -1);
            transform.Translate(0, -image.Size.Height);
            // Concat applies the transform to the focused context, which is the new canvas, so
            // only this drawing is mirrored.
            transform.Concat();
            image.Draw(new CoreGraphics.CGRect(0, 0, image.Size.Width, image.Size.Height));

            imgCopy.UnlockFocus();

            return imgCopy;
        }

        /// <summary>
        /// Caps are symmetric: top and bottom both use topCapWidth, and left and right both use
        /// leftCapWidth.
        /// </summary>
        public static NSImage ToStretchableImage(this NSImage image, float leftCapWidth, float topCapWidth)
        {
            var insets = new NSEdgeInsets(topCapWidth, leftCapWidth, topCapWidth, leftCapWidth);
            return new StretchableImage(image, insets);
        }

        class StretchableImage : NSImage
        {
            CGSize cachedImageSize;
            NSImage cachedImage;

            /// <summary>
            /// Builds the new image from the source's TIFF data, so it holds its own representation
            /// with the source's pixels.
            /// </summary>
            public StretchableImage(NSImage img, NSEdgeInsets stretchInsets) : base(img.AsTiff())
            {
                StretchInsets = stretchInsets;
            }

            NSArray _sliceImages;

            /// <summary>
            /// True only while sliceImages is cutting slices; the Draw overrides check it and draw
            /// the plain image instead of nine parts.
            /// </summary>
            bool slicing;
            /// <summary>
            /// Slices are cut on first access and kept. Later changes to StretchInsets do not recut
            /// them.
            /// </summary>
            NSArray sliceImages
            {
                get
                {
                    if (_sliceImages == null)
                    {
                        slicing = true;
                        var left = StretchInsets.Left;
                        var top = StretchInsets.Top;
                        var right = StretchInsets.Right;
                        var bottom = StretchInsets.Bottom;

                        // Size of the stretchable middle. A 30x20 image with left and right 10 and
                        // top and bottom 5 gives a 10x10 middle.
                        var mid = new CGSize(Size.Width - left - right, Size.Height - top - bottom);

                        // Rects use a bottom-left origin, so the top row starts at Height - top.
                        // With Height 20 and top 5, that is y=15.
                        var topLeftImage = sliceFromRect(new CGRect(0, Size.Height - top, left, top));
                        var topMiddleImage = sliceFromRect(new CGRect(left, Size.Height - top, mid.Width, top));
                        var topRightImage = sliceFromRect(new CGRect(Size.Width - right, Size.Height - top, right, top));
                        var leftMiddleImage = sliceFromRect(new CGRect(0, bottom, left, mid.Height));
                        var middle = sliceFromRect(new CGRect(left, bottom, mid.Width, mid.Height));
                        var rightMiddle = sliceFromRect(new CGRect(Size.Width - right, bottom, right, mid.Height));
                        var bottomLeftImage = sliceFromRect(new CGRect(0, 0, left, bottom));
                        var bottomMiddle = sliceFromRect(new CGRect(left, 0, mid.Width, bottom));
                        var bottomRightImage = sliceFromRect(new CGRect(Size.Width - right, 0, right, bottom));

                        // The order is row by row from top-left to bottom-right. The Draw
                        // overrides pass slices[0] to slices[8] in exactly this order to
                        // DrawNinePartImage.
                        _sliceImages = NSArray.FromObjects(new NSObject[]
                        {
                            topLeftImage,
                            topMiddleImage,
                            topRightImage,
                            leftMiddleImage,
                            middle,
                            rightMiddle,
                            bottomLeftImage,
                            bottomMiddle,
                            bottomRightImage
                        });
                        slicing = false;
                    }
                    return _sliceImages;
                }
            }

            public NSEdgeInsets StretchInsets
            {
                get;
                set;
            }

            /// <summary>
            /// Copies the part of this image inside rect into a new image of rect's size, drawn at
            /// its origin. A zero width or height, for example from a zero inset, leaves the slice
            /// empty and undrawn.
            /// </summary>
            NSImage sliceFromRect(CGRect rect)
            {
                var sliceImage = new NSImage(rect.Size);

                if (sliceImage.IsValid)
                {
                    if (rect.Size.Width > 0)
                    {
                        if (rect.Size.Height > 0)
                        {
                            var target = rect;
                            target.Location = CGPoint.Empty; // dest rect always 0,0
                            sliceImage.LockFocus();
                            // This draws this image itself, which is why the slicing flag must
                            // already be set by the caller.
                            DrawInRect(target, rect, NSCompositingOperation.Copy, 1f);
                            sliceImage.UnlockFocus();
                        }
                    }
                }

                return sliceImage;
            }

            /// <summary>
            /// Outside slicing, the source rect, operation, alpha, flip flag and hints are ignored,
            /// and the result is always drawn with SourceOver at full alpha. The nine-part image is
            /// rendered once per destination size and reused.
            /// </summary>
            public override void Draw(CGRect dstSpacePortionRect, CGRect srcSpacePortionRect, NSCompositingOperation op, nfloat requestedAlpha, bool respectContextIsFlipped, NSDictionary hints)
            {
                if (slicing)
                {
                    base.Draw(dstSpacePortionRect, srcSpacePortionRect, op, requestedAlpha, respectContextIsFlipped, hints);
                    return;
                }

                // For example, a first draw at 100x40 builds the cache, a second at 100x40 reuses
                // it, and a draw at 120x40 drops it and rebuilds.
                if (cachedImageSize != dstSpacePortionRect.Size)
                {
                    cachedImage = null;
                    cachedImageSize = dstSpacePortionRect.Size;
                }
                else if (cachedImage != null)
                {
                    // An empty source rect makes AppKit draw the whole cached image.
                    cachedImage.DrawInRect(dstSpacePortionRect, CGRect.Empty, NSCompositingOperation.SourceOver, 1f);
                    return;
                }

                var slices = sliceImages.ToList<NSImage>();

                // Renders the nine parts unflipped into an offscreen image of the destination size
                // at its origin, then keeps it as the cache.
                var image = new NSImage(cachedImageSize);
                image.LockFocus();
                ImageHelper.DrawNinePartImage(new CGRect(CGPoint.Empty, cachedImageSize),
                                      slices[0], slices[1], slices[2],
                                      slices[3], slices[4], slices[5],
                                      slices[6], slices[7], slices[8],
                                      NSCompositingOperation.SourceOver, 1,
                                      false);
                image.UnlockFocus();
                cachedImage = image;
                cachedImage.DrawInRect(dstSpacePortionRect, CGRect.Empty, NSCompositingOperation.SourceOver, 1f);
            }

            /// <summary>
            /// This overload draws the nine parts straight into the current context for rect on
            /// every call, with no cache.
            /// </summary>
            public override void Draw(CGRect rect)
            {
                if (slicing)
                {
                    base.DrawInRect(rect, CGRect.Empty, NSCompositingOperation.SourceOver, 1f);
                    return;
                }

                var slices = sliceImages.ToList<NSImage>();
                ImageHelper.DrawNinePartImage(rect,
                                      slices[0], slices[1], slices[2],
                                      slices[3], slices[4], slices[5],
                                      slices[6], slices[7], slices[8],
                                      NSCompositingOperation.SourceOver, 1,
                                      false);
            }
        }
    }
}
