// Stand-in for the crash-report service client's message classes (Mindscape.Raygun4Net.Messages); plain data.
using System;
using System.Collections;

namespace Mindscape.Raygun4Net.Messages
{
	public class RaygunMessage
	{
		public DateTime OccurredOn { get; set; }
		public RaygunMessageDetails Details { get; set; }
	}

	public class RaygunMessageDetails
	{
		public string Version { get; set; }
		public string MachineName { get; set; }
		public RaygunErrorMessage Error { get; set; }
		public RaygunIdentifierMessage User { get; set; }
		public IDictionary UserCustomData { get; set; }
	}

	public class RaygunErrorMessage
	{
		public string ClassName { get; set; }
		public string Message { get; set; }
		public string StackTrace { get; set; }
	}

	public class RaygunIdentifierMessage
	{
		public RaygunIdentifierMessage (string user)
		{
			Identifier = user;
		}

		public string Identifier { get; set; }
		public bool IsAnonymous { get; set; }
		public string FullName { get; set; }
		public string UUID { get; set; }
	}
}
