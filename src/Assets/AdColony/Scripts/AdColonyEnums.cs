/*
 * Integer-backed enums for AdColony ad targeting metadata, ad orientation, zone kinds and
 * in-app-purchase engagement styles, each counting up by one from zero.
 */
namespace AdColony
{
	public enum AdMetadataEducationLevelType : int
	{
		/// <summary>
		/// Unknown is zero, so an unset metadata field holds it by default.
		/// </summary>
		Unknown = 0,
		GradeSchool,
		SomeHighSchool,
		HighSchool,
		SomeCollege,
		AssociateDegree,
		BachelorDegree,
		GraduateDegree,
	}

	public enum AdMetadataGenderType : int
	{
		Unknown = 0,
		Male,
		Female,
	}

	public enum AdMetadataMaritalStatusType : int
	{
		Unknown = 0,
		Single,
		Married,
	}

	public enum AdOrientationType : int
	{
		AdColonyOrientationPortrait = 0,
		AdColonyOrientationLandscape,
		AdColonyOrientationAll,
	}

	public enum AdZoneType : int
	{
		AdColonyZoneTypeInterstitial = 0,
		AdColonyZoneTypeBanner,
		AdColonyZoneTypeNative,
	}

	public enum AdsIAPEngagementType : int
	{
		AdColonyIAPEngagementEndCard = 0,
		AdColonyIAPEngagementOverlay,
	}
}
