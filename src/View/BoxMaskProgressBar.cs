/*
 * A horizontal progress bar whose label changes colour where the fill covers it. A grey label sits
 * on the grey track, and a white copy of the same label is a child of the blue fill view. Setting
 * Progress or Title raises PropertyChanged, and a handler added in Initialize reacts to it:
 * Progress changes resize the fill with a short animation, and Title changes copy upper-cased text
 * into both labels. Initialize runs from the parameterless constructor or from AwakeFromNib.
 * Layout uses the subviews Initialize creates, so Initialize must run before the first layout
 * pass.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using CoreAnimation;
using CoreGraphics;
using AppKit;
using Foundation;
using Util;

namespace View
{
    [Register("BoxMaskProgressBar")]
    public class BoxMaskProgressBar : NSView
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private float _Progress;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _Title;
        /// <summary>
        /// Grey label drawn on the track, beneath the fill.
        /// </summary>
        private NSTextField UnderText;
        /// <summary>
        /// White label placed inside Bar rather than directly in this view.
        /// </summary>
        private NSTextField OverText;

        /// <summary>
        /// Fill view whose width is Bounds.Width times Progress.
        /// </summary>
        private NSView Bar;

        /// <summary>
        /// Built from a nib through this constructor or the handle one; Initialize runs later in
        /// AwakeFromNib so subviews are not created twice.
        /// </summary>
        public BoxMaskProgressBar(NSCoder coder) : base(coder)
        { }

        public BoxMaskProgressBar()
        {
            Initialize();
        }

        public BoxMaskProgressBar(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// Expected to be between 0 and 1. Out-of-range values are clamped by UpdateProgressBar.
        /// Setting the same value again raises no change event.
        /// </summary>
        public float Progress
        {
            get { return _Progress; }
            set
            {
                if (Object.Equals(_Progress, value)) return;

                _Progress = value;
                OnPropertyChanged("Progress");
            }
        }

        public string Title
        {
            get { return _Title; }
            set
            {
                if (string.Equals(_Title, value)) return;

                _Title = value;
                OnPropertyChanged("Title");
            }
        }

        #region NSView

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            Initialize();
        }

        /// <summary>
        /// Both labels get the same frame. OverText's frame is in Bar's coordinates, but Bar starts
        /// at (0,0) of this view, so the two labels line up exactly. Each label is vertically
        /// centred using UnderText's height after SizeToFit. For example, with a 30pt-high bar and
        /// a 16pt-high label, y = 15 - 8 = 7.
        /// </summary>
        public override void Layout()
        {
            Bar.Frame = ProgressFrame();

            var xPos = 0f;

            UnderText.SizeToFit();
            UnderText.Frame = new CGRect(xPos, (float)Bounds.Height / 2 - (float)UnderText.Frame.Height / 2, Bounds.Width - xPos, UnderText.Frame.Height);
            OverText.Frame = new CGRect(xPos, (float)Bounds.Height / 2 - (float)UnderText.Frame.Height / 2, Bounds.Width - xPos, UnderText.Frame.Height);

            base.Layout();
        }

        #endregion

        private void Initialize()
        {
            WantsLayer = true;
            Layer.BackgroundColor = NSColor.Cyan.FromHex("#dadada").CGColor;

            UnderText = new NSTextField()
            {
                Bordered = false,
                Alignment = NSTextAlignment.Center,
                Editable = false,
                Selectable = false,
                BackgroundColor = NSColor.Clear,
                Font = NSFont.BoldSystemFontOfSize(13),
                WantsLayer = true,
            };
            // Listeners are attached only at the end of Initialize, so any Title or Progress set
            // before this point does not update the labels or the fill.
            UnderText.TextColor = ColorHelper.GREY_TEXT_COLOR;        
            AddSubview(UnderText);

            Bar = new NSView { WantsLayer = true };
            Bar.Layer.BackgroundColor = ColorHelper.BLUE_COLOR.CGColor;
            AddSubview(Bar);

            OverText = new NSTextField()
            {
                Bordered = false,
                Alignment = NSTextAlignment.Center,
                Editable = false,
                Selectable = false,
                BackgroundColor = NSColor.Clear,
                Font = NSFont.BoldSystemFontOfSize(13),
                WantsLayer = true,
            };
            OverText.TextColor = NSColor.White;
            Bar.AddSubview(OverText);

            // Title is upper-cased before it is copied into both labels.
            PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "Progress")
                {
                    UpdateProgressBar(true);
                }
                else if (e.PropertyName == "Title")
                {
                    var str = Title.ToUpper(); //UI should ALWAYS be upper case!!!
                    UnderText.StringValue = str;
                    OverText.StringValue = str;
                }
            };
        }

        /// <summary>
        /// Clamping sets Progress from inside this method, which raises PropertyChanged and
        /// re-enters it with the clamped value. For example, Progress = 1.4 is first reset to 1,
        /// that inner call animates to full width, and then the outer call continues with Progress
        /// already at 1. The 0.0001 margins leave values a hair outside 0..1 unclamped. The fill is
        /// hidden once Progress falls below 0.0001.
        /// </summary>
        private void UpdateProgressBar(bool animated)
        {
            if (Progress > 1.0001) Progress = 1;
            if (Progress < -0.0001) Progress = 0;

            Bar.Hidden = (Progress < 0.0001);

            if (animated)
            {
                // The frame change runs through the animator proxy, so it animates over 0.1
                // seconds.
                NSAnimationContext.RunAnimation((obj) =>
                {
                    obj.Duration = 0.1f;
                    Bar.Animator.Frame = ProgressFrame();
                }, null);
            }
            else
            {
                Bar.Frame = ProgressFrame();
            }
        }

        private CGRect ProgressFrame()
        {
            return new CGRect(0, 0, Bounds.Width * Progress, Bounds.Height);
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
