// Stand-in for the macOS Foundation framework (Xamarin.Mac binding): the registration attributes.
using System;

namespace Foundation
{
	[AttributeUsage (AttributeTargets.Class | AttributeTargets.Interface)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute ()
		{
		}

		public RegisterAttribute (string name)
		{
			Name = name;
		}

		public RegisterAttribute (string name, bool isWrapper)
		{
			Name = name;
			IsWrapper = isWrapper;
		}

		public string Name { get; set; }
		public bool IsWrapper { get; set; }
	}

	[AttributeUsage (AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property)]
	public class ExportAttribute : Attribute
	{
		public ExportAttribute ()
		{
		}

		public ExportAttribute (string selector)
		{
			Selector = selector;
		}

		public string Selector { get; set; }
	}

	[AttributeUsage (AttributeTargets.Property)]
	public sealed class OutletAttribute : ExportAttribute
	{
		public OutletAttribute ()
		{
		}

		public OutletAttribute (string name) : base (name)
		{
		}
	}

	[AttributeUsage (AttributeTargets.Method)]
	public sealed class ActionAttribute : ExportAttribute
	{
		public ActionAttribute ()
		{
		}

		public ActionAttribute (string selector) : base (selector)
		{
		}
	}
}

namespace ObjCRuntime
{
	[AttributeUsage (AttributeTargets.Interface | AttributeTargets.Class)]
	public sealed class BaseTypeAttribute : Attribute
	{
		public BaseTypeAttribute (Type t)
		{
			BaseType = t;
		}

		public Type BaseType { get; }
	}

	[AttributeUsage (AttributeTargets.Method | AttributeTargets.Constructor)]
	public sealed class DesignatedInitializerAttribute : Attribute
	{
	}
}
