using System;
using System.Threading;
using CyleRia.Api;
using CyleRia.User;
using Engine.Mac;
using Xunit;

namespace GUI.Mac.Tests
{
	public class ApiTests
	{
		// Sign up, log out, log in again: each step goes through the app's AppState to the API stand-in.
		[Fact]
		public void SignUpThenLogIn ()
		{
			var app = SSApp.AppState;
			string email = TestApi.NewEmail ();

			app.EndCreateAccount (app.CreateAccountAsync ("Test User", email, "Secret-123"));
			Assert.True (app.IsLoggedIn);
			Assert.True (Account.Instance.IsTrial);
			Assert.False (Account.Instance.IsExpired);

			// Log out only once the realtime connection that login starts has its token.
			SpinWait.SpinUntil (() => app.RTMClient.IsConnected, 10000);
			app.LogOut (true);
			Assert.False (app.IsLoggedIn);

			app.EndLoginAsync (app.LoginAsync (email, "Secret-123"));
			Assert.True (app.IsLoggedIn);
			Assert.Equal (email, Details.Instance.EmailAddress);
		}

		// The login form shows the exception's message, so it must be the server's own text.
		[Fact]
		public void WrongPasswordFailsWithServerMessage ()
		{
			var app = SSApp.AppState;
			string email = TestApi.NewEmail ();
			app.EndCreateAccount (app.CreateAccountAsync ("Test User", email, "Secret-123"));
			SpinWait.SpinUntil (() => app.RTMClient.IsConnected, 10000);
			app.LogOut (true);

			var ex = Assert.ThrowsAny<Exception> (() => app.EndLoginAsync (app.LoginAsync (email, "Wrong-456")));
			Assert.Equal (ApiServer.Server.BadLoginMessage, ex.Message);
			Assert.False (app.IsLoggedIn);
		}

		// A "refreshAccount" message on the account's push channel makes the app fetch the plan again.
		[Fact]
		public void PushedRefreshPicksUpPaidPlan ()
		{
			var app = SSApp.AppState;
			string email = TestApi.NewEmail ();
			app.EndCreateAccount (app.CreateAccountAsync ("Test User", email, "Secret-123"));
			SpinWait.SpinUntil (() => app.RTMClient.IsConnected, 10000);
			var upgraded = new ManualResetEventSlim ();
			EventHandler onPaid = (s, e) => upgraded.Set ();
			app.AccountUpgradedToPaid += onPaid;
			try {
				TestApi.Server.SetPlan (email, "premium", "Premium", DateTime.UtcNow.AddYears (1));
				var sender = new Ibt.Ortc.Api.Ortc ().LoadOrtcFactory ("").CreateClient ();
				// Sent again until it lands, since the app subscribes just after it connects.
				Assert.True (SpinWait.SpinUntil (() => {
					sender.Send (ApiCredentials.Instance.PushChannel, "{\"messageType\":\"refreshAccount\",\"data\":{}}");
					return upgraded.Wait (200);
				}, 10000));
				Assert.True (Account.Instance.IsPaid);
			} finally {
				app.AccountUpgradedToPaid -= onPaid;
				// Leave a trial account signed in for the tests that follow.
				app.EndCreateAccount (app.CreateAccountAsync ("Test User", TestApi.NewEmail (), "Secret-123"));
			}
		}
	}
}
