/*
 * Lays a blur overlay over a view, or removes every such overlay from it.
 */
using AppKit;

namespace View
{
    public static class BlurViewExtensions
    {
        public static void AddBlurEffect(this NSView viewToBlur)
        {
            // The overlay is sized to the view's bounds and resizes with it, so it keeps covering
            // the whole view.
            var effectView = new BlurView(viewToBlur.Bounds);
            effectView.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;

            viewToBlur.AddSubview(effectView);
            effectView.Layer.SetNeedsDisplay();
        }

        /// <summary>
        /// Removes each BlurView subview, so several AddBlurEffect calls are undone in one call.
        /// </summary>
        public static void RemoveBlurEffect(this NSView viewToBlur)
        {
            foreach (var v in viewToBlur.Subviews)
            {
                if (v is BlurView)
                    v.RemoveFromSuperview();
            }
        }
    }

}
