using CodeStage.AntiCheat.ObscuredTypes;
using JalroRio;
using LitJson;

public class UserDataBase
{
	#region Member Variable
	private string				u_idx;			// 유저 IDX 
	private int					avatar_idx;		// ICON IDX
	private string				user_name;		// 유저 닉네임
	private int					clan_mark;		// 클랜 이미지(인덱스)
	private string				clan_name;		// 클랜 이름
	#endregion

	#region Constructor
	/// <summary>
	/// Starts with empty strings and zeros, never null strings.
	/// </summary>
	public UserDataBase()
	{
		this.Release();
	}

	/// <summary>
	/// UpdateData resets first here, so keys missing from jsonData leave the defaults set by
	/// Release.
	/// </summary>
	public UserDataBase(JsonData jsonData)
	{
		this.UpdateData(jsonData);
	}
	#endregion

	#region Member Variable - Property
	/// <summary>
	/// 유저 IDX 프로퍼티
	/// </summary>
	public string			UserIdx
	{
		get
		{
			return this.u_idx;
		}
	}

	/// <summary>
	/// ICON IDX 프로퍼티
	/// </summary>
	public int				AvatarIdx
	{
		get
		{
			return this.avatar_idx;
		}
	}

	/// <summary>
	/// 닉네임 프로퍼티
	/// </summary>
	public string			UserName
	{
		get
		{
			return this.user_name;
		}
	}

	/// <summary>
	/// 클랜 명 프로퍼티
	/// </summary>
	public string			ClanName
	{
		get
		{
			return this.clan_name;
		}
	}

	/// <summary>
	/// 클랜 이미지(인덱스) 프로퍼티
	/// </summary>
	public int				ClanMark
	{
		get
		{
			return this.clan_mark;
		}
	}
	#endregion

	#region Property Update Function
	/// <summary>
	/// 유저 정보를 갱신한다.
	/// </summary>
	/// <param name="jsonData">JsonData Object의 복사본</param>
	/// <param name="isReset">초기화 여부</param>
	public void		UpdateData(JsonData jsonData, bool isReset = true)
	{
		// With isReset false, keys absent from jsonData keep their previous values, which allows
		// partial updates. Strings read from JSON are never null, because an empty value becomes
		// an empty string.
		if (isReset)
			this.Release();

		ConvertJson.To(jsonData, "u_idx", ref this.u_idx);
		ConvertJson.To(jsonData, "avatar_idx", ref this.avatar_idx);
		ConvertJson.To(jsonData, "user_name", ref this.user_name);
		ConvertJson.To(jsonData, "clan_mark", ref this.clan_mark);
		ConvertJson.To(jsonData, "clan_name", ref this.clan_name);
	}
	#endregion

	#region Release Function
	/// <summary>
	/// 유저 데이터 초기화
	/// </summary>
	public void		Release()
	{
		this.u_idx = string.Empty;
		this.avatar_idx = 0;
		this.user_name = string.Empty;
		this.clan_mark = 0;
		this.clan_name = string.Empty;
	}
	#endregion
}
