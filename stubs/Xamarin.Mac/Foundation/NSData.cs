// Stand-in for the macOS Foundation framework (Xamarin.Mac binding): plain, keeps state.
using System;
using System.IO;

namespace Foundation
{
	[Register ("NSData", true)]
	public class NSData : NSObject
	{
		readonly byte [] bytes;

		public NSData () : this (new byte [0])
		{
		}

		NSData (byte [] bytes)
		{
			this.bytes = bytes;
		}

		public static NSData FromArray (byte [] buffer) => new NSData ((byte []) buffer.Clone ());

		/// <summary>
		/// A file that exists but cannot be read throws here, while Foundation gives null.
		/// </summary>
		public static NSData FromFile (string path) => File.Exists (path) ? new NSData (File.ReadAllBytes (path)) : null;

		public nuint Length => (nuint) bytes.Length;

		public byte [] ToArray () => (byte []) bytes.Clone ();
	}

	[Register ("NSUrl", true)]
	public class NSUrl : NSObject
	{
		readonly Uri uri;

		public NSUrl (string urlString)
		{
			AbsoluteString = urlString;
			Uri.TryCreate (urlString, UriKind.Absolute, out uri);
		}

		public string AbsoluteString { get; }
		public string Path => uri == null ? null : (uri.IsFile ? uri.LocalPath : uri.AbsolutePath);

		public override bool Equals (object obj) => obj is NSUrl u && u.AbsoluteString == AbsoluteString;
		public override int GetHashCode () => AbsoluteString?.GetHashCode () ?? 0;
		public override string Description => AbsoluteString;
	}

	[Register ("NSError", true)]
	public class NSError : NSObject
	{
		public NSError (NSString domain, nint code) : this (domain, code, null)
		{
		}

		public NSError (NSString domain, nint code, NSDictionary userInfo)
		{
			Domain = domain;
			Code = code;
			UserInfo = userInfo ?? new NSDictionary ();
		}

		public string Domain { get; }
		public nint Code { get; }
		public NSDictionary UserInfo { get; }

		public string LocalizedDescription => (UserInfo ["NSLocalizedDescription"] as NSString) ?? ("The operation couldn't be completed. (" + Domain + " error " + Code + ".)");

		public override string Description => "Error Domain=" + Domain + " Code=" + Code + " \"" + LocalizedDescription + "\"";

		public override string ToString () => LocalizedDescription;
	}

	public class NSErrorException : Exception
	{
		public NSErrorException (NSError error) : base (error.LocalizedDescription)
		{
			Error = error;
		}

		public NSError Error { get; }
		public nint Code => Error.Code;
		public string Domain => Error.Domain;
	}

	[Register ("NSDate", true)]
	public class NSDate : NSObject
	{
		static readonly DateTime referenceDate = new DateTime (2001, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		NSDate (double secondsSinceReferenceDate)
		{
			SecondsSinceReferenceDate = secondsSinceReferenceDate;
		}

		public double SecondsSinceReferenceDate { get; }

		public static NSDate Now => (NSDate) DateTime.UtcNow;

		public static NSDate FromTimeIntervalSince1970 (double secs) => new NSDate (secs - (referenceDate - DateTime.UnixEpoch).TotalSeconds);

		public static explicit operator DateTime (NSDate d) => referenceDate.AddSeconds (d.SecondsSinceReferenceDate);

		public static explicit operator NSDate (DateTime dt) => new NSDate ((dt.ToUniversalTime () - referenceDate).TotalSeconds);

		public override string Description => ((DateTime) this).ToString ("yyyy-MM-dd HH:mm:ss +0000");
	}
}
