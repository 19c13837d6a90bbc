// Stands in for the maker's Utilizr library: an id of this machine, the same on every run.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Utilizr.Hardware
{
	public static class UniqueID
	{
		public static string GenerateUniqueHardwareID()
		{
			string source = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
			return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(source)));
		}
	}
}
