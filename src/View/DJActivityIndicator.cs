/*
 * Draws a busy indicator of spokes around the view's centre, twelve after Initialize, each spoke
 * with its own colour in finColors. A repeating 0.05-second timer calls updateFrame, which steps a
 * lit position backwards around the ring and fades every spoke by kFadeMultiplier down to the
 * kAlphaWhenStopped floor. It then sets the spoke at that position to the full foreground colour,
 * leaving a fading tail. StopAnimation only requests a fade-out; the timer keeps running until
 * every spoke has settled at the floor. Initialize runs only from the frame constructor and
 * AwakeFromNib.
 */
using System;
using AppKit;
using Foundation;

namespace View {
    [Register("DJActivityIndicator")]
    public class DJActivityIndicator : NSView {
        const float kAlphaWhenStopped = 0.15f;
        const float kFadeMultiplier = 0.85f;
        public bool _isAnimating;
        int position;
        NSMutableArray finColors;
        bool isFadingOut;
        NSTimer animationTimer;
        NSColor foreColor;
        NSColor backColor;

        public DJActivityIndicator (CoreGraphics.CGRect frame) : base (frame) {
            Initialize ();
        }

        public DJActivityIndicator (NSCoder coder) : base (coder) {}

        public DJActivityIndicator (IntPtr handle) : base (handle) {}

        public override void AwakeFromNib () {
            base.AwakeFromNib ();
            Initialize ();
        }

        void Initialize () {
            position = 0;
            int finCount = 12;
            finColors = new NSMutableArray ();
            _isAnimating = false;
            isFadingOut = false;
            foreColor = NSColor.Black;
            backColor = NSColor.Clear;

            for (int i = 0; i < finCount; i++) {
                finColors.Add (foreColor);
            }
        }

        public override void DrawRect (CoreGraphics.CGRect dirtyRect) {
            base.DrawRect (dirtyRect);

            CoreGraphics.CGSize theBounds = this.Bounds.Size;
            nfloat theSize;

            // Spokes are sized from the shorter side of the bounds so the wheel fits inside a
            // non-square view.
            if (theBounds.Width >= theBounds.Height) {
                theSize = theBounds.Height;
            } else {
                theSize = theBounds.Width;
            }

            backColor.Set ();
            NSBezierPath.FillRect (Bounds);

            CoreGraphics.CGContext ctx = NSGraphicsContext.CurrentContext.GraphicsPort;
            // The translate and per-spoke rotations change the context's transform, so the
            // graphics state is saved here and restored once the spokes are drawn.
            NSGraphicsContext.GlobalSaveGraphicsState ();

            // Set starting point of spokes
            ctx.TranslateCTM (this.Bounds.Size.Width / 2, this.Bounds.Size.Height / 2);

            NSBezierPath spoke = new NSBezierPath ();
            nfloat lineWidth = (nfloat)0.0859375f * theSize;
            nfloat lineStart = (nfloat)0.234375f * theSize;
            nfloat lineEnd = (nfloat)0.421875f * theSize;

            spoke.LineWidth = lineWidth;
            spoke.LineCapStyle = NSLineCapStyle.Round;
            spoke.MoveTo (new CoreGraphics.CGPoint (0, lineStart));
            spoke.LineTo (new CoreGraphics.CGPoint (0, lineEnd));

            // One path is stroked once per spoke, and the rotation after each stroke accumulates,
            // turning the context by the same step each time.
            for (nuint i = 0; i < finColors.Count; i++) {
                if (_isAnimating) {
                    finColors.GetItem<NSColor> (i).Set ();

                } else {
                    foreColor.ColorWithAlphaComponent (kAlphaWhenStopped).Set ();
                }

                spoke.Stroke ();
                ctx.RotateCTM ((nfloat)(6.282185f / (float)finColors.Count));
            }

            spoke = null;

            NSGraphicsContext.GlobalRestoreGraphicsState ();
        }

        public void StartAnimation () {
            // A call while animating does nothing, but a call during a fade-out restarts the
            // animation and cancels the fade.
            if (_isAnimating && !isFadingOut){
                return;
            }
            ActuallyStartAnimation ();
        }

        public void StopAnimation () {
            isFadingOut = true;
        }

        /// <summary>
        /// Replaces the foreground colour while keeping each spoke's current alpha, so a running
        /// fade continues in the new colour.
        /// </summary>
        void SetColor (NSColor value) {
            if (foreColor != value) {
                foreColor = null;
                foreColor = value;
                for (nuint i = 0; i < finColors.Count; i++) {
                    nfloat theAlphaComponent = finColors.GetItem<NSColor> (i).AlphaComponent;
                    finColors.ReplaceObject ((nint)i, foreColor.ColorWithAlphaComponent (theAlphaComponent));
                }

                NeedsDisplay = true;
            }
        }

        void setBackgroundColor (NSColor value) {
            if (backColor != value) {
                backColor = null;
                backColor = value;

                NeedsDisplay = true;
            }
        }

        void updateFrame (NSTimer timer) {

            // Update Position
            if (position > 0) {
                position--;
            } else {
                position = (int) finColors.Count - 1;
            }

            nfloat minAlpha = (nfloat) kAlphaWhenStopped;
            // Update Fin Colors
            for (int i = 0; i < (int)finColors.Count; i++) {
                // A spoke at alpha 1.0 becomes 0.85, then 0.7225, and so on, reaching the 0.15
                // floor after 12 ticks, about 0.6 seconds.
                nfloat fadedAlpha = finColors.GetItem<NSColor> ((nuint)i).AlphaComponent * (nfloat)kFadeMultiplier;

                if (fadedAlpha < minAlpha) {
                    fadedAlpha = minAlpha;
                }

                finColors.ReplaceObject (i, foreColor.ColorWithAlphaComponent (fadedAlpha));
            }

            if (isFadingOut) {
                bool fadedOut = true;
                for (nuint i = 0; i < finColors.Count; i++) {
                    // The fade counts as done only when every spoke is within 0.01 of the floor,
                    // so a spoke lit just before StopAnimation needs about 12 more ticks.
                    if (Math.Abs (finColors.GetItem<NSColor> (i).AlphaComponent - minAlpha) > 0.01) {
                        fadedOut = false;
                        break;
                    }
                }

                if (fadedOut) {
                    ActuallyStopAnimation ();
                }
            } else {
                // During a fade-out no spoke is relit, which lets all of them sink to the floor.
                finColors.ReplaceObject (position, foreColor);
            }

            NeedsDisplay = true;

        }

        void ActuallyStartAnimation () {
            // Stopping first invalidates any existing timer, so a restart never leaves two timers
            // driving updateFrame.
            ActuallyStopAnimation ();
            _isAnimating = true;
            isFadingOut = false;
            position = 1;
            animationTimer = NSTimer.CreateRepeatingTimer (TimeSpan.FromSeconds (0.05), updateFrame);
            // The timer is added to the common, default and event-tracking run loop modes so it
            // keeps firing while the run loop tracks events.
            NSRunLoop.Current.AddTimer (animationTimer, NSRunLoopMode.Common);
            NSRunLoop.Current.AddTimer (animationTimer, NSRunLoopMode.Default);
            NSRunLoop.Current.AddTimer (animationTimer, NSRunLoopMode.EventTracking);
        }

        void ActuallyStopAnimation () {
            this._isAnimating = false;
            isFadingOut = false;
            if (animationTimer != null) {
                animationTimer.Invalidate ();
                animationTimer = null;
            }
        }

    }
}
