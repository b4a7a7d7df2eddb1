// The short example that does Unity's part: it loads the first scene (creates its objects and applies
// their serialized settings from settings.json), then runs frames and prints the game's log. The player's
// part is the settings' "input" list: each step clicks the named object (or types into it, "type:NAME")
// once it is on screen; the guest's way from the patch popup to the lobby.
using System;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class Host
{
	public static int Main(string[] args)
	{
		string path = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "settings.json");
		JObject settings = JObject.Parse(File.ReadAllText(path));
		string dir = Path.GetDirectoryName(Path.GetFullPath(path));
		Resources.Folder = Path.GetFullPath(Path.Combine(dir, (string)settings["resources"] ?? "resources"));

		LoadScene((JArray)settings["scene"]);

		GuestSteps = settings["input"].ToObject<string[]>();
		int frames = (int?)settings["frames"] ?? 300;
		int step = 0;
		int shown = 0;
		object scene = null;
		for (int i = 0; i < frames; i++)
		{
			EngineLoop.RunFrame();
			GameMain main = UnityEngine.Object.FindObjectOfType<GameMain>();
			if (main != null && !Equals(scene, main.CurrentScene))
			{
				scene = main.CurrentScene;
				Console.WriteLine("[host] scene " + scene);
			}
			if (step < GuestSteps.Length && Input(GuestSteps[step], ref shown))
			{
				step++;
			}
		}
		return 0;
	}

	// The player's steps from the patch popup to the lobby (settings "input"); the tests' Harness walks them too.
	public static string[] GuestSteps = new string[0];

	// A step is taken once its object has been on screen for half a second, as a player would.
	static bool Input(string step, ref int shown)
	{
		bool type = step.StartsWith("type:");
		GameObject go = GameObject.Find(type ? step.Substring(5) : step);
		shown = go == null ? 0 : shown + 1;
		if (shown < 15)
		{
			return false;
		}
		shown = 0;
		Console.WriteLine("[host] " + step);
		if (type)
		{
			go.GetComponent<UIInput>().value = "Guest";
		}
		else
		{
			UICamera.Notify(go, "OnClick", null);
		}
		return true;
	}

	// Creates each object inactive, adds its components with their serialized fields, then activates it,
	// so that Awake sees the settings as it does in Unity.
	public static void LoadScene(JArray scene)
	{
		Assembly game = Assembly.Load("Assembly-CSharp");
		foreach (JObject entry in scene)
		{
			GameObject go = new GameObject((string)entry["name"]);
			go.SetActive(false);
			if (entry["tag"] != null)
			{
				go.tag = (string)entry["tag"];
			}
			foreach (JProperty component in ((JObject)entry["components"]).Properties())
			{
				Type type = game.GetType(component.Name) ?? typeof(GameObject).Assembly.GetType("UnityEngine." + component.Name) ?? typeof(UICamera).Assembly.GetType(component.Name);
				if (type == null)
				{
					Debug.LogWarning("host: " + component.Name + " is not in the build yet");
					continue;
				}
				JsonUtility.FromJsonOverwrite(component.Value.ToString(), go.AddComponent(type));
			}
			go.SetActive(true);
		}
	}
}
