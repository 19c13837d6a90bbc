// Stand-in for the macOS AppKit framework (Xamarin.Mac binding): plain, keeps state, draws nothing.
// Points P/Invokes of loaded assemblies into macOS framework binaries (/System/Library/Frameworks/...) at the
// tiny stand-in library built from native/*.c, which is copied next to this assembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace AppKit
{
	internal static class NativeStandIn
	{
		const string FrameworksPrefix = "/System/Library/Frameworks/";
		static readonly HashSet<Assembly> hooked = new HashSet<Assembly> ();
		static bool started;
		static IntPtr library;

		[ModuleInitializer]
		internal static void Hook ()
		{
			lock (hooked) {
				if (started)
					return;
				started = true;
			}
			AppDomain.CurrentDomain.AssemblyLoad += (s, e) => Register (e.LoadedAssembly);
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies ())
				Register (asm);
		}

		static void Register (Assembly asm)
		{
			lock (hooked) {
				if (!hooked.Add (asm) || !ImportsFrameworks (asm))
					return;
			}
			try {
				NativeLibrary.SetDllImportResolver (asm, Resolve);
			} catch (InvalidOperationException) {
			}
		}

		static unsafe bool ImportsFrameworks (Assembly asm)
		{
			if (asm.IsDynamic || !asm.TryGetRawMetadata (out var blob, out var length))
				return false;
			var reader = new MetadataReader (blob, length);
			for (var row = 1; row <= reader.GetTableRowCount (TableIndex.ModuleRef); row++) {
				var name = reader.GetString (reader.GetModuleReference (MetadataTokens.ModuleReferenceHandle (row)).Name);
				if (name.StartsWith (FrameworksPrefix, StringComparison.Ordinal))
					return true;
			}
			return false;
		}

		static IntPtr Resolve (string libraryName, Assembly assembly, DllImportSearchPath? searchPath)
		{
			if (!libraryName.StartsWith (FrameworksPrefix, StringComparison.Ordinal))
				return IntPtr.Zero;
			lock (hooked) {
				if (library == IntPtr.Zero) {
					var file = OperatingSystem.IsMacOS () ? "libXamarinMacStandIn.dylib" : "libXamarinMacStandIn.so";
					var dir = Path.GetDirectoryName (typeof (NativeStandIn).Assembly.Location);
					var path = Path.Combine (string.IsNullOrEmpty (dir) ? AppContext.BaseDirectory : dir, file);
					if (!File.Exists (path))
						path = Path.Combine (AppContext.BaseDirectory, file);
					library = NativeLibrary.Load (path);
				}
				return library;
			}
		}
	}
}
