/*
 * Controller for a confirmation dialog that shows a title, a message, a table of items and a row
 * of action buttons, all taken from a GenericConfirmListViewModel. AwakeFromNib copies the texts
 * and hands the table to the model's list helper for binding. It then builds the button row inside
 * ButtonStack from spacer views and buttons, each chained to the one before it by leading-space
 * constraints. Only the view-model constructor sets _vm, and AwakeFromNib reads it, so the
 * controller must be created that way.
 */
using System;
using Model;
using Foundation;
using AppKit;
using Util;
using Engine.Mac;
using View;
using Extensions;
using Style;

namespace GUI.Mac {
	[Register("GenericConfirmListController")]
	public partial class GenericConfirmListController<T> : NSViewController where T : BaseListItem
	{
        private readonly GenericConfirmListViewModel<T> _vm;

		public GenericConfirmListController(IntPtr handle) : base(handle) {
			Initialize();
		}

		[Export("initWithCoder:")]
		public GenericConfirmListController(NSCoder coder) : base(coder) {
			Initialize();
		}

		/// <summary>
		/// Loads the GenericConfirmList nib from the main bundle.
		/// </summary>
		public GenericConfirmListController(GenericConfirmListViewModel<T> vm) : base("GenericConfirmList", NSBundle.MainBundle)
		{
            _vm = vm;
			Initialize();
		}

		/// <summary>
		/// Hides the base View with a cast, so the nib's root view must be a GenericConfirmList or
		/// the getter throws InvalidCastException.
		/// </summary>
		public new GenericConfirmList View {
			get {
				return (GenericConfirmList)base.View;
			}
		}

		void Initialize()
		{
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			View.WantsLayer = true;

            Title.StringValue = _vm.Title;
            Message.StringValue = _vm.Message;

            _vm.ListHelper.Bind(TableView, false, _vm.ColumnDefinitions);

            var initialButtonView = new NSView();
            ButtonStack.AddSubview(initialButtonView);
            initialButtonView
                .BuildConstraint()
                .H()
                    .LeadingSpace(0)
                .Build();

            // container is the view the next button's leading edge attaches to: the initial spacer
            // for the first button, then each new gap.
            var container = initialButtonView;

            var isFirst = true;
            View.ActionButton lastBtn = null;
            foreach (var btnVm in _vm.Buttons)
            {
                // With three buttons the row becomes spacer, button, 20-wide gap, button, gap,
                // button, spacer, so buttons and gaps take 3 × 190 + 2 × 20 = 610 of width.
                if (!isFirst)
                {
                    var gap = new NSView();
                    ButtonStack.AddSubview(gap);
                    gap
                        .BuildConstraint()
                        .H()
                            .LeadingSpace(0, lastBtn)
                            .Width(20)
                        .V()
                            .Height(38)
                        .Build();
                    // Required horizontal hugging keeps the gap from stretching past its width
                    // when the row has spare room.
                    gap.SetContentHuggingPriorityForOrientation((float)NSLayoutPriority.Required, NSLayoutConstraintOrientation.Horizontal);
                    container = gap;
                }
                    
                var actionBtn = new View.ActionButton(btnVm);
                ButtonStack.AddSubview(actionBtn);
                actionBtn
                    .BuildConstraint()
                    .H()
                        .LeadingSpace(0, container)
                        .Width(190)
                    .V()
                        .Height(38)
                        .Center()
                    .Build();
                lastBtn = actionBtn;
                isFirst = false;
            }

            container = new NSView();
            ButtonStack.AddSubview(container);
            container
                .BuildConstraint()
                .H()
                    .LeadingSpace(0, lastBtn)
                    .TrailingSpace(0)
                .Build();
            // Relates the trailing spacer's width to the initial spacer's, passing 1 and 0; these
            // two spacers are the only views on either side of the buttons.
            container.ApplyWidthConstraint(initialButtonView, 1, 0);
		}
	}
}
