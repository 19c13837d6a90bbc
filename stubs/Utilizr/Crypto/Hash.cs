// Stands in for the maker's Utilizr library: hashes as lower-case hex text.
using System;
using System.IO;

namespace Utilizr.Crypto
{
	public static class Hash
	{
		public static string MD5(Stream stream)
		{
			return Convert.ToHexStringLower(System.Security.Cryptography.MD5.HashData(stream));
		}
	}
}
