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
		while (dir != null && !File.Exists(Path.Combine(dir, "host", "settings.json")))
		{
			dir = Path.GetDirectoryName(dir);
		}
		return dir;
	}

	// Starts the server stand-in on a free port: the shipped data (stubs/GameServer/data) with tests/data/<name> laid over it.
	public static GameServer.Server StartServer(string name = null)
	{
		Stop();
		string folder = Path.Combine(Path.GetTempPath(), "gamedata-" + Guid.NewGuid().ToString("N"));
		CopyInto(Path.Combine(Root, "stubs", "GameServer", "data"), folder);
		if (name != null)
		{
			CopyInto(Path.Combine(Root, "tests", "data", name), folder);
		}
		Server = new GameServer.Server();
		Server.Start(0, folder);
		string version = Path.Combine(folder, "version");
		File.WriteAllText(version, File.ReadAllText(version).Replace("http://127.0.0.1:8765/", Server.Url).Replace("http://127.0.0.1:8765", Server.Url.TrimEnd('/')));
		return Server;
	}

	static void CopyInto(string from, string to)
	{
		foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
		{
			string target = Path.Combine(to, Path.GetRelativePath(from, file));
			Directory.CreateDirectory(Path.GetDirectoryName(target));
			File.Copy(file, target, true);
		}
	}

	// Loads the first scene of host/settings.json with its URLs pointed at the server stand-in (started first if needed).
	public static void StartGame(string name = null)
	{
		if (Server == null || name != null)
		{
			StartServer(name);
		}
		string settingsFile = Path.Combine(Root, "host", "settings.json");
		JObject settings = JObject.Parse(File.ReadAllText(settingsFile).Replace("http://127.0.0.1:8765/", Server.Url));
		Resources.Folder = Path.Combine(Root, "host", (string)settings["resources"]);
		Application.rootFolder = Path.Combine(Path.GetTempPath(), "unity-test-" + Guid.NewGuid().ToString("N"));
		Steps = settings["input"].ToObject<string[]>();
		Host.LoadScene((JArray)settings["scene"]);
	}

	// The player's steps of host/settings.json "input": the patch popup's OK, then the guest's way to the lobby.
	static string[] Steps;

	// Runs frames until the condition holds; false when maxFrames passed first.
	public static bool RunUntil(Func<bool> condition, int maxFrames = 3000)
	{
		for (int i = 0; i < maxFrames; i++)
		{
			if (condition())
			{
				return true;
			}
			EngineLoop.RunFrame();
		}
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

	// Runs frames until an active object of that name (or a/b path) shows, then clicks it.
	public static void Click(string name, int maxFrames = 3000)
	{
		GameObject go = null;
		if (!RunUntil(() => (go = GameObject.Find(name)) != null, maxFrames))
		{
			throw new InvalidOperationException("nothing to click: " + name);
		}
		Click(go);
	}

	public static bool InScene(GameMain.SCENE scene)
	{
		GameMain main = UnityEngine.Object.FindObjectOfType<GameMain>();
		return main != null && main.CurrentScene == scene && !main.IsChangeScene;
	}

	// From the start to SCENE.LOGIN: version check, patch (its popup accepted), tables, UI load.
	public static void ReachLogin(string name = null)
	{
		StartGame(name);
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
			if (step.StartsWith("type:"))
			{
				Type(step.Substring(5), nick);
			}
			else
			{
				Click(step);
			}
		}
		if (!RunUntil(() => InScene(GameMain.SCENE.LOBBY)))
		{
			throw new InvalidOperationException("the game did not reach SCENE.LOBBY");
		}
	}

	// Writes into the input field of that name, as a player types.
	public static void Type(string name, string text)
	{
		GameObject go = null;
		RunUntil(() => (go = GameObject.Find(name)) != null);
		go.GetComponent<UIInput>().value = text;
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
			Server = null;
		}
	}
}
