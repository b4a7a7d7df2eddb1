/*
 * Drives the game from start to login and lobby through the test harness, then checks the requests
 * the harness recorded, the loaded tables, user data and the UI state. Each test first reaches the
 * login screen or logs in as a guest, sometimes with a named data set such as "start". It then
 * asserts on the game's singletons (RequestHandler, TableManager, UserDataManager, UIManager,
 * PopupManager). The error-code test also sends a request of its own and handles its answer in a
 * callback.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Start, login, first avatar and the rules they rest on: tables, requests, error codes.
public class StartTests : GameTest
{
	[Fact]
	public void StartReachesLoginWithPatchAndTables()
	{
		Harness.ReachLogin();

		// The trailing slash is trimmed from the harness URL because the handler's stored server
		// URL has none.
		Assert.Equal(Harness.Server.Url.TrimEnd('/'), RequestHandler.Instance.ServerUrl);
		Assert.Contains(Harness.Requests(), r => r.Route == "/patch/1.0.0/table/unit.assetBundle");
		// LoadStringLocal, LoadString and the 44 tables of LoadGame, each read from the shipped data
		JalroRio.TableBase[] tables = TableManager.Instance.GetComponents<JalroRio.TableBase>();
		Assert.Equal(46, tables.Length);
		// The table's type name is the assertion message, so a failure names the table that did
		// not load.
		Assert.All(tables, t => Assert.True(t.IsLoaded, t.GetType().Name));
		Assert.Equal("Black", TableManager.Instance.Get<TableUnit>().GetData(1001).name);
		Assert.True(UIManager.Instance.Get<UILogin>().IsActivate);
	}

	[Fact]
	public void GuestJoinsAndReachesLobby()
	{
		Harness.LoginAsGuest(null, "Tester");

		GameServer.Request join = Harness.Requests("/user/join").Single();
		Assert.Equal("Tester", join.Params["user_name"]);
		Assert.Equal("1001", join.Params["avatar_idx"].ToString());
		Assert.Equal("1001", Harness.Requests("/user/login").Single().Params["u_idx"]);
		Assert.Equal("1001", UserDataManager.Instance.User_IDX);
		Assert.Equal("Guest", UserDataManager.Instance.users.User_Name);
		Assert.Equal(1001, UserDataManager.Instance.GetSelectedAvatarIDX());
		Assert.True(UIManager.Instance.Get<UILobby>().IsActivate);
		// The shipped new player's town: its town hall, a gold mine to build (2 allowed at town hall level 1), its resources
		Assert.Equal(1001, ObjectManager.Instance.Get_TownHall().Bldgidx);
		Assert.True(UIManager.Instance.Get<UILobby>().bottomLeftAnim.transform.Find("Pocus/BtnConstruct/imgNew").gameObject.activeSelf);
		Assert.Equal(2, UserDataManager.Instance.ShopBldgList[501].maxCnt);
		Transform bar = UIUserResouce_Manager.instance.transTop;
		// The gold label uses a thousands separator, so 1000 gold reads "1,000".
		Assert.Equal("1,000", bar.Find("Grid/Gold").GetComponent<UISliderInfo>().label.text);
		// Its wing is below the maximum: the next one comes WING_CREATE_SEC (600 s) after the last
		double next = UserDataManager.Instance.users.Wing_Create_Time - TimeManager.Instance.ServerTime;
		Assert.InRange(next, 1, 600);
		// With the next wing under ten minutes away, the timer reads as mm:ss with a leading zero,
		// for example "04:05" for 245 seconds.
		Assert.Matches(@"^0\d:\d\d$", bar.Find("Grid/Change/Wing/Timer").GetComponentInChildren<UILabel>().text);
	}

	[Fact]
	public void FirstAvatarIsPickedNamedAndJoins()
	{
		Harness.ReachLogin();
		Harness.Click("btnGuest");
		Harness.Click("btnYes");
		Harness.Click("btnTouchToStart");
		Harness.Click("Slot_1");
		// A few frames let the name label follow the newly selected slot.
		Harness.RunFrames(5);
		Assert.Equal("Ses", GameObject.Find("Name Label").GetComponent<AvatarText_Type>().m_lblText.text);

		Harness.Click("btnSelect");
		Harness.Type("Input", "T");
		Harness.Click("btnYes");
		// The one-letter name "T" is rejected, and the frames run here give any join request time
		// to appear.
		Harness.RunFrames(30);
		Assert.Empty(Harness.Requests("/user/join"));

		Harness.Type("Input", "Tester");
		Harness.Click("btnYes");
		Assert.True(Harness.RunUntil(() => Harness.InScene(GameMain.SCENE.LOBBY)));
		// The chosen slot joins with avatar 1002 rather than the default 1001 that the guest login
		// sends.
		Assert.Equal("1002", Harness.Requests("/user/join").Single().Params["avatar_idx"].ToString());
	}

	[Fact]
	public void UnreadableTableIsReportedAndLeftOut()
	{
		// tests/data/start/tables/reward_ranking.csv is empty: TableBase.Load refuses the empty text
		StringWriter log = new StringWriter();
		// Console output is captured while the tables load, and the finally block restores the
		// real console even if reaching login throws.
		TextWriter console = Console.Out;
		Console.SetOut(log);
		try
		{
			Harness.ReachLogin("start");
		}
		finally
		{
			Console.SetOut(console);
		}

		Assert.Contains("ERROR : TABLE LOAD FAIL - reward_ranking", log.ToString());
		// The failed table is left out entirely, so Get returns null instead of an empty table.
		Assert.Null(TableManager.Instance.Get<TableRewardRanking>());
	}

	[Fact]
	public void LoginAnswerReachesCallbackAndUserData()
	{
		Harness.ReachLogin();
		LitJson.JsonData answer = null;
		int code = -1;
		// The callback receives the parsed answer and an error code, where 0 means success.
		UserDataManager.Instance.RequestLogin("1001", (json, error) => { answer = json; code = error; });

		Assert.True(Harness.RunUntil(() => answer != null, 300));
		Assert.Equal(0, code);
		Assert.Equal("Guest", answer["users"]["user_name"].ToString());
		Assert.Equal(1000, UserDataManager.Instance.users.Gold);
	}

	[Fact]
	public void ErrorCodeIsShownAsIsSuccessSays()
	{
		Harness.ReachLogin("start");
		int code = -1;
		// IsSuccess runs on the failed answer so that the code's message reaches the popup checked
		// below.
		RequestHandler.Instance.Request("/user/error", GlobalFunction.GetBasePackget(), (json, error) => { code = error; GlobalFunction.IsSuccess(json, error); });

		Assert.True(Harness.RunUntil(() => code != -1, 300));
		Assert.Equal(90000201, code);
		Assert.Contains(PopupManager.instance.popup.GetComponentsInChildren<UILabel>(), l => l.text == "The account was not found.");
	}
}
