/*
 * Fills the post-purchase confirmation screen once its nib has loaded, putting the buyer's first
 * name and the brand name into localised labels, and turns the start button's click into the
 * StartSystemScan event for the host.
 */
using System;
using AppKit;
using Foundation;
using Util;
using Model;
using Utilizr;
using SharedDesktop.Brand;
using GetText;
using CyleRia.User;

namespace GUI.Mac
{
	[Register("PaymentConfirmationViewController")]
	public partial class PaymentConfirmationViewController : NSViewController
	{
		public PaymentConfirmationViewController(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		[Export("initWithCoder:")]
		public PaymentConfirmationViewController(NSCoder coder) : base(coder)
		{
			Initialize();
		}

		public PaymentConfirmationViewController() : base("PaymentConfirmationView", NSBundle.MainBundle)
		{
			Initialize();
		}

		public event EventHandler StartSystemScan;

		/// <summary>
		/// Casts the base view, so the nib's root view must be a PaymentConfirmationView or this
		/// getter throws.
		/// </summary>
		new public PaymentConfirmationView View
		{
			get { return (PaymentConfirmationView)base.View; }
		}

		void Initialize()
		{
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			Title.StringValue = L._("Congratulations {0}!", Loadable<Details>.Instance.Name.GetFirstName());
			Subtitle.StringValue = L._("You've successfully purchased {0} Advanced Antivirus", Loadable<Config>.Instance.BrandDisplayName);
			BulletTitle.StringValue = L._("What happens next?");
			BulletMessage.StringValue = L._("{0} will now run a full system scan to ensure we detect every threat which may be on your device.", Config.Instance.BrandDisplayName);
			StartButton.Model = new ContentButtonViewModel()
			{
				Title = L._("Start System Scan"),
				Clicked = OnStartSystemScan,
			};
		}

		/// <summary>
		/// Protected virtual so subclasses can change what a click does; with no subscribers, the
		/// null-conditional call does nothing.
		/// </summary>
		protected virtual void OnStartSystemScan()
		{
			this.StartSystemScan?.Invoke(this, new EventArgs());
		}
	}

}
