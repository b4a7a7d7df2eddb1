// Test helper for every group: the server stand-in in-process, the first scene as host/ loads it, frames, clicks and a guest login.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class Harness
{
	public static GameServer.Server Server;

	// The repository root (holds host/ and stubs/), found from the test binaries upward.
	public static readonly string Root = FindRoot();

	static string FindRoot()
	{
		string dir = AppContext.BaseDirectory;
		// Walks up one parent at a time; Path.GetDirectoryName gives null past the filesystem
		// root, so Root is null when no ancestor holds host/settings.json.
		while (dir != null && !File.Exists(Path.Combine(dir, "host", "settings.json")))
		{
			dir = Path.GetDirectoryName(dir);
		}
		return dir;
	}

	// Starts the server stand-in on a free port: the shipped data (stubs/GameServer/data) with tests/data/<name> laid over it.
	public static GameServer.Server StartServer(string name = null)
	{
		// Only one server runs at a time, and each start gets a fresh temp folder, so answer files
		// a test overwrites never reach the next test.
		Stop();
		string folder = Path.Combine(Path.GetTempPath(), "gamedata-" + Guid.NewGuid().ToString("N"));
		CopyInto(Path.Combine(Root, "stubs", "GameServer", "data"), folder);
		if (name != null)
		{
			CopyInto(Path.Combine(Root, "tests", "data", name), folder);
			// Tables are encoded only when an overlay is named; without one, the shipped patch
			// files are served exactly as copied.
			EncodeTables(Path.Combine(folder, "tables"), folder);
		}
		Server = new GameServer.Server();
		Server.Start(0, folder);
		string version = Path.Combine(folder, "version");
		File.WriteAllText(version, File.ReadAllText(version).Replace("127.0.0.1:8765", new Uri(Server.Url).Authority));
		return Server;
	}

	// Each plain <table>.csv becomes the patch file the game downloads: its rows join the shipped table's (a row replaces
	// the shipped one with the same first cell; an empty file makes an empty table), encrypted with the game's CryptoHandle
	// and the host's rKey/rIV into patch/1.0.0/table/<table>.assetBundle, listed in the patch table (CRLF rows, as
	// PatchdownLoad splits them) if it is not yet.
	static void EncodeTables(string tables, string folder)
	{
		if (!Directory.Exists(tables))
		{
			return;
		}
		JToken client = Client();
		string patchTable = Path.Combine(folder, "patch", "CnC_PatchTable_GOOGLE.csv");
		// Blank lines are dropped so rows.Count gives the next row's first cell: with 5 non-blank
		// rows, a new table's row starts "5,".
		List<string> rows = File.ReadAllLines(patchTable).Where(l => l.Trim().Length > 0).ToList();
		foreach (string csv in Directory.GetFiles(tables, "*.csv"))
		{
			string table = Path.GetFileNameWithoutExtension(csv);
			string target = Path.Combine(folder, "patch", "1.0.0", "table", table + ".assetBundle");
			List<string> lines = Lines(File.ReadAllText(csv));
			// An empty csv has no header, so nothing is merged and the table is written empty.
			if (lines.Count > 0 && File.Exists(target))
			{
				// Skip(1) leaves the header out; only the first cell of each overlay row is kept
				// as its key.
				HashSet<string> keys = lines.Skip(1).Select(l => l.Split(',')[0]).ToHashSet();
				List<string> shipped = Lines(CryptoHandle.Decode(File.ReadAllText(target), (string)client["rKey"], (string)client["rIV"]));
				// The result reads header, kept shipped rows, then overlay rows; a shipped row
				// whose first cell an overlay row repeats is dropped.
				lines.InsertRange(1, shipped.Skip(1).Where(l => !keys.Contains(l.Split(',')[0])));
			}
			// Rows are joined with LF; Lines strips any CR, so a decoded table splits the same
			// either way.
			string encoded = CryptoHandle.Encode(string.Join("\n", lines), (string)client["rKey"], (string)client["rIV"]);
			File.WriteAllText(target, encoded);
			// The second cell of a patch-table row is the table name; a table already listed gets
			// no second row.
			if (!rows.Any(r => r.Split(',')[1] == table))
			{
				rows.Add(rows.Count + "," + table + ",table,1.0.0,table," + encoded.Length);
			}
		}
		File.WriteAllText(patchTable, string.Join("\r\n", rows) + "\r\n");
		// The plain csv files are removed so they do not stay among the served data.
		Directory.Delete(tables, true);
	}

	static List<string> Lines(string text)
	{
		// CRLF and LF text split alike; empty lines are dropped, so an empty text gives no lines
		// at all.
		return text.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0).ToList();
	}

	static void CopyInto(string from, string to)
	{
		foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
		{
			// Keeps each file's path relative to the source; the overwrite flag lets the overlay
			// replace shipped files.
			string target = Path.Combine(to, Path.GetRelativePath(from, file));
			Directory.CreateDirectory(Path.GetDirectoryName(target));
			File.Copy(file, target, true);
		}
	}

	// The game scene's client data in host/settings.json (its table keys rKey and rIV).
	public static JToken Client()
	{
		// The recursive path takes the first match anywhere in the file; First throws when nothing
		// matches.
		return JObject.Parse(File.ReadAllText(Path.Combine(Root, "host", "settings.json"))).SelectTokens("$..versionDict.list[0].Value").First();
	}

	// Hands the scenes of host/settings.json, their URLs pointed at the server stand-in (started first if needed), to the
	// engine as the host does and loads the first (the splash, which loads the game's scene) or the named one.
	public static void StartGame(string name = null, string scene = null)
	{
		// A named data set always restarts the server; without a name, a running server is reused
		// with whatever its folder now holds.
		if (Server == null || name != null)
		{
			StartServer(name);
		}
		string settingsFile = Path.Combine(Root, "host", "settings.json");
		// The default URL is replaced in the raw text before parsing, so every scene's URL points
		// at this run's server.
		JObject settings = JObject.Parse(File.ReadAllText(settingsFile).Replace("http://127.0.0.1:8765/", Server.Url));
		Resources.Folder = Path.Combine(Root, "host", (string)settings["resources"]);
		// A new root folder per start, so nothing one game run saves is read by the next.
		Application.rootFolder = Path.Combine(Path.GetTempPath(), "unity-test-" + Guid.NewGuid().ToString("N"));
		Steps = settings["input"].ToObject<string[]>();
		Host.LoadScenes((JObject)settings["scenes"], scene);
	}

	// The player's steps of host/settings.json "input": the patch popup's OK, then the guest's way to the lobby.
	static string[] Steps;

	// Runs frames until the condition holds; false when maxFrames passed first. Frames are game time but the server
	// stand-in answers in real time: on a busy machine, frames past maxFrames go slowly until 10 s have passed.
	public static bool RunUntil(Func<bool> condition, int maxFrames = 3000)
	{
		System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		// Runs while frames remain or 10 s have not passed: with maxFrames 300 done in 2 s, frames
		// go on 10 ms apart for about 8 s more.
		for (int i = 0; i < maxFrames || clock.ElapsedMilliseconds < 10000; i++)
		{
			if (condition())
			{
				return true;
			}
			if (i >= maxFrames)
			{
				System.Threading.Thread.Sleep(10);
			}
			EngineLoop.RunFrame();
		}
		// Checked once more after the last frame has run.
		return condition();
	}

	public static void RunFrames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			EngineLoop.RunFrame();
		}
	}

	// A player's click, through NGUI's event path.
	public static void Click(GameObject go)
	{
		UICamera.Notify(go, "OnClick", null);
	}

	// Runs frames until an active object of that name (or a/b path) shows, then, half a second later as a player would, clicks it.
	public static void Click(string name, int maxFrames = 3000)
	{
		Click(Shown(name, maxFrames));
	}

	static GameObject Shown(string name, int maxFrames = 3000)
	{
		GameObject go = null;
		// The lambda's assignment keeps the found object for the caller.
		if (!RunUntil(() => (go = GameObject.Find(name)) != null, maxFrames))
		{
			throw new InvalidOperationException("nothing shows: " + name);
		}
		RunFrames(15);
		// GameObject.Find sees only active objects; after the wait the name is looked up again,
		// keeping the first match when it no longer shows.
		return GameObject.Find(name) ?? go;
	}

	public static bool InScene(GameMain.SCENE scene)
	{
		GameMain main = UnityEngine.Object.FindObjectOfType<GameMain>();
		// A scene still changing does not count, even when CurrentScene already names it.
		return main != null && main.CurrentScene == scene && !main.IsChangeScene;
	}

	// From the start to SCENE.LOGIN: version check, patch (its popup accepted), tables, UI load.
	public static void ReachLogin(string name = null)
	{
		StartGame(name);
		// Steps[0] is the patch popup's OK; the rest are used by LoginAsGuest.
		Click(Steps[0]);
		if (!RunUntil(() => InScene(GameMain.SCENE.LOGIN)))
		{
			throw new InvalidOperationException("the game did not reach SCENE.LOGIN");
		}
	}

	// A new guest as a player does it: guest button, guest popup, policy, touch to start, first avatar and its name.
	public static void LoginAsGuest(string name = null, string nick = "Tester")
	{
		ReachLogin(name);
		foreach (string step in Steps.Skip(1))
		{
			// "type:" steps name an input field; Substring(5) drops the five-character prefix and
			// the nickname is typed there.
			if (step.StartsWith("type:"))
			{
				Type(step.Substring(5), nick);
			}
			else
			{
				Click(step);
			}
		}
		// The lobby's own requests (/user/lobby) answered too: a player waits them out behind the waiting indicator.
		if (!RunUntil(() => InScene(GameMain.SCENE.LOBBY) && UIManager.Instance.Get<UILobby>().ActivateComplete && RequestHandler.Instance.GetQueue == 0))
		{
			throw new InvalidOperationException("the game did not reach SCENE.LOBBY");
		}
	}

	// Writes into the input field of that name, as a player types.
	public static void Type(string name, string text)
	{
		Shown(name).GetComponent<UIInput>().value = text;
	}

	// The requests the server stand-in got on that route (all when null), oldest first.
	public static List<GameServer.Request> Requests(string route = null)
	{
		return Server.Requests.Where(r => route == null || r.Route == route).ToList();
	}

	public static void Stop()
	{
		if (Server != null)
		{
			Server.Stop();
			// Cleared so the next StartGame starts a new server.
			Server = null;
		}
	}
}
