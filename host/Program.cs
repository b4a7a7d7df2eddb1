// The short example that does Unity's part: it hands the scenes of settings.json to the engine and loads the
// first one (or the one named after the settings file: `Host settings.json MapEditor`), then runs frames and prints
// the game's log. The player's part is the settings' "input" list: each step clicks the named object (or types
// into it, "type:NAME") once it is on screen; the guest's way from the patch popup to the lobby.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Host
{
	public static int Main(string[] args)
	{
		// Without arguments the settings file is the one beside the executable. Relative paths
		// inside it resolve against its own folder, not the working directory.
		string path = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "settings.json");
		JObject settings = JObject.Parse(File.ReadAllText(path));
		string dir = Path.GetDirectoryName(Path.GetFullPath(path));
		Resources.Folder = Path.GetFullPath(Path.Combine(dir, (string)settings["resources"] ?? "resources"));

		// The optional second argument names the first scene. Without it, the first property of
		// "scenes" in file order is loaded.
		LoadScenes((JObject)settings["scenes"], args.Length > 1 ? args[1] : null);

		// The "input" list must be present in the settings.
		GuestSteps = settings["input"].ToObject<string[]>();
		// Each step waits at least 15 frames, so the default 300 frames fit at most 20 steps.
		int frames = (int?)settings["frames"] ?? 300;
		int step = 0;
		int shown = 0;
		object scene = null;
		for (int i = 0; i < frames; i++)
		{
			EngineLoop.RunFrame();
			GameMain main = UnityEngine.Object.FindObjectOfType<GameMain>();
			// The static Equals accepts null and compares boxed values, so each scene change
			// prints once.
			if (main != null && !Equals(scene, main.CurrentScene))
			{
				scene = main.CurrentScene;
				Console.WriteLine("[host] scene " + scene);
			}
			// Steps run strictly in order. A step whose object never appears holds back every
			// later step.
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
		// The count restarts whenever the object is missing, so only 15 consecutive frames on
		// screen count.
		shown = go == null ? 0 : shown + 1;
		if (shown < 15)
		{
			return false;
		}
		// The counter is shared by all steps, so it restarts at 0 for the next one.
		shown = 0;
		Console.WriteLine("[host] " + step);
		if (type)
		{
			// The text typed is always "Guest", whatever the step names.
			go.GetComponent<UIInput>().value = "Guest";
		}
		else
		{
			UICamera.Notify(go, "OnClick", null);
		}
		return true;
	}

	// Hands the scenes to the engine (SceneManager.LoadScene makes them by name) and loads the first one, or the named one.
	public static void LoadScenes(JObject scenes, string first = null)
	{
		SceneManager.sceneLoader = name =>
		{
			Console.WriteLine("[host] load scene " + name);
			LoadScene((JArray)scenes[name]);
		};
		SceneManager.LoadScene(first ?? scenes.Properties().First().Name);
	}

	// Makes a scene's objects as Unity loads them: each entry (its "children" are entries too) is made inactive with
	// its tag and components; then the components take their serialized fields, where a field holding an object of the
	// scene names it by its path ("Root/child") and "enabled": false turns a behaviour off; then each root is
	// activated in order, so that Awake sees the settings as it does in Unity.
	static void LoadScene(JArray scene)
	{
		List<KeyValuePair<Component, JObject>> fields = new List<KeyValuePair<Component, JObject>>();
		// Every entry is made before any field is set, so a path may name any root, including
		// later ones.
		List<GameObject> roots = scene.Select(entry => Make((JObject)entry, null, fields)).ToList();
		foreach (KeyValuePair<Component, JObject> pair in fields)
		{
			JObject plain = new JObject();
			foreach (JProperty field in pair.Value.Properties())
			{
				FieldInfo info = pair.Key.GetType().GetField(field.Name);
				// "enabled" is handled before any field lookup, and its component must be a
				// Behaviour.
				if (field.Name == "enabled")
				{
					((Behaviour)pair.Key).enabled = (bool)field.Value;
				}
				else if (info != null && typeof(UnityEngine.Object).IsAssignableFrom(info.FieldType) && field.Value.Type == JTokenType.String)
				{
					string[] path = ((string)field.Value).Split(new[] { '/' }, 2);
					// The first segment must be a root's exact name, or First throws. The rest is
					// a child path under that root.
					Transform target = roots.First(root => root.name == path[0]).transform;
					target = path.Length > 1 ? target.Find(path[1]) : target;
					// A GameObject field takes the object itself. Any other Object field takes the
					// component of that field's type on the target.
					info.SetValue(pair.Key, info.FieldType == typeof(GameObject) ? (object)target.gameObject : target.GetComponent(info.FieldType));
				}
				else
				{
					plain[field.Name] = field.Value;
				}
			}
			// ReferenceRoot holds this component's root only while its plain fields are read.
			Resources.ReferenceRoot = pair.Key.transform.root.gameObject;
			// FromJsonOverwrite leaves fields the JSON does not name at their current values.
			JsonUtility.FromJsonOverwrite(plain.ToString(), pair.Key);
			Resources.ReferenceRoot = null;
		}
		foreach (GameObject go in roots)
		{
			// Roots are activated only after every field is set, in file order.
			go.SetActive(true);
		}
	}

	static readonly Assembly Game = Assembly.Load("Assembly-CSharp");

	static GameObject Make(JObject entry, Transform parent, List<KeyValuePair<Component, JObject>> fields)
	{
		GameObject go = new GameObject((string)entry["name"]);
		if (parent == null)
		{
			// Only roots are deactivated. Children stay inactive through their root.
			go.SetActive(false);
		}
		go.transform.parent = parent;
		if (entry["tag"] != null)
		{
			go.tag = (string)entry["tag"];
		}
		foreach (JProperty component in ((JObject)entry["components"] ?? new JObject()).Properties())
		{
			// The first assembly that has the name wins: the game, then UnityEngine (with prefix),
			// then UICamera's.
			Type type = Game.GetType(component.Name) ?? typeof(GameObject).Assembly.GetType("UnityEngine." + component.Name) ?? typeof(UICamera).Assembly.GetType(component.Name);
			if (type == null)
			{
				// A missing component is skipped together with the fields its entry gives.
				Debug.LogWarning("host: " + component.Name + " is not in the build yet");
				continue;
			}
			fields.Add(new KeyValuePair<Component, JObject>(go.AddComponent(type), (JObject)component.Value));
		}
		foreach (JObject child in (JArray)entry["children"] ?? new JArray())
		{
			// Children's components join the same list after their parent's.
			Make(child, go.transform, fields);
		}
		return go;
	}
}
