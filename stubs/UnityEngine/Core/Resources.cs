// Stand-in for Unity's Resources, TextAsset, PlayerPrefs, Debug and SceneManager: text assets come from a folder the host sets, everything else missing is a placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		/// <summary>Folder that stands for the game's Resources folders; set by the host or a test.</summary>
		public static string Folder;

		static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
		static readonly string[] s_extensions = { ".txt", ".bytes", ".csv", ".json", ".xml", "" };

		internal static void ClearCache()
		{
			s_cache.Clear();
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = systemTypeInstance.FullName + "|" + path;
			Object asset;
			if (s_cache.TryGetValue(key, out asset) && asset)
			{
				return asset;
			}
			asset = Find(path, systemTypeInstance);
			if (asset != null)
			{
				s_cache[key] = asset;
			}
			return asset;
		}

		static Object Find(string path, Type type)
		{
			string assetName = Path.GetFileName(path);
			if (type.IsAssignableFrom(typeof(TextAsset)))
			{
				string file = FindFile(path);
				if (file != null)
				{
					return new TextAsset(File.ReadAllBytes(file)) { name = assetName };
				}
				if (type == typeof(TextAsset))
				{
					return null;
				}
			}
			if (type.IsAssignableFrom(typeof(GameObject)))
			{
				// Never null here: a path with no prefab gives an empty placeholder, where Unity's
				// Load gives null.
				return Prefab(path, assetName);
			}
			if (typeof(Component).IsAssignableFrom(type))
			{
				// A missing asset still gives a new component on a placeholder; Unity gives null.
				return type.IsAbstract ? null : Prefab(path, assetName).AddComponent(type);
			}
			// Made even when no file ships, where Unity gives null for a missing asset.
			if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
			{
				// An asset's data ships as <path>.json in Unity's serialized form.
				ScriptableObject so = ScriptableObject.CreateInstance(type);
				so.name = assetName;
				string file = FindFile(path);
				if (file != null)
				{
					JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
				}
				return so;
			}
			if (!type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
			{
				var o = (Object)Activator.CreateInstance(type);
				o.name = assetName;
				return o;
			}
			return null;
		}

		// A prefab is a placeholder; where <path>.prefab.json ships, it carries the components (and their
		// serialized fields) that it names, and children (by a/b path, in order) described the same way:
		// {"tag": "Tag", "components": {"TypeName": {"field": value}}, "children": {"a/b": {"components": {...}}}};
		// "active": false marks an object the prefab holds switched off.
		// A reference field (a GameObject or a component, as in an EventDelegate's mTarget) is given as the
		// path of an object inside the prefab ("" for the root), "path#TypeName" naming the component.
		static GameObject Prefab(string path, string assetName)
		{
			var go = new GameObject(assetName, false);
			go.IsPlaceholder = true;
			string file = string.IsNullOrEmpty(Folder) ? null : Path.Combine(Folder, path + ".prefab.json");
			if (file != null && File.Exists(file))
			{
				s_prefabRoot = go;
				Describe(go, Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(file)));
				s_prefabRoot = null;
			}
			return go;
		}

		[ThreadStatic] static GameObject s_prefabRoot;

		// Where the references nested in serialized fields ("child/path#Type") are found while a host reads a scene's root.
		public static GameObject ReferenceRoot { set { s_prefabRoot = value; } }

		internal class PrefabReference : Newtonsoft.Json.JsonConverter
		{
			public override bool CanConvert(Type objectType)
			{
				return s_prefabRoot != null && typeof(Object).IsAssignableFrom(objectType);
			}

			public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
			{
				if (reader.TokenType == Newtonsoft.Json.JsonToken.Null)
				{
					return null;
				}
				string[] parts = ((string)reader.Value).Split('#');
				GameObject go = parts[0].Length == 0 ? s_prefabRoot : s_prefabRoot.transform.Find(parts[0]).gameObject;
				Type type = parts.Length > 1 ? FindType(parts[1]) : objectType;
				return type == typeof(GameObject) ? go : (Object)go.GetComponent(type) ?? go.AddComponent(type);
			}

			public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
			{
				throw new NotSupportedException();
			}
		}

		static Type FindType(string name)
		{
			return AppDomain.CurrentDomain.GetAssemblies()
				.Select(a => a.GetType(name) ?? a.GetType("UnityEngine." + name))
				.FirstOrDefault(t => t != null);
		}

		static void Describe(GameObject go, Newtonsoft.Json.Linq.JObject description)
		{
			if (description["tag"] != null)
			{
				go.tag = (string)description["tag"];
			}
			var components = description["components"] as Newtonsoft.Json.Linq.JObject;
			if (components != null)
			{
				foreach (var component in components.Properties())
				{
					Type type = FindType(component.Name);
					Component described = go.GetComponent(type) ?? go.AddComponent(type);
					JsonUtility.FromJsonOverwrite(component.Value.ToString(), described);
					// a renderer a prefab carries has its material: a described one holds a blank one
					if (described is Renderer renderer && renderer.sharedMaterials.Length == 0)
					{
						renderer.sharedMaterial = new Material((Shader)null);
					}
				}
			}
			var children = description["children"] as Newtonsoft.Json.Linq.JObject;
			if (children != null)
			{
				foreach (var child in children.Properties())
				{
					Describe(go.transform.Find(child.Name).gameObject, (Newtonsoft.Json.Linq.JObject)child.Value);
				}
			}
			if (description["active"] != null)
			{
				go.SetActive((bool)description["active"]);
			}
		}

		static string FindFile(string path)
		{
			if (string.IsNullOrEmpty(Folder))
			{
				return null;
			}
			foreach (string ext in s_extensions)
			{
				string file = Path.Combine(Folder, path + ext);
				if (File.Exists(file))
				{
					return file;
				}
			}
			return null;
		}

		public static ResourceRequest LoadAsync(string path)
		{
			// Loads at once, within this call, not over frames as in Unity.
			return new ResourceRequest(Load(path));
		}

		public static ResourceRequest LoadAsync<T>(string path) where T : Object
		{
			return new ResourceRequest(Load<T>(path));
		}

		public static ResourceRequest LoadAsync(string path, Type type)
		{
			return new ResourceRequest(Load(path, type));
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// Unloads nothing, unlike Unity.
			return new AsyncOperation();
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		readonly Object m_asset;

		internal ResourceRequest(Object asset)
		{
			m_asset = asset;
		}

		public Object asset
		{
			get { return m_asset; }
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] m_bytes;

		internal TextAsset(byte[] bytes)
		{
			m_bytes = bytes;
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(m_bytes); }
		}

		public byte[] bytes
		{
			get { return m_bytes; }
		}

		// Unity's TextAsset.ToString gives the text.
		public override string ToString()
		{
			return text;
		}
	}

	// Stand-in for Unity's PlayerPrefs: values live in memory for the run.
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();

		public static bool HasKey(string key)
		{
			return s_values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			s_values.Remove(key);
		}

		public static void DeleteAll()
		{
			s_values.Clear();
		}

		public static void Save()
		{
		}

		public static void SetInt(string key, int value)
		{
			s_values[key] = value;
		}

		public static void SetFloat(string key, float value)
		{
			s_values[key] = value;
		}

		public static void SetString(string key, string value)
		{
			s_values[key] = value;
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return s_values.TryGetValue(key, out v) && v is int i ? i : defaultValue;
		}

		public static float GetFloat(string key)
		{
			return GetFloat(key, 0f);
		}

		public static float GetFloat(string key, float defaultValue)
		{
			object v;
			return s_values.TryGetValue(key, out v) && v is float f ? f : defaultValue;
		}

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static string GetString(string key, string defaultValue)
		{
			object v;
			return s_values.TryGetValue(key, out v) && v is string s ? s : defaultValue;
		}
	}

	// Stand-in for Unity's Debug: writes to the console.
	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void Log(object message, Object context)
		{
			Console.WriteLine(message);
		}

		public static void LogFormat(string format, params object[] args)
		{
			Console.WriteLine(format, args);
		}

		public static void LogWarning(object message)
		{
			Console.WriteLine("Warning: " + message);
		}

		public static void LogWarning(object message, Object context)
		{
			LogWarning(message);
		}

		public static void LogError(object message)
		{
			Console.WriteLine("Error: " + message);
		}

		public static void LogError(object message, Object context)
		{
			LogError(message);
		}

		public static void LogErrorFormat(string format, params object[] args)
		{
			LogError(string.Format(format, args));
		}

		public static void LogException(Exception exception)
		{
			Console.WriteLine("Exception: " + exception);
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1,
	}

	public struct Scene
	{
		readonly string m_name;

		internal Scene(string name)
		{
			m_name = name;
		}

		public string name
		{
			get { return m_name; }
		}

		public bool isLoaded
		{
			get { return m_name != null && SceneManager.s_loaded.Contains(m_name); }
		}
	}

	// Stand-in for Unity's SceneManager: the host hands it its scenes (sceneLoader makes the named scene's objects).
	// A load happens at the end of the frame: a single load first destroys the loaded scenes' objects (not those kept
	// by DontDestroyOnLoad), then the scene's objects are made; unloading a scene destroys the objects it made.
	public static class SceneManager
	{
		/// <summary>Makes the named scene's objects; set by the host from its settings.</summary>
		public static Action<string> sceneLoader;

		internal static readonly List<string> s_loaded = new List<string>();
		static readonly Dictionary<string, List<GameObject>> s_objects = new Dictionary<string, List<GameObject>>();

		public static void LoadScene(string sceneName)
		{
			LoadSceneAsync(sceneName, LoadSceneMode.Single);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			LoadSceneAsync(sceneName, mode);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return LoadSceneAsync(sceneName, LoadSceneMode.Single);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			var op = new AsyncOperation { m_isDone = false };
			Action load = null;
			load = () =>
			{
				if (!op.allowSceneActivation)
				{
					op.m_progress = 0.9f;
					EngineLoop.s_endOfFrameActions.Add(load);
					return;
				}
				if (mode == LoadSceneMode.Single)
				{
					foreach (GameObject go in GameObject.s_scene.ToArray())
					{
						if (go.transform.parent == null && !go.m_dontDestroy)
						{
							Object.DestroyNow(go);
						}
					}
					s_loaded.Clear();
					s_objects.Clear();
				}
				var before = new HashSet<GameObject>(GameObject.s_scene);
				sceneLoader?.Invoke(sceneName);
				s_objects[sceneName] = GameObject.s_scene.Where(go => go.transform.parent == null && !before.Contains(go)).ToList();
				s_loaded.Add(sceneName);
				op.m_isDone = true;
			};
			EngineLoop.s_endOfFrameActions.Add(load);
			return op;
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			List<GameObject> objects;
			if (s_objects.TryGetValue(sceneName, out objects))
			{
				foreach (GameObject go in objects.Where(go => !go.m_dontDestroy))
				{
					Object.Destroy(go);
				}
				s_objects.Remove(sceneName);
			}
			s_loaded.Remove(sceneName);
			return new AsyncOperation();
		}

		public static Scene GetSceneByName(string name)
		{
			// Any name gives a Scene carrying it; Unity gives an invalid Scene for a name not
			// loaded.
			return new Scene(name);
		}

		internal static void ResetScenes()
		{
			s_loaded.Clear();
			s_objects.Clear();
		}
	}
}
