using System;
using Foundation;
using AppKit;
using ObjCRuntime;

namespace ixvaZo
{
	// @interface QuarantineItem : NSObject <NSSecureCoding>
	[BaseType (typeof(NSObject))]
	interface QuarantineItem : INSSecureCoding
	{
		// -(instancetype)initWithCoder:(NSCoder *)coder;
		[Export ("initWithCoder:")]
		[DesignatedInitializer]
		IntPtr Constructor (NSCoder coder);

		// @property (copy, nonatomic) NSString * Id;
		[Export ("Id")]
		string Id { get; set;}

		// @property (copy, nonatomic) NSString * OriginalPath;
		[Export ("OriginalPath")]
		string OriginalPath { get; set;}

		// @property (copy, nonatomic) NSString * QuarantineDir;
		[Export ("QuarantineDir")]
		string QuarantineDir { get; set;}

		// @property (copy, nonatomic) NSString * MalwareName;
		[Export ("MalwareName")]
		string MalwareName { get; set;}

		// @property (copy, nonatomic) NSString * MalwareType;
		[Export ("MalwareType")]
		string MalwareType { get; set;}

		// @property (copy, nonatomic) NSString * AdditionalInfo;
		[Export ("AdditionalInfo")]
		string AdditionalInfo { get; set;}

		// @property (nonatomic) int QuarantineTime;
		[Export ("QuarantineTime")]
		int QuarantineTime { get; set;}
	}
}
