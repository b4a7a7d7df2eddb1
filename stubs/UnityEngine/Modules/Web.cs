// Stand-in for Unity's WWW, WWWForm and asset bundles. WWW does a real HTTP GET/POST with HttpClient (file:// URLs read the file);
// an asset bundle cannot hold real assets: one whose file holds text stands for a text asset, any other for a placeholder prefab.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	// Form fields sent urlencoded, as Unity does when a form has only plain fields.
	public class WWWForm
	{
		readonly StringBuilder m_body = new StringBuilder();

		public void AddField(string fieldName, string value)
		{
			if (m_body.Length > 0)
			{
				m_body.Append('&');
			}
			m_body.Append(Escape(fieldName)).Append('=').Append(Escape(value ?? ""));
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString());
		}

		static string Escape(string s)
		{
			return Uri.EscapeDataString(s).Replace("%20", "+");
		}

		public byte[] data
		{
			get { return Encoding.UTF8.GetBytes(m_body.ToString()); }
		}

		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}
	}

	// A request started in the constructor; coroutines that yield it wait until it is done.
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient s_client = new HttpClient();

		readonly string m_url;
		readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
		volatile bool m_isDone;
		byte[] m_bytes = new byte[0];
		string m_error;
		AssetBundle m_assetBundle;

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_url = url;
			if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				ReadFile(url.Substring("file://".Length));
				return;
			}
			HttpRequestMessage request;
			try
			{
				request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
			}
			catch (Exception e)
			{
				Finish(null, e.Message);
				return;
			}
			if (postData != null)
			{
				request.Content = new ByteArrayContent(postData);
			}
			if (headers != null)
			{
				foreach (var h in headers)
				{
					if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
					{
						request.Content.Headers.Remove(h.Key);
						request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				}
			}
			Send(request);
		}

		async void Send(HttpRequestMessage request)
		{
			try
			{
				using (HttpResponseMessage response = await s_client.SendAsync(request, m_cancel.Token).ConfigureAwait(false))
				{
					byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					string error = response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase;
					Finish(body, error);
				}
			}
			catch (Exception e)
			{
				Finish(null, e is OperationCanceledException ? "Request aborted" : "Cannot connect to destination host: " + e.Message);
			}
		}

		void ReadFile(string path)
		{
			try
			{
				Finish(File.ReadAllBytes(Uri.UnescapeDataString(path)), null);
			}
			catch (Exception e)
			{
				Finish(null, "Couldn't open file " + path + ": " + e.Message);
			}
		}

		void Finish(byte[] body, string error)
		{
			m_bytes = body ?? new byte[0];
			m_error = error;
			m_isDone = true;
		}

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			// The version is ignored and nothing is cached: each call starts a fresh request,
			// unlike Unity, which reuses a cached copy of a matching version.
			return new WWW(url);
		}

		public string url { get { return m_url; } }
		public bool isDone { get { return m_isDone; } }
		/// <summary>
		/// Only 0 or 1 is reported, whereas Unity reports fractions while a download is under way.
		/// </summary>
		public float progress { get { return m_isDone ? 1f : 0f; } }
		public string error { get { return m_isDone ? m_error : null; } }
		public byte[] bytes { get { return m_isDone ? m_bytes : new byte[0]; } }

		public string text
		{
			get
			{
				string s = Encoding.UTF8.GetString(bytes);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (m_assetBundle == null && m_isDone && m_error == null)
				{
					m_assetBundle = new AssetBundle(Path.GetFileNameWithoutExtension(m_url.Split('?')[0]), m_bytes);
				}
				return m_assetBundle;
			}
		}

		public override bool keepWaiting
		{
			get { return !m_isDone; }
		}

		public void Dispose()
		{
			if (!m_isDone)
			{
				m_cancel.Cancel();
			}
		}
	}

	public class AssetBundle : Object
	{
		readonly byte[] m_bytes;
		Object m_mainAsset;

		internal AssetBundle(string bundleName, byte[] bytes)
		{
			name = bundleName;
			m_bytes = bytes ?? new byte[0];
		}

		// A missing file still gives a blank bundle (with a warning), so the game goes on with placeholders.
		public static AssetBundle LoadFromFile(string path)
		{
			byte[] bytes = null;
			if (File.Exists(path))
			{
				bytes = File.ReadAllBytes(path);
			}
			else
			{
				// Unity returns null for a missing file. Here a bundle with no bytes is still
				// made.
				Debug.LogWarning("[AssetBundle] no file " + path + ": blank bundle");
			}
			return new AssetBundle(Path.GetFileNameWithoutExtension(path), bytes);
		}

		public static AssetBundleCreateRequest LoadFromFileAsync(string path)
		{
			// The file is read before this returns, so the request is already complete. Unity
			// loads the bundle in the background.
			return new AssetBundleCreateRequest(LoadFromFile(path));
		}

		// Text (non-empty, no NUL bytes, valid UTF-8) stands for a TextAsset; anything else for a placeholder prefab named after the bundle.
		public Object mainAsset
		{
			get
			{
				if (m_mainAsset == null)
				{
					if (IsText(m_bytes))
					{
						m_mainAsset = new TextAsset(m_bytes) { name = name };
					}
					else
					{
						m_mainAsset = new GameObject(name, false) { IsPlaceholder = true };
					}
				}
				return m_mainAsset;
			}
		}

		static bool IsText(byte[] bytes)
		{
			if (bytes.Length == 0 || Array.IndexOf(bytes, (byte)0) >= 0)
			{
				return false;
			}
			try
			{
				new UTF8Encoding(false, true).GetString(bytes);
				return true;
			}
			catch (ArgumentException)
			{
				return false;
			}
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects && m_mainAsset != null)
			{
				Destroy(m_mainAsset);
			}
		}
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		readonly AssetBundle m_assetBundle;

		internal AssetBundleCreateRequest(AssetBundle bundle)
		{
			m_assetBundle = bundle;
			m_progress = 1f;
		}

		public AssetBundle assetBundle
		{
			get { return m_assetBundle; }
		}
	}
}
