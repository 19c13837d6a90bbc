// Stands in for the maker's Utilizr library: SecureString conversions.
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Utilizr
{
	public static class SecureStringEx
	{
		public static SecureString ToSecureString(this string value)
		{
			var secure = new SecureString();
			foreach (char c in value ?? string.Empty)
				secure.AppendChar(c);
			secure.MakeReadOnly();
			return secure;
		}

		public static string ToUnsecureString(this SecureString value)
		{
			if (value == null)
				return null;
			IntPtr ptr = Marshal.SecureStringToGlobalAllocUnicode(value);
			try {
				return Marshal.PtrToStringUni(ptr);
			} finally {
				Marshal.ZeroFreeGlobalAllocUnicode(ptr);
			}
		}
	}
}
