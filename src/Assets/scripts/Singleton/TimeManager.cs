/*
 * Keeps a running server clock as seconds since the Unix epoch. It is seeded from the device
 * clock, advanced each frame by unscaled time, and reset whenever server data arrives. The
 * timeZoneMin offset turns UTC values into server-local ones, and the helper methods convert
 * between timestamps and DateTime in both directions. On resume outside the login-related scenes
 * it asks the server for the time again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class TimeManager : JalroRio.GlobalBase<TimeManager>
{
	#region variable - server time

	/// <summary>
	/// Unix epoch in UTC; every timestamp here counts seconds from it.
	/// </summary>
	DateTime	defaultDateTime	= new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	double		serverTime		= 0f;	// second

	/// <summary>
	/// For example, 540 makes every local value UTC plus 9 hours.
	/// </summary>
	int			timeZoneMin		= 0;	// UTC time to server time gap(minute)

    #endregion

    #region property

    public double ServerTime
    {
        get { return serverTime; }
    }

    public DateTime DefaultDateTime
    {
        get { return defaultDateTime; }
    }

    public DateTime UTCDateTime
    {
        get { return DefaultDateTime.AddSeconds(serverTime); }
    }

    public DateTime LocalDateTime
    {
        get { return UTCDateTime.AddMinutes(timeZoneMin); }
    }

	public DayOfWeek week_type
	{
		get { return LocalDateTime.DayOfWeek; }
	}

    #endregion


    #region Unity callback

    void Awake()
	{
		// Both offsets are still 0 here, so LocalDateTime is the epoch. DateTime subtraction
		// ignores Kind, so the device's local wall clock becomes the seed until the server
		// answers.
		serverTime = (float)(DateTime.Now - LocalDateTime).TotalSeconds;
	}

	void Update()
	{
		// Unscaled time keeps the clock running at real speed whatever Time.timeScale is set to.
		serverTime += Time.unscaledDeltaTime;
	}

    #endregion


    #region Functions

    public void UpdateData(LitJson.JsonData data)
	{
		if (data == null) { return; }

		if (data.Keys.Contains("server_time"))
		{
			// Replaces the running clock with whole seconds from the server; the fractional part
			// accumulated by Update is dropped.
			serverTime = (int)data["server_time"];
		}

		if (data.Keys.Contains("time_zone"))
		{
			timeZoneMin = (int)data["time_zone"];
		}
	}

	public double GetTimeStamp(DateTime dt)
	{
		return (dt - DefaultDateTime).TotalSeconds;
	}

	/// <summary>
	/// Subtracts the offset before measuring from the epoch; with 540 minutes, 09:00 on the epoch
	/// day gives 0.
	/// </summary>
	public double GetTimeStampFromLocal(DateTime dt)
	{
		return (dt.AddMinutes(-1 * timeZoneMin) - DefaultDateTime).TotalSeconds;
	}

	public DateTime GetDateTime(double timestamp)
	{
		return DefaultDateTime.AddSeconds(timestamp);
	}

	public DateTime GetLocalDateTime(double timestamp)
	{
		return DefaultDateTime.AddSeconds(timestamp).AddMinutes(timeZoneMin);
	}

	public double ConvertToLocalTimestamp(double timestamp)
	{
		// The offset is in minutes, so it is multiplied by 60 to match second-based timestamps.
		return timestamp + (timeZoneMin * 60);
	}

	public double ConvertToTimestamp(double timestamp)
	{
		return timestamp - (timeZoneMin * 60);
	}

	void OnApplicationPause(bool pause)
	{
		// Only on resume (pause == false), and only once the game is past the NONE, LOGIN and
		// FIRST_AVATARSELECT scenes.
		if (pause == false
			&& (JalroRio.GlobalBase<GameMain>.Instance.CurrentScene != GameMain.SCENE.NONE)
			&& (JalroRio.GlobalBase<GameMain>.Instance.CurrentScene != GameMain.SCENE.LOGIN)
			&& (JalroRio.GlobalBase<GameMain>.Instance.CurrentScene != GameMain.SCENE.FIRST_AVATARSELECT))
		{
			Dictionary<string, object> postData = GlobalFunction.GetBasePackget();
			JalroRio.SingletonBase<RequestHandler>.Instance.Request("/user/server_time", postData, OnResponseServerTime, true);
		}
	}

	void OnResponseServerTime(LitJson.JsonData jsonData, int errorCode)
	{
		// The reply is applied only when it succeeded and contains users.server_time.
		if (GlobalFunction.IsSuccess(jsonData, errorCode, false)
			&& jsonData.Keys.Contains("users")
			&& jsonData["users"].Keys.Contains("server_time"))
		{
			UpdateData(jsonData["users"]);
		}
	}

    #endregion
}
