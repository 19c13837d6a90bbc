using System;
using System.Threading;
using Engine.Mac;
using Xunit;

namespace GUI.Mac.Tests
{
	// Sign-up, login, log out and the pushed account refresh are driven from their screens in
	// AccountTests.
	public class ApiTests
	{
		// The login form shows the exception's message, so it must be the server's own text.
		[Fact]
		public void WrongPasswordFailsWithServerMessage ()
		{
			var app = SSApp.AppState;
			string email = TestApp.SignUp ();
			SpinWait.SpinUntil (() => app.RTMClient.IsConnected, 10000);
			app.LogOut (true);

			var ex = Assert.ThrowsAny<Exception> (() => app.EndLoginAsync (app.LoginAsync (email, "Wrong-456")));
			Assert.Equal (ApiServer.Server.BadLoginMessage, ex.Message);
			Assert.False (app.IsLoggedIn);
		}
	}
}
