// Stand-in for Unity's device and application types: an Android phone with no touches, no keys, a 1280x720 screen and a network; settings the game sets are held.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11
	}

	public enum SystemLanguage
	{
		Chinese = 6,
		English = 10,
		Japanese = 22,
		Korean = 23,
		Vietnamese = 39
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork
	}

	public static class Application
	{
		static string s_root;

		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static bool isPlaying { get; set; } = true;
		/// <summary>
		/// isEditor stays false even when platform is set to WindowsEditor; Unity's is true
		/// whenever the game runs in the editor.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static string version { get; set; } = "1.0.0";
		public static string bundleIdentifier { get; set; } = "com.standin.game";
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.Korean;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int targetFrameRate { get; set; } = -1;

		// Folders under one temp root (host/tests may point it elsewhere before first use).
		public static string rootFolder
		{
			get
			{
				if (s_root == null)
				{
					s_root = Path.Combine(Path.GetTempPath(), "unity-standin-" + Environment.ProcessId);
				}
				return s_root;
			}
			set { s_root = value; }
		}

		/// <summary>
		/// The folder sits under a temporary root for each process and is created on first read.
		/// Unity's path is a fixed folder set by the device.
		/// </summary>
		public static string persistentDataPath { get { return Folder("persistent"); } }
		public static string dataPath { get { return Folder("data"); } }

		static string Folder(string name)
		{
			string path = Path.Combine(rootFolder, name);
			Directory.CreateDirectory(path);
			return path;
		}

		public static void OpenURL(string url)
		{
			// The URL is only logged and nothing is opened, unlike Unity, which hands it to the
			// system browser.
			Debug.Log("[Application] OpenURL " + url);
		}

		// Nothing to close here: the quit is only recorded.
		public static bool hasQuit { get; private set; }

		public static void Quit()
		{
			Debug.Log("[Application] Quit");
			hasQuit = true;
		}
	}

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier { get; set; } = "standin-device-0001";
	}

	public enum KeyCode
	{
		Escape = 27,
		Z = 122,
		RightAlt = 307,
		LeftAlt = 308
	}

	public struct Touch
	{
		public Vector2 position;
	}

	// No mouse, keys or touches: nothing is ever pressed.
	public static class Input
	{
		public static Vector3 mousePosition { get { return new Vector3(0f, 0f, 0f); } }
		public static int touchCount { get { return 0; } }

		public static Touch GetTouch(int index)
		{
			throw new ArgumentException("Index out of bounds.");
		}

		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
		public static bool GetKey(KeyCode key) { return false; }
		public static bool GetKeyDown(KeyCode key) { return false; }
		public static bool GetKeyUp(KeyCode key) { return false; }
		public static float GetAxis(string axisName) { return 0f; }
	}

	public enum FullScreenMovieControlMode
	{
		Full,
		Minimal,
		CancelOnInput,
		Hidden
	}

	public enum FullScreenMovieScalingMode
	{
		None,
		AspectFit,
		AspectFill,
		Fill
	}

	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			// No movie is played here, yet true is returned.
			Debug.Log("[Handheld] PlayFullScreenMovie " + path + " (not shown)");
			return true;
		}
	}

	public static class Caching
	{
		public static bool ready { get { return true; } }
	}

	public class UnityException : Exception
	{
		public UnityException()
		{
		}

		public UnityException(string message) : base(message)
		{
		}
	}

	// Immediate-mode GUI: nothing is drawn and no button is ever pressed.
	public static class GUI
	{
		public static bool Button(Rect position, string text)
		{
			return false;
		}
	}
}
