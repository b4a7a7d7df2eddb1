// The short example that does Unity's part: it loads the first scene (creates its objects and applies
// their serialized settings from settings.json), then runs frames and prints the game's log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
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

		int frames = (int?)settings["frames"] ?? 300;
		for (int i = 0; i < frames; i++)
		{
			EngineLoop.RunFrame();
		}
		return 0;
	}

	// Unity's serialization: public fields and [SerializeField] private ones.
	class UnityFields : DefaultContractResolver
	{
		protected override List<MemberInfo> GetSerializableMembers(Type type)
		{
			List<MemberInfo> fields = new List<MemberInfo>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				fields.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField), true)));
			}
			return fields;
		}

		protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
		{
			JsonProperty property = base.CreateProperty(member, memberSerialization);
			property.Readable = true;
			property.Writable = true;
			return property;
		}
	}

	static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings { ContractResolver = new UnityFields() });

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
				Type type = game.GetType(component.Name) ?? typeof(GameObject).Assembly.GetType("UnityEngine." + component.Name);
				if (type == null)
				{
					Debug.LogWarning("host: " + component.Name + " is not in the build yet");
					continue;
				}
				Component added = go.AddComponent(type);
				foreach (JProperty field in ((JObject)component.Value).Properties())
				{
					FieldInfo info = type.GetField(field.Name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
					info.SetValue(added, field.Value.ToObject(info.FieldType, Serializer));
				}
			}
			go.SetActive(true);
		}
	}
}
