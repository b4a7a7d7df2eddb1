namespace Friend
{
	/// <summary>
	/// 소셜 타입
	/// </summary>
	public enum SocialPlatform
	{
		/// <summary>
		/// GAME is the only member, so it is also the default value.
		/// </summary>
		GAME,
	}

}
