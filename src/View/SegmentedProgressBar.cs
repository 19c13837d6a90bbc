/*
 * Draws a white, bordered pill and lays a row of ProgressSegment subviews over it, one per
 * Segment, each sized by its share of the total weight. SetComponents replaces the list and wires
 * each Segment's PropertyChanged to its bar. Layout sizes the underlay and then calls
 * ArrangeSegments. _bars and _segments are parallel lists matched by index, so they must stay the
 * same length and order. Progress reports the weight-averaged progress of the bars.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using AppKit;
using Foundation;
using ObjCRuntime;
using System.ComponentModel;
using System.Diagnostics;
using System.Dynamic;
using System.Windows;
using Utilizr;
using CoreGraphics;
using CoreAnimation;

namespace View
{
    [Register("SegmentedProgressBar")]
    public class SegmentedProgressBar : NSView
    {
        /// <summary>
        /// Index i in _bars is the view for index i in _segments; ArrangeSegments and Progress rely
        /// on this pairing.
        /// </summary>
        List<ProgressSegment> _bars = new List<ProgressSegment>();
        List<Segment> _segments = new List<Segment>();

        /// <summary>
        /// Used both as the underlay's border width and as the inset of its frame from the bounds.
        /// </summary>
        const float _borderWidth = 2f;

        NSView _underlayBar;

        public SegmentedProgressBar() : base() 
		{
            Initialize();
        }

        /// <summary>
        /// Initialize is not run here; for views loaded from a nib it runs in AwakeFromNib.
        /// </summary>
        public SegmentedProgressBar(NSCoder coder) : base(coder)
        {
        }

        public SegmentedProgressBar(IntPtr handle) : base(handle) { }

        public SegmentedProgressBar(CoreGraphics.CGRect frameRect) : base(frameRect) 
		{
            Initialize();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        NSColor _color = Util.ColorHelper.BLUE_COLOR;
        public NSColor Color
        {
            get { return _color; }
            set
            {
                if (_color == value) return;
                _color = value;
                OnPropertyChanged("Color");
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            Initialize();
        }

        void Initialize()
        {
            WantsLayer = true;

            _underlayBar = new NSView
            {
                WantsLayer = true
            };

            _underlayBar.Layer.BackgroundColor = NSColor.White.CGColor;
            _underlayBar.Layer.BorderWidth = _borderWidth;
            _underlayBar.Layer.BorderColor = Color.CGColor;

            AddSubview(_underlayBar);

            // The control listens to its own Color changes to keep the underlay border in the new
            // color.
            PropertyChanged += delegate (object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == "Color")
                {
                    _underlayBar.Layer.BorderColor = Color.CGColor;
                }
            };
        }

        public override void Layout()
        {
            // The radius matches the inset frame so its ends are fully round: a 20pt-high view
            // gives a 16pt-high underlay with radius 8.
            _underlayBar.Layer.CornerRadius = (Bounds.Height / 2f) - _borderWidth;
            // Negative inflation shrinks the bounds by the border width on every side, e.g. 300 by
            // 20 becomes 296 by 16 at (2, 2).
            _underlayBar.Frame = CoreGraphics.CGRect.Inflate(Bounds, -_borderWidth, -_borderWidth);
            ArrangeSegments();
            base.Layout();
        }

        private void ArrangeSegments()
        {
            var total = _segments.Sum(a => a.Weight);
            nfloat x = 0f;

            int i = 0;
            foreach (var bar in _bars)
            {
                // Bars overlap their neighbour by one full height, so the widths are spread over
                // Frame.Width plus that overlap. With width 300, height 20 and two equal weights,
                // each bar is 320 * 0.5 = 160 wide; the first spans 0 to 160, the second 140 to
                // 300.
                var width = (Frame.Width + (_bars.Count - 1) * Frame.Height) * (_segments[i].Weight/total);

                bar.UseBorder = false;

                bar.Frame = new CGRect(x, 0, width, Frame.Height);

                if (x > 0.0001f)
                {
                    // inset every bar by half the height (except first bar), so that next bar is edge to edge with previous
                    bar.LeftMargin = Frame.Height/2f;
                }

                // The next bar starts one height before this one ends, which creates the overlap
                // counted in the width formula.
                x += width - Frame.Height;

                i++;
            }
        }

        public void SetComponents(params Segment[] segments)
        {
            _bars.ForEach(a => a.RemoveFromSuperview());
            _segments.Clear();
            _bars.Clear();

            NSView below = null;

            foreach (var segment in segments)
            {
                var bar = new ProgressSegment();
                if (below != null)
                {
                    // Each new bar is inserted below the previous one, so where bars overlap the
                    // earlier bar is drawn on top.
                    AddSubview(bar, NSWindowOrderingMode.Below, below);
                } 
                else
                {
                    AddSubview(bar);
                }

                // build up a map of bar <-> segment and manage clobbering of UI/Entities below
                segment.PropertyChanged += (object sender, PropertyChangedEventArgs e) =>
                {
                    // Progress is passed to the bar on the thread that raised the event, while
                    // Color and Title changes are dispatched to the main thread.
                    if (e.PropertyName == nameof(Segment.Progress))
                    {
                        bar.Progress = segment.Progress;
                    }
                    else if (e.PropertyName == nameof(Segment.Color))
                    {
                        InvokeOnMainThread(() => 
                        {
                              bar.Color = segment.Color;
                              bar.ApplyStyle();
                        });
                    }
                    else if (e.PropertyName == nameof(Segment.Title))
                    {
                        InvokeOnMainThread(() =>
                        {
                            bar.Text = segment.Title;
                        });
                    }
                };

                _bars.Add(bar);
                _segments.Add(segment);

                // The bar is synced with the segment's current values here because the handler
                // above only fires on later changes.
                bar.Text = segment.Title;
                bar.Color = segment.Color;
                bar.Progress = segment.Progress;

                below = bar;
            }

            // Bars get frames at once, without waiting for the next Layout pass.
            ArrangeSegments();
        }

        public double Progress
        {
            get
            {
                // Weights 1 and 3 with bar progress 1.0 and 0.0 give 1.0 * 0.25 + 0.0 * 0.75 =
                // 0.25.
                var total = _segments.Sum(a => a.Weight);
                double sum = 0;

                // The bars' Progress values are summed, not the segments' own, and each bar is
                // paired with its segment by index.
                for (int i = 0; i < _bars.Count; i++)
                {
                    sum += (_bars[i].Progress * (_segments[i].Weight / total));
                }

                return sum;
            }
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
